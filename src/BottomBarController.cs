/*
 * Shows and hides a bottom bar of buttons, picking which buttons are visible from a
 * BottomBarElements mode. Show stores the mode through UpdateActiveButtons and slides the bar up
 * from positionInit to the origin in 0.3 seconds. Hide slides it back down and then deactivates
 * it. OnEnable reapplies the stored mode, so re-enabling the bar brings back the same set of
 * buttons, and each refresh also updates the ball icon sprite from DataManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomBarController : MonoBehaviour {

	[SerializeField]
	private GameObject btnPlay;
	[SerializeField]
	private GameObject btnHome;
	[SerializeField]
	private GameObject btnInfo;
	[SerializeField]
	private GameObject btnLeaders;
	[SerializeField]
	private GameObject btnBallsShop, btnClose, btnCoinsShop, btnSettings, btnBallsIcon;

	/// <summary>
	/// Off-screen slide position, 500 units below the resting anchored position of zero.
	/// </summary>
	private Vector2 positionInit = new Vector2(0f,-500f);
	/// <summary>
	/// Last mode applied; it starts as MainMenu, so the first OnEnable shows the main-menu buttons.
	/// </summary>
	private BottomBarElements barElements = BottomBarElements.MainMenu;

	void Start () {
	}

	void OnEnable() {
		UpdateActiveButtons(barElements);
	}

	/// <summary>
	/// Stores the mode, then sets each button from it. GameOver shows play, home, leaders, both
	/// shops and settings, and hides info and close; Continue shows only close.
	/// </summary>
	private void UpdateActiveButtons(BottomBarElements elements) {
		barElements = elements;
		btnPlay.SetActive(elements == BottomBarElements.MainMenu || elements == BottomBarElements.GameOver);
		btnInfo.SetActive(elements == BottomBarElements.MainMenu);
		btnHome.SetActive(elements != BottomBarElements.MainMenu && elements != BottomBarElements.Continue);
		btnLeaders.SetActive(elements == BottomBarElements.MainMenu || elements == BottomBarElements.GameOver);
		btnBallsShop.SetActive(elements == BottomBarElements.MainMenu || elements == BottomBarElements.GameOver);
		btnClose.SetActive(elements != BottomBarElements.MainMenu && elements != BottomBarElements.GameOver);
		btnCoinsShop.SetActive(elements == BottomBarElements.MainMenu || elements == BottomBarElements.GameOver);
		btnSettings.SetActive(elements != BottomBarElements.Settings && elements != BottomBarElements.Continue);

		// Shows the offered ball when offerBallCounter is above 1, otherwise the player's active
		// ball.
		int ballIndex = DataManager.Instance.offerBallCounter > 1 ? DataManager.Instance.offerBallIndex : DataManager.Instance.activeBallIndex;
		btnBallsIcon.GetComponent<Image>().sprite = BallsInfo.instance.BallSprite(ballIndex);
	}

	public void Show(BottomBarElements elements, bool animated = true) {
		UpdateActiveButtons(elements);
		gameObject.SetActive(true);
		// Stops any running slide first, so a queued Hide that ends in Deactivate cannot undo this
		// Show.
		GetComponent<ELBELIA.Animator2D>().StopAllAnimations();
		if (animated) {
			// Snaps off-screen before sliding, so the slide always starts from the same place even
			// if an earlier slide was cut off.
			GetComponent<RectTransform>().anchoredPosition = positionInit;
			GetComponent<ELBELIA.Animator2D>().StartAnimation().
			MoveTo(Vector2.zero, 0.3f);
		} else {
			GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
	}

	public void Hide(bool animated = true) {
		GetComponent<ELBELIA.Animator2D>().StopAllAnimations();
		if (animated) {
			GetComponent<ELBELIA.Animator2D>().StartAnimation().
			MoveTo(positionInit, 0.3f).Deactivate();
		} else {
			// Non-animated hide leaves the position as it is; the next Show sets the position
			// again.
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Position of the balls-shop button, not of the ball icon.
	/// </summary>
	public Vector2 btnBallPosition {
		get { return btnBallsShop.GetComponent<RectTransform>().anchoredPosition; }
	}
}
