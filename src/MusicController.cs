using UnityEngine;

/// <summary>
/// Plays the music, looped, on one AudioSource of this object; muted while
/// DataManager.musicDisable.
/// </summary>
public class MusicController : MonoBehaviour {

	public static MusicController instance;

	private AudioSource source;
	private float delay;
	private float fadeTime;

	void Awake() {
		instance = this;
		source = GetComponent<AudioSource>();
		if (source == null)
			source = gameObject.AddComponent<AudioSource>();
	}

	public bool mute {
		set { source.mute = value; }
	}

	/// <summary>
	/// Starts clip after delay seconds at volume 0; the volume then rises linearly to 1 over
	/// fadeTime.
	/// </summary>
	public void FadeAudioClipIn(AudioClip clip, float fadeTime, float delay) {
		source.Stop();
		source.clip = clip;
		source.loop = true;
		source.volume = 0f;
		source.mute = DataManager.Instance.musicDisable;
		this.fadeTime = fadeTime;
		this.delay = delay;
		if (delay <= 0f)
			source.Play();
	}

	void Update() {
		if (delay > 0f) {
			delay -= Time.deltaTime;
			if (delay > 0f)
				return;
			source.Play();
		}

		if (source.isPlaying && source.volume < 1f)
			source.volume = fadeTime > 0f ? Mathf.Min(1f, source.volume + Time.deltaTime / fadeTime) : 1f;
	}
}
