/*
 * Keeps a coin counter in step with DataManager's coin count and bounces the coin icon with a
 * sound. It subscribes to static DataManager events in Awake and unsubscribes in OnDestroy, so it
 * still receives them while disabled; OnEnable refreshes the number.
 */
using UnityEngine;

public class CoinsController : MonoBehaviour {

	[SerializeField]
	private GameObject iconCoin;
	[SerializeField]
	private NumberController number;
	[SerializeField]
	private AudioClip coinSound;

	void Awake() {
		DataManager.OnCoinsUpdated += UpdateCoinsValue;
		DataManager.OnCoinsAnimate += AnimateCoin;
	}
	
	void OnEnable () {
		UpdateCoinsValue();
	}

	void OnDestroy() {
		DataManager.OnCoinsUpdated -= UpdateCoinsValue;
		DataManager.OnCoinsAnimate -= AnimateCoin;
	}

	private void UpdateCoinsValue() {
		number.value = DataManager.Instance.coinsCount;
	}

	public void AnimateCoin() {
		SoundController.instance.PlayAudioClip(coinSound);
		// Drops the icon in from 30 units above back to zero over 0.15 seconds.
		iconCoin.GetComponent<RectTransform>().anchoredPosition = Vector2.up*30f;
		iconCoin.GetComponent<ELBELIA.Animator2D>().StartAnimation().
		MoveTo(Vector2.zero, 0.15f);
	}
}
