/*
 * Plays the main menu intro: a cover fades out, the sky, mountain and hill layers slide into
 * place, and a ball bobs; the logo, top and bottom bars and ads follow. Start also builds a row of
 * 12 trees and a mirrored copy of that row. ShowAds tries ad placements in priority order, and
 * other code can call it with startup false.
 */
using UnityEngine;
using ELBELIA;

public class MainMenuController : MonoBehaviour {
	[SerializeField] private GameObject trees;
	[SerializeField] private Transform skyTransform;
	[SerializeField] private Transform mntnTransform;
	[SerializeField] private Transform hillTransform;
	[SerializeField] private Transform ballTransform;
	[SerializeField] private Transform logoTransform;
	[SerializeField] private Transform logoRideTransform;
	[SerializeField] private GameObject mainBackground;
	[SerializeField] private GameObject treePrefab;
	[SerializeField] private AudioClip logoSound;

	/// <summary>
	/// Each layer starts at its offset here and slides to the matching target below.
	/// </summary>
	Vector2 skyInitPosition = new Vector2(0, 1.5f);
	Vector2 mntnInitPosition = new Vector2(0, -4.6f);
	Vector2 hillInitPosition = new Vector2(0, -9f);

	Vector2 skyTargetPosition = new Vector2(0, 3.2f);
	Vector2 mntnTargetPosition = new Vector2(0, -1.72f);
	Vector2 hillTargetPosition = new Vector2(0, 0.6f);

	void Start() {
		float timeDelay = 0.3f;
		float moveSpeed = 1;

		mainBackground.GetComponent<Animator2D>().StartAnimation().FadeTo(Color.clear, moveSpeed).Deactivate(0f);

		skyTransform.localPosition = skyInitPosition;
		mntnTransform.localPosition = mntnInitPosition;
		hillTransform.localPosition = hillInitPosition;

		logoTransform.gameObject.SetActive(false);
		logoRideTransform.gameObject.SetActive(false);
		
		ballTransform.gameObject.GetComponent<Animator2D>().StartAnimation().MoveBy(Vector2.up * 0.1f, 1, Easing.easeInOut).MoveTo(Vector2.down * 0.74f, 1, Easing.easeInOut).CycleAnimation();
		Easing easing = new Easing(Ease.InOut_Cubic);

		skyTransform.gameObject.GetComponent<Animator2D>().StartAnimation().Delay(timeDelay).MoveTo(skyTargetPosition, moveSpeed, easing);
		mntnTransform.gameObject.GetComponent<Animator2D>().StartAnimation().Delay(timeDelay).MoveTo(mntnTargetPosition, moveSpeed, easing);
		hillTransform.gameObject.GetComponent<Animator2D>().StartAnimation().Delay(timeDelay).MoveTo(hillTargetPosition, moveSpeed, easing);
		// The layers finish sliding at 0.3 + 1 = 1.3 s, so ShowLogoAndUI is set for 0.3 + 1 - 0.3
		// = 1 s, with ShowLogo 0.1 s later.
		GetComponent<Animator2D>().StartAnimation().PerformAction(ShowLogoAndUI, timeDelay + moveSpeed - 0.3f).PerformAction(ShowLogo, 0.1f);

		// Each tree's OnEnable runs again when the row is reactivated, after its timeOffset is
		// set, so the trees start spread from 0 to 11/12 of one animation cycle.
		trees.SetActive(false);
		for (int i = 0; i < 12; i++) {
			GameObject tree = Instantiate(treePrefab);
			tree.transform.parent = trees.transform;
			tree.transform.localScale = Vector3.one;
			tree.GetComponent<MainMenuTreeController>().timeOffset = 1f * i / 12f;
		}
		trees.SetActive(true);

		GameObject tree2 = Instantiate(trees);
		tree2.transform.parent = trees.transform.parent;
		// A copy of the whole row, flipped by the -1 x scale, is placed at the same spot to make a
		// mirrored second row.
		tree2.transform.localScale = new Vector3(-1f, 1f, 1f);
		tree2.transform.position = trees.transform.position;
	}

	void ShowLogoAndUI() {
		SoundController.instance.PlayAudioClip(logoSound);

		GameStateController.instance.ShowTopBar(TopBarElements.Logo, true);
		GameStateController.instance.ShowBottomBar(BottomBarElements.MainMenu, true);
	}

	void ShowLogo() {
		logoTransform.gameObject.GetComponent<Animator2D>().SetScale(Vector3.one * 0.1f).Activate().StartAnimation().ScaleTo(1.1f, 0.2f).ScaleTo(1f, 0.1f).PerformAction(ShowAds);
	}

	void ShowAds() {
		ShowAds(true);
	}

	/// <summary>
	/// The corner banner loads whenever banner and popup ads are allowed. p_alert is tried first;
	/// if it does not start, the startup or return placement is tried, with p_banner as the
	/// fallback.
	/// </summary>
	public void ShowAds(bool startup) {
		if (DataManager.Instance.bannerAndPopupAdsAvailable) {
            AdsManager.Instance.StartAdAtPlace("p_corner_main_menu"); // loading for multiple banners
        }
		if (!AdsManager.Instance.StartAdAtPlace("p_alert")) {
			if (DataManager.Instance.bannerAndPopupAdsAvailable) {
				if (!AdsManager.Instance.StartAdAtPlace(startup ? "p_startup" : "p_return_main")) {
					AdsManager.Instance.StartAdAtPlace("p_banner");
				}
			}
		}
	}
}
