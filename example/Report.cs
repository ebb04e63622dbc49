// The host's `screen` command: what is on screen now. The world: the ball, the score and what lies
// on the slope ahead; the canvas: every active object that shows something (a text, a number, a
// sprite, a button), indented under its parents.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Example
{
	static class Report
	{
		/// <summary>
		/// Appends parts in a fixed order: the time, then the ball and slope lines (only while the
		/// player object is active), then a main-menu line when a MainMenuController exists, then
		/// each active root canvas.
		/// </summary>
		public static string Screen()
		{
			StringBuilder text = new StringBuilder();
			text.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "time {0:0.0} s\n", Time.time));
			PlayerController player = PlayerController.instance;
			if (player != null && player.gameObject.activeInHierarchy)
			{
				text.Append("ball: " + player.state + " at " + player.position + (player.shieldValue > 0 ? string.Format(System.Globalization.CultureInfo.InvariantCulture, ", shield {0:0.0} s", player.shieldValue) : "") + "\n");
				Transform content = (Transform)Build.Get(GameplayController.instance, "gameObjectsTransform");
				// Counts slope objects whose y lies above the ball's. Counts are grouped by name
				// with "(Clone)" removed, so "rock(Clone)" twice and "rock" once give "rock 3".
				// Groups starting with forest or texture, and the trail, are left out.
				var ahead = content.Cast<Transform>().Where(t => t.position.y > player.position.y)
					.GroupBy(t => t.name.Replace("(Clone)", "")).Where(g => !g.Key.StartsWith("forest") && !g.Key.StartsWith("texture") && g.Key != "trail")
					.Select(g => g.Key + " " + g.Count());
				text.Append("slope ahead: " + string.Join(", ", ahead) + "\n");
			}
			MainMenuController menu = Object.FindObjectOfType(typeof(MainMenuController)) as MainMenuController;
			if (menu != null)
				text.Append("main menu: sky " + Place(menu, "skyTransform") + ", mountains " + Place(menu, "mntnTransform") + ", hills " + Place(menu, "hillTransform")
					+ ", logo " + (((Transform)Build.Get(menu, "logoTransform")).gameObject.activeInHierarchy ? "shown" : "hidden")
					+ ", trees " + Engine.AllObjects().Count(go => go.activeInHierarchy && go.GetComponent<MainMenuTreeController>() != null) + "\n");
			// Only parentless active objects that carry a Canvas start a tree, each at depth 0.
			foreach (GameObject root in Engine.AllObjects().Where(go => go.transform.parent == null && go.GetComponent<Canvas>() != null && go.activeInHierarchy))
				Print(text, root.transform, 0);
			return text.ToString();
		}

		static string Place(MainMenuController menu, string field)
		{
			// The cast to Vector2 drops z, so the place prints as (x, y).
			return ((Vector2)((Transform)Build.Get(menu, field)).localPosition).ToString();
		}

		/// <summary>
		/// Children are written into their own buffer first, so a line is written only when the
		/// object shows something itself or has a descendant that does. Each level indents two more
		/// spaces.
		/// </summary>
		static bool Print(StringBuilder text, Transform t, int depth)
		{
			GameObject go = t.gameObject;
			if (!go.activeInHierarchy || go.GetComponent<ParticleCoinController>() != null || go.GetComponent<ParticleSnowController>() != null)
				return false;
			string shown = Shown(go);
			StringBuilder inner = new StringBuilder();
			bool number = go.GetComponent<NumberController>() != null;
			// A number's children are not listed; its value in Shown stands for them.
			if (!number)
				foreach (Transform child in t)
					Print(inner, child, depth + 1);
			if (shown.Length == 0 && inner.Length == 0)
				return false;
			text.Append(new string(' ', depth * 2) + go.name + shown + "\n");
			text.Append(inner);
			return true;
		}

		static string Shown(GameObject go)
		{
			string shown = "";
			NumberController number = go.GetComponent<NumberController>();
			Text label = go.GetComponent<Text>();
			Image image = go.GetComponent<Image>();
			if (number != null)
				shown += " number " + number.value;
			if (label != null)
				shown += " \"" + label.text + "\"";
			// An image counts only when enabled, given a sprite and above 0.01 alpha. On a button
			// it counts only when its sprite is not named like the button. A fill below 1 adds a
			// percentage, e.g. 0.25 gives " 25%".
			if (image != null && image.enabled && image.sprite != null && (go.GetComponent<Button>() == null || image.sprite.name != go.name) && image.color.a > 0.01f)
				shown += " [" + image.sprite.name + (image.fillAmount < 1f ? string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0:0}%", image.fillAmount * 100f) : "") + "]";
			if (go.GetComponent<Button>() != null)
				shown += " (button)";
			return shown;
		}
	}
}
