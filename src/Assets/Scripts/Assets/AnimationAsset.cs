/*
 * Holds an animation's playback rules and timed events, read from its entry in the spec of the
 * mesh that owns it, plus the Unity clip found on that mesh's prefab. The constructor finds the
 * entry through MeshAsset's static lookups and fills stops, interrupts, next and events from it.
 * It then asks AssetManager for the mesh and picks the clip by name, so unityClip stays null until
 * that load's callback has run. getAnimationEventsInRange returns the events inside a time window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationAsset : Asset
{
	public AnimationClip unityClip;

	private bool m_stops;
	private bool m_interrupts;
	private string m_nextAnimationName;
	private List<AnimationEvent> m_events = new List<AnimationEvent>();
	/// <summary>
	/// Holds the array last returned by getAnimationEventsInRange; each call replaces it.
	/// </summary>
	private AnimationEvent[] m_eventsInRange = new AnimationEvent[0];

	// the animation's entry in its mesh spec: { name, input, stops, interrupts, next, events: [ { type, time, name } ] }
	public AnimationAsset(AssetInit init)
		: base(init)
	{
		m_stops = false;
		m_interrupts = false;
		// Defaults for an animation with no spec, or a spec that leaves a key out: it neither
		// stops nor interrupts, and it goes on to idle.
		m_nextAnimationName = "idle";

		string name = init.getFilename();
		if (name == null || !MeshAsset.animationToRefMeshLookup.ContainsKey(name))
		{
			// no mesh spec (placeholder art): the animation holds, as a looping one whose next is itself
			if (name != null)
			{
				m_nextAnimationName = name;
			}
			return;
		}

		// A name found in the lookup but with no matching spec entry still keeps the defaults and
		// still loads its clip.
		string refMeshName = MeshAsset.animationToRefMeshLookup[name];
		NSDictionary animationSpec = findAnimationSpec(refMeshName, name);
		if (animationSpec != null)
		{
			if (animationSpec.ContainsKey("stops"))
			{
				m_stops = animationSpec.objectForKey("stops").boolValue();
			}
			if (animationSpec.ContainsKey("interrupts"))
			{
				m_interrupts = animationSpec.objectForKey("interrupts").boolValue();
			}
			if (animationSpec.ContainsKey("next"))
			{
				m_nextAnimationName = (String)animationSpec.objectForKey("next");
			}
			if (animationSpec.ContainsKey("events"))
			{
				foreach (NSDictionary eventSpec in (NSArray)animationSpec.objectForKey("events"))
				{
					// Events keep the spec's order; nothing here sorts them by time.
					m_events.Add(new AnimationEvent((eAnimationEventType)eventSpec.objectForKey("type").intValue(), eventSpec.objectForKey("time").floatValue(), (String)eventSpec.objectForKey("name")));
				}
			}
		}

		// animationClipName maps an animation to a clip of another name in the prefab; without an
		// entry, the clip shares the animation's name.
		string clipName = MeshAsset.animationClipName.ContainsKey(name) ? MeshAsset.animationClipName[name] : name;
		AssetManager.it().getOrLoadMesh(refMeshName,
			delegate(GameObject meshPrefab)
		{
			// A prefab without an Animation component leaves unityClip null.
			if (meshPrefab.animation == null)
			{
				return;
			}
			foreach (AnimationState state in meshPrefab.animation)
			{
				// The loop doesn't stop at a match, so if several states share the clip name, the
				// last one wins.
				if (state.clip != null && state.clip.name == clipName)
				{
					unityClip = state.clip;
				}
			}
		}
		);
	}

	private static NSDictionary findAnimationSpec(string refMeshName, string name)
	{
		// Null at any missing link: no spec for the mesh, no animations list, or no entry with
		// this name. The constructor then keeps its defaults.
		if (!MeshAsset.refMeshToMeshSpecLookup.ContainsKey(refMeshName))
		{
			return null;
		}

		NSDictionary meshSpec = MeshAsset.meshSpecs[MeshAsset.refMeshToMeshSpecLookup[refMeshName]];
		if (meshSpec == null || !meshSpec.ContainsKey("animations"))
		{
			return null;
		}

		foreach (NSDictionary animation in (NSArray)meshSpec.objectForKey("animations"))
		{
			if (animation.ContainsKey("name") && (String)animation["name"] == name)
			{
				return animation;
			}
		}

		return null;
	}

	public override void Dispose()
	{
		unityClip = null;
		base.Dispose();
	}

	public bool getStops()
	{
		return m_stops;
	}

	public bool getInterrupts()
	{
		return m_interrupts;
	}

	public string getNextAnimationName()
	{
		return m_nextAnimationName;
	}

	// events with startTime <= time < endTime
	public AnimationEvent[] getAnimationEventsInRange(float startTime, float endTime, ref int eventCount)
	{
		List<AnimationEvent> found = new List<AnimationEvent>();
		foreach (AnimationEvent animEvent in m_events)
		{
			// Back-to-back windows such as 0 to 0.5 and 0.5 to 1 catch an event at 0.5 only once,
			// in the second; a window with equal ends finds nothing.
			if (animEvent.getTime() >= startTime && animEvent.getTime() < endTime)
			{
				found.Add(animEvent);
			}
		}

		m_eventsInRange = found.ToArray();
		// eventCount just mirrors the returned array's length.
		eventCount = m_eventsInRange.Length;
		return m_eventsInRange;
	}
}
