// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Keeps its clips and which one plays; a clip plays for its length (at its state's speed) as time goes on.
	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_states = new List<AnimationState>();
		AnimationState m_playing;
		float m_startTime;

		public bool playAutomatically = true;

		public IEnumerator GetEnumerator()
		{
			return m_states.ToArray().GetEnumerator();
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_states)
				{
					if (s.name == name)
						return s;
				}
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = this[newName];
			if (state == null)
			{
				state = new AnimationState();
				state.name = newName;
				m_states.Add(state);
			}
			state.clip = clip;
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			// Only StopAll stops other states here, so a state played earlier stays enabled;
			// Unity's default StopSameLayer also stops the others on that layer.
			if (mode == PlayMode.StopAll)
				Stop();
			m_playing = state;
			state.enabled = true;
			m_startTime = Time.time - state.time / (state.speed != 0.0f ? state.speed : 1.0f);
			return true;
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states)
			{
				s.enabled = false;
				s.time = 0.0f;
			}
			m_playing = null;
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_states)
				s.time = 0.0f;
			m_startTime = Time.time;
		}

		public bool isPlaying
		{
			get
			{
				if (m_playing == null || !enabled)
					return false;
				return (Time.time - m_startTime) * m_playing.speed < m_playing.length;
			}
		}
	}
}
