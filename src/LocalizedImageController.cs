/*
 * Sets an Image to the sprite for the current language index and resizes it to fit, both on start
 * and on every language change until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedImageController : MonoBehaviour {
	[SerializeField] private Sprite[] sprites;
	
	void Start() {
		UpdateSprite(DataManager.Instance.languageIndex);
		DataManager.OnLanguageChanged += UpdateSprite;
	}

	void OnDestroy() {
		DataManager.OnLanguageChanged -= UpdateSprite;
	}

	void UpdateSprite(int lngIndex) {
		GetComponent<Image>().sprite = sprites[lngIndex];
		GetComponent<Image>().SetNativeSize();
	}
}
