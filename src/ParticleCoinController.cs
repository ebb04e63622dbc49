/*
 * Moves a coin particle by a velocity that gravity bends each frame, with frame time capped at 0.1
 * s, and destroys it when liveTime runs out; setting animationOffset plays one of two animations
 * at random.
 */
using UnityEngine;

public class ParticleCoinController : MonoBehaviour {
	RectTransform rTransform;

	public float gravity = -9.8f;
	public float liveTime = 3;
	public Vector2 initForce = Vector2.zero;

	public float animationOffset {
		set {
			string animationName = Random.Range(0, 2) == 0 ? "ParticleCoin_0" : "ParticleCoin_1";
			GetComponent<Animator>().Play(animationName, -1, value);
		}
	}

	void Awake() {
		rTransform = GetComponent<RectTransform>();
	}

	void Update() {
		float deltaTime = Time.deltaTime > 0.1f ? 0.1f : Time.deltaTime;
		liveTime -= deltaTime;
		if (liveTime <= 0) {
			Destroy(gameObject);
			return;
		}

		initForce.y += gravity * deltaTime * 10;
		rTransform.anchoredPosition += initForce;
	}
}
