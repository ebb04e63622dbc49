using UnityEngine;

/// <summary>
/// Plays sound effects, silent while DataManager.soundDisable. Sounds may overlap: each plays on a
/// free AudioSource of this object, and a new one is added when all are busy.
/// </summary>
public class SoundController : MonoBehaviour {

	public static SoundController instance;

	void Awake() {
		instance = this;
	}

	public void PlayAudioClip(AudioClip clip, float volume = 1f, float pitch = 1f, bool loop = false) {
		if (DataManager.Instance.soundDisable)
			return;

		AudioSource source = null;
		foreach (AudioSource s in GetComponents<AudioSource>()) {
			if (!s.isPlaying) {
				source = s;
				break;
			}
		}
		if (source == null)
			source = gameObject.AddComponent<AudioSource>();

		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loop;
		source.Play();
	}
}
