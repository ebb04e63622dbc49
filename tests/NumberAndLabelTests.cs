/*
 * Checks that NumberController turns a non-negative integer into one digit image per place, and
 * that LabelController shows localized, lower-cased, formatted text. Both tests drive the
 * components directly. They step the engine a frame where digit objects are removed or a language
 * change has to reach the label.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Snowball.Tests
{
	public class NumberAndLabelTests : GameTest
	{
		/// <summary>
		/// Reads the sprite name of each digit object in the order NumberController keeps them,
		/// which these checks expect to be units first.
		/// </summary>
		static string[] Digits(NumberController number)
		{
			return number.numbers.Select(d => d.GetComponent<Image>().sprite.name).ToArray();
		}

		[Fact]
		public void NumberBuildsOneDigitEachRightToLeft()
		{
			GameObject digit = Build.Image("digit", null);
			NumberController number = Build.Number("number", null, digit).GetComponent<NumberController>();
			number.value = 305;
			Assert.Equal(new[] { "digit5", "digit0", "digit3" }, Digits(number));
			// Digits are laid out 44 units apart, going left from the units digit: 5 at 0, 0 at
			// -44 and 3 at -88.
			Assert.Equal(new[] { 0f, -44f, -88f }, number.numbers.Select(d => d.GetComponent<RectTransform>().anchoredPosition.x));
			Engine.Step(Game.FrameTime);
			Assert.Equal(3, number.transform.childCount);
			// A negative value is expected to be ignored, so 305 and its three digits stay.
			number.value = -4;
			Assert.Equal(305, number.value);
			Assert.Equal(new[] { "digit5", "digit0", "digit3" }, Digits(number));
			number.value = 0;
			Assert.Equal(new[] { "digit0" }, Digits(number));
			// Surplus digit objects leave the hierarchy only after a frame, so the child count is
			// checked after stepping.
			Engine.Step(Game.FrameTime);
			Assert.Equal(1, number.transform.childCount);
		}

		[Fact]
		public void LabelShowsTheLocalizedLowerCasedText()
		{
			Start();
			GameObject go = Build.Label("label", null, "unlockFor_d");
			LabelController label = go.GetComponent<LabelController>();
			Text text = go.GetComponent<Text>();
			// The key "unlockFor_d" with the parameter 300 gives "unlock for 300". The next check
			// shows that parameter text is lower-cased too.
			label.parameters = new object[] { 300 };
			Assert.Equal("unlock for 300", text.text);
			label.SetTextKeyAndParameters("{0}", new object[] { "US$ 0.99 Now" });
			Assert.Equal("us$ 0.99 now", text.text);
			// An unknown key is shown as itself, lower-cased.
			label.SetTextKeyAndParameters("No_Such_Key", null);
			Assert.Equal("no_such_key", text.text);
			label.textKey = "settings";
			Engine.Step(Game.FrameTime);
			// Setting the language index is expected to relabel the existing label at once, with
			// no further step.
			DataManager.Instance.languageIndex = 1;
			Assert.Equal("настройки", text.text);
		}
	}
}
