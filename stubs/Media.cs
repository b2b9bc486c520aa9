// Stand-in for the Unity engine (not the engine's code): sound and legacy animation. Nothing is heard;
// the host prints the music and the one-shot sounds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public AudioClip() { }
		public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;
		[NonSerialized] float playedFor;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = clip != null; playedFor = 0; }
		public void Pause() { playing = false; }
		/// <summary>
		/// Only adds the clip's name to Engine.oneShots for the host to print; Unity plays the clip
		/// once on this source without changing its clip.
		/// </summary>
		public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) Engine.oneShots.Add(oneShot.name); }

		internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }

		// A clip that does not loop ends after its length.
		internal override void EngineUpdate(float deltaTime)
		{
			playedFor += deltaTime;
			if (playing && !loop && clip != null && playedFor >= clip.length) playing = false;
		}
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		[NonSerialized] internal List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent evt) { events.Add(evt); }
	}

	public class AnimationState
	{
		public float speed = 1f;
		public string name;
		internal AnimationClip clip;
		internal float time;
		internal bool playing;
	}

	// Legacy animation: clips by name; events call SendMessage on the object when the clip passes them.
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public AnimationClip[] clips = new AnimationClip[0];
		[NonSerialized] List<AnimationState> states;

		List<AnimationState> States()
		{
			if (states == null)
			{
				states = new List<AnimationState>();
				foreach (AnimationClip c in clips) if (c != null) states.Add(new AnimationState { name = c.name, clip = c });
				if (clip != null && states.Find(s => s.clip == clip) == null) states.Add(new AnimationState { name = clip.name, clip = clip });
			}
			return states;
		}

		public IEnumerator GetEnumerator() { return States().GetEnumerator(); }

		public bool Play(string name)
		{
			AnimationState state = States().Find(s => s.name == name);
			if (state == null) return false;
			foreach (AnimationState s in States()) s.playing = false;
			state.playing = true;
			state.time = 0;
			return true;
		}

		public bool IsPlaying(string name) { return States().Exists(s => s.playing && s.name == name); }

		internal override void EngineAwake() { if (playAutomatically && clip != null) Play(clip.name); }

		internal override void EngineUpdate(float deltaTime)
		{
			foreach (AnimationState s in States().ToArray())
			{
				if (!s.playing) continue;
				float before = s.time;
				s.time += deltaTime * s.speed;
				foreach (AnimationEvent e in s.clip.events.ToArray())
				{
					if (e.time >= before && e.time < s.time) gameObject.SendMessage(e.functionName, e.stringParameter);
				}
				if (s.time >= s.clip.length) s.playing = false;
			}
		}
	}
}
