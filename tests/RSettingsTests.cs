/*
 * Checks the typed getters of RSettings. Built-in defaults are read first, and anything put into
 * RemoteSettings.values takes precedence. Space-separated lists are read by index. Missing keys
 * give 0 or an empty string. List indexes outside the range are clamped to the nearest end unless
 * the clamp flag is false, and then 0 or "" comes back.
 */
using UnityEngine;
using Xunit;

namespace Snowball.Tests
{
	public class RSettingsTests : GameTest
	{
		[Fact]
		public void TypedGettersFallBackToTheLocalDefaults()
		{
			Assert.Equal(300, RSettings.GetInt(RSettings.SaveGameCost));
			Assert.Equal(5, RSettings.GetInt(RSettings.SaveGameTimeout));
			Assert.Equal(5f, RSettings.GetFloat(RSettings.SaveGameTimeout));
			Assert.Equal(3000f, RSettings.GetFloat(RSettings.CoinsPack1));
			Assert.True(RSettings.GetBool(RSettings.RateUsNative));
			Assert.False(RSettings.GetBool(RSettings.IgnoreSafeAreaForBanner));
			Assert.Equal("https://www.facebook.com/examplestudio/", RSettings.GetString(RSettings.FacebookPage));
			// An unknown key yields zero and an empty string rather than an exception.
			Assert.Equal(0, RSettings.GetInt("NoSuchKey"));
			Assert.Equal("", RSettings.GetString("NoSuchKey"));
		}

		[Fact]
		public void RemoteValuesOverrideTheDefaults()
		{
			// A number, a float, a 0 meant as a bool and a string are all read back through the
			// typed getters. The 0 reads as false.
			RemoteSettings.values[RSettings.SaveGameCost] = 10;
			RemoteSettings.values[RSettings.SaveGameTimeout] = 1.5f;
			RemoteSettings.values[RSettings.RateUsNative] = 0;
			RemoteSettings.values[RSettings.FacebookPage] = "https://example.org/";
			Assert.Equal(10, RSettings.GetInt(RSettings.SaveGameCost));
			Assert.Equal(1.5f, RSettings.GetFloat(RSettings.SaveGameTimeout));
			Assert.False(RSettings.GetBool(RSettings.RateUsNative));
			Assert.Equal("https://example.org/", RSettings.GetString(RSettings.FacebookPage));
			// Remote lists are split on spaces, so index 1 of "0.5 1.25" is 1.25.
			RemoteSettings.values[RSettings.RandomBallWeight] = "0.5 1.25";
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			// Under de-DE the decimal separator is a comma, so this checks that list parsing does
			// not follow the current culture. The finally block puts back the old culture for
			// later tests in the process.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				Assert.Equal(1.25f, RSettings.GetFloat(RSettings.RandomBallWeight, 1));
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ListGettersClampTheIndexUnlessToldNot()
		{
			// With the default delay list, index 0 gives 0 and index 2 gives 360. Index 9 is past
			// the end and clamps to the last entry, 86400. Index -1 clamps to the first entry.
			Assert.Equal(0, RSettings.GetInt(RSettings.FreeGiftTimeDelay, 0));
			Assert.Equal(360, RSettings.GetInt(RSettings.FreeGiftTimeDelay, 2));
			Assert.Equal(86400, RSettings.GetInt(RSettings.FreeGiftTimeDelay, 9));
			Assert.Equal(0, RSettings.GetInt(RSettings.FreeGiftTimeDelay, -1));
			// With clamping off, an out-of-range index gives 0.
			Assert.Equal(0, RSettings.GetInt(RSettings.FreeGiftTimeDelay, 4, false));
			// The default RandomBallWeight list starts with "3", has 2 at index 1 and ends with 1.
			Assert.Equal(2f, RSettings.GetFloat(RSettings.RandomBallWeight, 1));
			Assert.Equal(1f, RSettings.GetFloat(RSettings.RandomBallWeight, 5));
			Assert.Equal(0f, RSettings.GetFloat(RSettings.RandomBallWeight, 3, false));
			Assert.Equal("3", RSettings.GetString(RSettings.RandomBallWeight, 0));
			Assert.Equal("1", RSettings.GetString(RSettings.RandomBallWeight, 7));
			Assert.Equal("", RSettings.GetString(RSettings.RandomBallWeight, 3, false));
			// A remote list replaces the default list, so index 3 clamps to the last entry of "5
			// 7", which is 7.
			RemoteSettings.values[RSettings.FreeGiftTimeDelay] = "5 7";
			Assert.Equal(7, RSettings.GetInt(RSettings.FreeGiftTimeDelay, 3));
		}

		[Fact]
		public void AnEmptyListGivesZeroAndEmpty()
		{
			// An empty remote list behaves like a missing key.
			RemoteSettings.values[RSettings.RandomBallWeight] = "";
			Assert.Equal(0, RSettings.GetInt(RSettings.RandomBallWeight, 0));
			Assert.Equal(0f, RSettings.GetFloat(RSettings.RandomBallWeight, 0));
			Assert.Equal("", RSettings.GetString(RSettings.RandomBallWeight, 0));
			Assert.Equal(0, RSettings.GetInt("NoSuchList", 0));
		}
	}
}
