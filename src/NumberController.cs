/*
 * Draws a non-negative integer as a row of digit images and sizes its RectTransform to fit them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NumberController : MonoBehaviour {
	[SerializeField] private int _value;
	[SerializeField] private GameObject numberPrefab;
	[SerializeField] private Vector2 offset;
	[SerializeField] private Sprite[] numbersSprites;
	[HideInInspector] public List<GameObject> numbers = new List<GameObject>(5);

	public int value {
		get { return _value; }
		set { UpdateValue(value); }
	}

	void Start() {
		UpdateValue(_value);
	}

	/// <summary>
	/// Nothing is rebuilt when the value is unchanged and digits exist, and a negative value
	/// redraws the stored one. For 407, the digits 7, 0 and 4 are built in that order, each placed
	/// left of the last by its width plus offset.x, raised by offset.y and moved to first sibling.
	/// </summary>
	void UpdateValue(int tValue) {
		if (_value == tValue && numbers.Count > 0) {
			return;
		}

		if (tValue >= 0) {
			_value = tValue;
		} else {
			tValue = _value;
		}

		foreach (Transform t in transform) {
			Destroy(t.gameObject);
		}
		numbers.Clear();

		Vector2 pos = Vector2.zero;
		RectTransform rectt;
		do {
			int digit = tValue % 10;

			GameObject number = Instantiate(numberPrefab, transform);
			number.transform.SetAsFirstSibling();

			rectt = number.GetComponent<RectTransform>();
			rectt.localScale = Vector3.one;
			rectt.anchoredPosition = pos;

			Image img = number.GetComponent<Image>();
			img.sprite = numbersSprites[digit];
			img.SetNativeSize();

			pos.x -= rectt.sizeDelta.x + offset.x;
			pos.y += offset.y;
			tValue /= 10;

			numbers.Add(number);
		} while (tValue > 0);

		GetComponent<RectTransform>().sizeDelta = new Vector2(
			-rectt.anchoredPosition.x + rectt.sizeDelta.x,
			rectt.anchoredPosition.y + rectt.sizeDelta.y);
	}
}
