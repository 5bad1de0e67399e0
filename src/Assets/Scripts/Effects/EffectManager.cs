/*
 * Keeps the single effect manager. initialise creates it together with a GameObject carrying
 * EffectManagerUpdater, which calls update every frame; destroy disposes it.
 * initialiseEffectSheets adds sheets and a name-to-Effect map. The trigger methods create
 * EffectInstances in m_instances, and blood instances are also kept in m_bloodInstances. update
 * advances every instance and stops finished temporary ones. requestDraw writes each instance's
 * vertices and then calls draw on each loaded sheet. stopEffect removes an instance from its owner
 * and from both lists and frees its vertices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// the effect sheets of a screen, the effects they define and the effect instances placed in the world.
// A sheet set is read from "<set>.effects": an array of sheets { texture, effects: [ { name, vertex_count,
// size_x, size_y, colour "r g b a", frame_rate, loops, frames: [ "u0 v0 u1 v1", ... ] } ] }.
public class EffectManager
{
	private static EffectManager s_singleton = null;
	/// <summary>
	/// Indexed by (int)eEffectSheetSet, so the order of these names must match that enum.
	/// </summary>
	private static string[] s_sheetSetFilenames = { "dungeon_effect_sheets", "map_effect_sheets" };

	/// <summary>
	/// While false, update returns at once and no instance advances or expires.
	/// </summary>
	public bool m_updateAllowed;

	private List<EffectSheet> m_sheets = new List<EffectSheet>();
	private EffectMap m_effects = new EffectMap();
	private EffectInstanceList m_instances = new EffectInstanceList();
	private EffectInstanceList m_bloodInstances = new EffectInstanceList();
	private EffectSheet m_placeholderSheet;
	private bool m_bloodEnabled;
	private GameObject m_updater;

	public static EffectManager initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new EffectManager();
		}

		return s_singleton;
	}

	public static void destroy()
	{
		if (s_singleton != null)
		{
			s_singleton.Dispose();
		}
		s_singleton = null;
	}

	public static EffectManager it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	private EffectManager()
	{
		m_updateAllowed = true;
		m_placeholderSheet = new EffectSheet(null);
		// Without GameSettings, blood defaults to enabled.
		m_bloodEnabled = GameSettings.it() == null || GameSettings.it().getFeature(eFeature.eFeatureBlood);

		m_updater = new GameObject("EffectManager");
		m_updater.AddComponent<EffectManagerUpdater>();
	}

	public virtual void Dispose()
	{
		// Blood instances are also in m_instances, so this loop disposes them too.
		foreach (EffectInstance instance in m_instances)
		{
			instance.Dispose();
		}
		m_instances.Clear();
		m_bloodInstances.Clear();
		m_effects.Clear();
		m_sheets.Clear();

		if (m_updater != null)
		{
			// Destroying the updater object stops the per-frame calls to update.
			UnityEngine.Object.Destroy(m_updater);
			m_updater = null;
		}
	}

	public void initialiseEffectSheets(eEffectSheetSet sheetSet)
	{
		string path = AssetManager.getFilePath(s_sheetSetFilenames[(int)sheetSet], "effects");
		if (path == null)
		{
			Debug.LogWarning("No effect sheets for " + sheetSet);
			return;
		}

		// Sheets from repeated calls accumulate. A later effect with a name already loaded
		// replaces the earlier entry in the map.
		foreach (NSDictionary sheetDict in NSArray<object>.arrayWithContentsOfFile(path))
		{
			EffectSheet sheet = new EffectSheet((string)sheetDict.objectForKey("texture"));
			m_sheets.Add(sheet);

			if (!sheetDict.ContainsKey("effects"))
			{
				continue;
			}

			foreach (NSDictionary effectDict in (NSArray)sheetDict.objectForKey("effects"))
			{
				string name = (string)effectDict.objectForKey("name");
				m_effects[name] = new Effect(name, sheet, effectDict);
			}
		}
	}

	public Effect getEffectByName(string name)
	{
		if (name == null || !m_effects.ContainsKey(name))
		{
			return null;
		}

		return m_effects[name];
	}

	// an effect no sheet defines plays as a blank placeholder
	private Effect findOrCreateEffect(string name)
	{
		Effect effect = getEffectByName(name);
		if (effect == null)
		{
			Debug.LogWarning("Missing effect " + name);
			effect = new Effect(name, m_placeholderSheet, null);
			// A missing effect is cached under its name, so the warning is logged once per name. A
			// null name is never cached and warns on every call.
			if (name != null)
			{
				m_effects[name] = effect;
			}
		}

		return effect;
	}

	public EffectInstance triggerEffect(string name, Matrix4x4 transform)
	{
		EffectInstance instance = new EffectInstance(findOrCreateEffect(name), transform);
		m_instances.Add(instance);
		return instance;
	}

	// plays once on the unit, following it, and is removed when it has finished
	public void triggerTemporaryEffect(string name, Unit target)
	{
		if (name == null || target == null)
		{
			return;
		}

		EffectInstance instance = triggerEffect(name, target.getTransform());
		instance.setTemporary(true, target);
		target.addEffect(instance);
	}

	// plays once where it is put and is removed when it has finished
	public void triggerTemporaryEffect(string name, Matrix4x4 transform)
	{
		if (name == null)
		{
			return;
		}

		EffectInstance instance = triggerEffect(name, transform);
		instance.setTemporary(true, null);
	}

	public void triggerBlood(string name, Matrix4x4 transform, bool temporary)
	{
		// While blood is disabled, no instance is created at all.
		if (!m_bloodEnabled)
		{
			return;
		}

		EffectInstance instance = triggerEffect(name, transform);
		instance.setTemporary(temporary, null);
		m_bloodInstances.Add(instance);
	}

	public void onBloodEnabled()
	{
		m_bloodEnabled = true;
	}

	public void onBloodDisabled()
	{
		m_bloodEnabled = false;

		// Iterates over a copy because stopEffect removes entries from m_bloodInstances. Each
		// instance goes through a local so it can be passed by ref.
		foreach (EffectInstance instance in m_bloodInstances.ToArray())
		{
			EffectInstance blood = instance;
			stopEffect(ref blood);
		}
		m_bloodInstances.Clear();
	}

	public void stopEffect(ref EffectInstance instance)
	{
		if (instance == null)
		{
			return;
		}

		// The owning unit drops the instance from its own effects before the instance is disposed.
		if (instance.getOwner() != null)
		{
			instance.getOwner().removeEffect(instance);
		}

		m_instances.Remove(instance);
		m_bloodInstances.Remove(instance);
		instance.Dispose();
		// Clears the caller's variable through the ref.
		instance = null;
	}

	public void switchEffect(EffectInstance instance, string name)
	{
		if (instance == null)
		{
			return;
		}

		instance.setEffect(findOrCreateEffect(name));
	}

	public void update(float timeStep)
	{
		if (!m_updateAllowed)
		{
			return;
		}

		// A copy again, since stopEffect removes from m_instances during the loop.
		foreach (EffectInstance instance in m_instances.ToArray())
		{
			instance.update(timeStep);

			// Non-temporary instances stay even when their effect has finished, and looping
			// effects never finish.
			if (instance.isTemporary() && instance.isEffectFinished())
			{
				EffectInstance finished = instance;
				stopEffect(ref finished);
			}
		}
	}

	public void requestDraw()
	{
		// All vertices are written before any sheet draws, so changes from this frame reach the
		// mesh in the same call.
		foreach (EffectInstance instance in m_instances)
		{
			instance.writeVertices();
		}

		foreach (EffectSheet sheet in m_sheets)
		{
			sheet.draw();
		}
	}
}
