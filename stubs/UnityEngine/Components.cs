// Stand-in for Unity's assets and rendering, sound and animation components (Unity, its
// renderer and its audio are not rebuilt): they make no picture and no sound but keep what they
// were told, so that the host and the tests can read it. Assets are blank placeholders.
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int width;
		public int height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }

		Sprite()
		{
			rect = new Rect(0f, 0f, 64f, 64f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { rect = rect };
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		AudioClip()
		{
			length = 1f;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = lengthSamples / (float)frequency };
		}
	}

	public class Font : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public float aspect
		{
			get { return Engine.screenWidth / (float)Engine.screenHeight; }
		}
	}

	/// <summary>
	/// Silent: keeps clip, volume, pitch, loop and mute; plays for the clip's length, or until
	/// stopped when it loops. Every Play is kept in `history` ("clip" or "clip (muted)").
	/// </summary>
	public class AudioSource : Behaviour
	{
		public static readonly List<string> history = new List<string>();

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		float startTime;
		bool playing;

		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.time < startTime + clip.length); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
			history.Add((clip != null ? clip.name : "none") + (mute ? " (muted)" : ""));
		}

		public void Stop()
		{
			playing = false;
		}
	}

	/// <summary>Keeps the last trigger and the last state played.</summary>
	public class Animator : Behaviour
	{
		public string lastTrigger;
		public string state;
		public float normalizedTime;

		public void SetTrigger(string name)
		{
			lastTrigger = name;
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			state = stateName;
			this.normalizedTime = normalizedTime;
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}
