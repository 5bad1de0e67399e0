/*
 * Keeps one shared list of floating combat texts. The trigger methods add an entry with a start
 * position, a velocity and a lifetime. `update`, given the elapsed time, counts each lifetime
 * down, drops entries that run out and moves the rest along x and y. The overlay reads the same
 * list through `getActiveTexts`. `initialise` must have run before `it()` returns a manager.
 */
using System.Collections.Generic;
using UnityEngine;

// the words and numbers that float up over units in a fight; the combat text overlay shows the live ones
public class CombatTextManager
{
	public class CombatText
	{
		public string m_text;
		public UIColor m_colour;
		public Vector4 m_position;
		public Vector4 m_velocity;
		public float m_scale;
		public float m_timeRemaining;
	}

	/// <summary>
	/// Added to the y velocity of every text, so even a text thrown sideways drifts upward as it
	/// moves.
	/// </summary>
	private const float c_riseSpeed = 0.6f;

	static CombatTextManager s_singleton = null;

	private List<CombatText> m_texts = new List<CombatText>();

	/// <summary>
	/// Calling this again returns the existing manager with its texts intact, rather than making a
	/// new one.
	/// </summary>
	public static CombatTextManager initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new CombatTextManager();
		}
		return s_singleton;
	}

	/// <summary>
	/// Drops the shared reference. The next `initialise` starts with an empty list, and until then
	/// `it()` returns null.
	/// </summary>
	public static void destroy()
	{
		s_singleton = null;
	}

	public static CombatTextManager it()
	{
		return s_singleton;
	}

	// text rising straight up from a position
	public void triggerCombatTextUp(Vector4 position, float duration, UIColor colour, float scale, string text)
	{
		// Only the y velocity is set, so the text climbs straight up for as long as the caller's
		// duration lasts.
		add(position, new Vector4(0, c_riseSpeed, 0, 0), duration, colour, scale, text);
	}

	// text thrown away from a position along a direction, as from a blow
	public void triggerCombatText(Vector4 position, Vector4 direction, UIColor colour, float scale, string text)
	{
		// The lifetime is fixed at 1.0, and the direction's z and w are ignored. For example,
		// direction (0.5, -0.2) gives velocity (0.5, 0.4).
		add(position, new Vector4(direction.x, direction.y + c_riseSpeed, 0, 0), 1.0f, colour, scale, text);
	}

	private void add(Vector4 position, Vector4 velocity, float duration, UIColor colour, float scale, string text)
	{
		// Null or empty text adds no entry at all.
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		CombatText combatText = new CombatText();
		combatText.m_text = text;
		combatText.m_colour = colour;
		combatText.m_position = position;
		combatText.m_velocity = velocity;
		combatText.m_scale = scale;
		combatText.m_timeRemaining = duration;
		m_texts.Add(combatText);

		Debug.Log("Combat text: " + text);
	}

	public void update(float timeStep)
	{
		// Walks the list backwards so that `RemoveAt` only shifts entries already visited.
		for (int i = m_texts.Count - 1; i >= 0; --i)
		{
			CombatText combatText = m_texts[i];
			combatText.m_timeRemaining -= timeStep;
			// A text is removed in the update where its time reaches zero or less. One added with
			// a duration of zero or less is gone on the first update, before it ever moves.
			if (combatText.m_timeRemaining <= 0)
			{
				m_texts.RemoveAt(i);
				continue;
			}
			// Only x and y advance; z keeps its start value. With a y velocity of 0.6 and a step
			// of 0.5, a text rises 0.3.
			combatText.m_position.x += combatText.m_velocity.x * timeStep;
			combatText.m_position.y += combatText.m_velocity.y * timeStep;
		}
	}

	public List<CombatText> getActiveTexts()
	{
		// Hands out the live list, not a copy, so later adds and removals show through it.
		return m_texts;
	}
}
