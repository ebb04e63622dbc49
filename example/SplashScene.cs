// Scene 0 as the host builds it: the ball catalogue (kept across the scene load), the camera and
// the splash canvas with its logo images.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
	static class SplashScene
	{
		/// <summary>Ball 0 is the grey starting ball; 1-3 are free, 4-5 sold, 6-7 sold premium.</summary>
		static readonly string[] ballNames = { "grey", "blue", "green", "red", "gold", "stone", "fire", "ice" };

		public static void Build()
		{
			GameObject catalogue = World("BallsInfo");
			GameObject hills = World("specialHills", catalogue.transform);
			hills.SetActive(false);
			BallsInfo info = Add<BallsInfo>(catalogue);
			info.balls = ballNames.Select((name, i) => new BallsInfo.BallInfo
			{
				sprites = Sprites("ball_" + name, 4),
				broken = Sprite("ball_" + name + "_broken"),
				iapSuffix = name,
				nameKey = "ball_" + name,
				free = i < 4,
				premium = i >= 6,
				specialHills = i == 0 ? new GameObject[0] : new[] { GameScene.Obstacle("specialHill_" + name, hills.transform, 9, 1) },
			}).ToArray();
			Set(info, "randomBallSprite", Sprite("ball_random"));
			Set(info, "randomBallNameKey", "ball_random");

			GameObject cameraObject = World("Main Camera", null, 0f, 0f);
			Camera camera = Add<Camera>(cameraObject);
			camera.orthographicSize = 8f;
			Add<EventSystem>(World("EventSystem"));

			GameObject canvas = UI("Canvas", null, 0f, 0f, 750f, 1334f);
			Add<Canvas>(canvas);
			Add<CanvasScaler>(canvas);
			SplashScreenController splash = Add<SplashScreenController>(canvas);
			Set(splash, "mCamera", camera);
			Set(splash, "contentElements", new[] { Image("logo", canvas.transform, 0f, 100f, 400f, 400f), Image("studio", canvas.transform, 0f, -300f, 300f, 80f) }
				.Select(go => go.GetComponent<Image>()).ToArray());
		}
	}
}
