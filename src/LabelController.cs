using UnityEngine;
using UnityEngine.UI;
using System;
using SmartLocalization;

/// <summary>
/// Shows localized, lower-cased text and scales itself down to fit maxWidth.
/// </summary>
public class LabelController : MonoBehaviour {
	[SerializeField] private Text textLabel;
	private object[] _parameters;
	[SerializeField]
	private string _textKey;
	public Action OnResized;
	[SerializeField] private float maxWidth = 0f;

	#region Interface methods (getter and setters)
	public object[] parameters {
		set {
			_parameters = value;
			UpdateText();
		}
	}

	public string textKey {
		set {
			_textKey = value;
			UpdateText();
		}
	}
	#endregion

	#region Unity methods
	void Start() {
		textLabel.font = DataManager.Instance.activeFont;
		UpdateText();
		DataManager.OnLanguageChanged += UpdateFontAndText;
	}

	void OnEnable() {
		// to trigger fix scale method at first instantiation
		OnRectTransformDimensionsChange();
	}

	void OnDestroy() {
		DataManager.OnLanguageChanged -= UpdateFontAndText;
	}
	#endregion

	#region Other methods
	public void SetTextKeyAndParameters(string tKey, object[] parameters) {
		_textKey = tKey;
		_parameters = parameters;
		UpdateText();
	}

	void UpdateFontAndText(int lngIndex) {
		textLabel.font = DataManager.Instance.activeFont;
		UpdateText();
	}

	void UpdateText() {
		// A key missing from the language file is shown as-is.
		string localizedString = LanguageManager.Instance.HasKey(_textKey) ?
									LanguageManager.Instance.GetTextValue(_textKey) :
									_textKey;

		// Parameters fill the {0}-style placeholders of the localized string.
		string result = _parameters != null ? string.Format(localizedString, _parameters) : localizedString;
		result = result.ToLower();
		// Text is assigned only on change to avoid needless layout rebuilds.
		if (textLabel.text != result) {
			textLabel.text = result;
		}
	}
	#endregion

	#region RectTransform size fix
	void OnRectTransformDimensionsChange() {
		// set the size of rect transform manually (use SetSizeWithCurrentAnchors(RectTransform.Axis x, float newSize))
		// if we want to change the size of rect transform in pixels

		float currentWidth = GetComponent<RectTransform>().sizeDelta.x;
		// Scaling is uniform; a width of 300 with maxWidth 200 gives scale 0.667. A maxWidth of 0
		// disables the limit.
		if (maxWidth > 0 && currentWidth > maxWidth) {
			float newScaleInPersents = maxWidth / currentWidth;
			transform.localScale = Vector3.one * newScaleInPersents;
		} else {
			transform.localScale = Vector3.one;
		}

		// call the Method if it is not null
		if (OnResized != null) {
			OnResized();
		}
	}
	#endregion
}
