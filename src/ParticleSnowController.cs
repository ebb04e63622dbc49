/*
 * Moves like the coin particle but without an animation choice: initForce is added to the position
 * each frame, gravity lowers its y, and the object is destroyed after liveTime.
 */
using UnityEngine;

public class ParticleSnowController : MonoBehaviour {
	RectTransform rTransform;

	public float gravity = -9.8f;
	public float liveTime = 3;
	public Vector2 initForce = Vector2.zero;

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
