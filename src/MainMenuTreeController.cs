/*
 * Gives each menu tree a random sprite and starts its looping animation at timeOffset. Trees in
 * the first two thirds of the cycle sort in front and the rest 1000 behind, and within each group
 * a tree further left draws on top.
 */
using UnityEngine;

public class MainMenuTreeController : MonoBehaviour {
	[SerializeField] private Sprite[] sprites;
	Animator animator;
	SpriteRenderer sRenderer;

	public float timeOffset;
	bool atFront = true;

	void Awake() {
		animator = GetComponent<Animator>();
		sRenderer = GetComponent<SpriteRenderer>();
		sRenderer.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
	}

	void OnEnable() {
		animator.Play("MainMenuTree", -1, timeOffset);
		if (timeOffset < 2f / 3f) {
			MoveFront();
		} else {
			MoveBack();
		}
	}

	void Update() {
		if (atFront) {
			sRenderer.sortingOrder = (int)(-transform.localPosition.x * 100);
		} else {
			sRenderer.sortingOrder = -1000 + (int)(-transform.localPosition.x * 100);
		}
	}

	public void MoveFront() {
		atFront = true;
		sRenderer.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
	}

	public void MoveBack() {
		atFront = false;
	}
}
