/*
 * Gives a UI button a pressed look by moving its content by offset while the pointer is held on
 * it, and plays a sound on each press. While pressed is true, leaving and re-entering the button
 * toggles the offset, and each re-entry plays the sound again.
 */
using UnityEngine;

public class ButtonController : MonoBehaviour {

	[SerializeField]
	private RectTransform contentTransform = null;
	[SerializeField]
	private Vector2 offset;
	[SerializeField]
	private AudioClip pressSound;

	private Vector2 initPosition;
	private bool pressed = false;
	
	void Awake () {
		// Rest position is read once and the offset is always added to it, so repeated presses do
		// not add up.
		initPosition = contentTransform.anchoredPosition;
	}

	public void OnPointerDown() {
		pressed = true;
		PressObjects();
	}

	public void OnPointerUp() {
		pressed = false;
		ReleaseObjects();
	}

	public void OnPointerEnter() {
		if(pressed) {
			PressObjects();
		}
	}

	public void OnPointerExit() {
		if(pressed) {
			ReleaseObjects();
		}
	}

	private void PressObjects() {
		contentTransform.anchoredPosition = initPosition + offset;

		SoundController.instance.PlayAudioClip(pressSound);
	}

	private void ReleaseObjects() {
		contentTransform.anchoredPosition = initPosition;
	}
}
