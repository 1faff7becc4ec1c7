// Stand-in for the EasyMotion2D plug-in: sprite animations, their clips and events, and the sprite renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EasyMotion2D
{
	public class Sprite
	{
		public string name;
	}

	public class SpriteAnimationKeyFrame
	{
		public Sprite sprite;
		public void SetSprite(Sprite s) { sprite = s; }
	}

	public class SpriteAnimationComponent
	{
		public string name;
		public SpriteAnimationKeyFrame[] keyFrames = new SpriteAnimationKeyFrame[0];
	}

	public class SpriteAnimationEvent
	{
		public float time;
		public string functionName;
		public int intParameter;
	}

	public class SpriteAnimationClip
	{
		// Clip data by name, set by the player; null or unset gives a short one-shot clip with no events.
		public static Func<string, SpriteAnimationClip> Resolve;
		public string name;
		public float length = 0.5f;
		public bool loop;
		public List<SpriteAnimationEvent> events = new List<SpriteAnimationEvent>();
		public SpriteAnimationComponent[] subComponents = new SpriteAnimationComponent[0];

		internal SpriteAnimationClip Copy()
		{
			SpriteAnimationClip c = (SpriteAnimationClip)MemberwiseClone();
			c.events = events.OrderBy(e => e.time).ToList();
			c.subComponents = subComponents.Select(p => new SpriteAnimationComponent { name = p.name,
				keyFrames = p.keyFrames.Select(k => new SpriteAnimationKeyFrame { sprite = k.sprite }).ToArray() }).ToArray();
			return c;
		}
	}

	public class SpriteAnimationState
	{
		internal SpriteAnimationClip clip;
		internal float time;
		internal int next;
		internal bool paused;

		public float normalizedTime
		{
			get { return time / clip.length; }
			set { Seek(value * clip.length); }
		}

		internal void Seek(float t)
		{
			time = t;
			next = 0;
			while (next < clip.events.Count && clip.events[next].time < t) next++;
		}
	}

	public class SpriteAnimation : MonoBehaviour
	{
		public string defaultClip;
		public string[] clipNames = new string[0];
		public bool smoothAnimation;
		Dictionary<string, SpriteAnimationState> states = new Dictionary<string, SpriteAnimationState>();
		SpriteAnimationState current;
		int starts;

		public string playingClipName { get { return current == null ? null : current.clip.name; } }

		public SpriteAnimationState this[string name]
		{
			get
			{
				SpriteAnimationState s;
				if (!states.TryGetValue(name, out s))
					states[name] = s = new SpriteAnimationState { clip = (SpriteAnimationClip.Resolve?.Invoke(name) ?? new SpriteAnimationClip { name = name }).Copy() };
				return s;
			}
		}

		void OnEnable()
		{
			if (!string.IsNullOrEmpty(defaultClip))
			{
				current = null;
				Play(defaultClip);
			}
		}

		public void Play() { Play(defaultClip); }

		// Like the engine's animations: a clip already playing goes on, any other starts from its beginning.
		public void Play(string name)
		{
			SpriteAnimationState s = this[name];
			if (current != s)
			{
				s.Seek(0);
				current = s;
				starts++;
			}
			s.paused = false;
		}

		/// <summary>
		/// This stub ignores fadeLength and switches to the clip at once, whereas the plug-in's
		/// cross-fade blends from the old clip over that time.
		/// </summary>
		public void CrossFade(string name, float fadeLength = 0.3f) { Play(name); }
		public void Stop() { current = null; }
		public void StopAll() { current = null; }
		public void Pause(string name) { this[name].paused = true; }
		public void Resume(string name) { this[name].paused = false; }
		public bool IsPlaying(string name) { return current != null && current.clip.name == name; }

		void Update()
		{
			SpriteAnimationState s = current;
			if (s == null || s.paused) return;
			int run = starts;
			s.time += Time.deltaTime;
			while (true)
			{
				List<SpriteAnimationEvent> ev = s.clip.events;
				while (s.next < ev.Count && ev[s.next].time <= s.time)
				{
					SpriteAnimationEvent e = ev[s.next++];
					gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
					if (run != starts || current != s || s.paused) return;
				}
				if (s.time < s.clip.length) return;
				if (!s.clip.loop || s.clip.length <= 0)
				{
					current = null;
					return;
				}
				s.time -= s.clip.length;
				s.next = 0;
			}
		}
	}

	public static class SpriteAnimationUtility
	{
		public static SpriteAnimationClip[] GetAnimationClips(SpriteAnimation anim)
		{
			return anim.clipNames.Select(n => anim[n].clip).ToArray();
		}
	}

	public class SpriteRenderer : MonoBehaviour
	{
		public Color color = Color.white;
		public int depth;
		public string[] attachSprites = new string[0];

		public Sprite GetAttachSprite(int index)
		{
			return index < attachSprites.Length ? new Sprite { name = attachSprites[index] } : null;
		}
	}
}
