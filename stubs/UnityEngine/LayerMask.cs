// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	// Unity's built-in layers; other names get the free user layers from 8 up, in the order asked.
	public struct LayerMask
	{
		static List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			int index = s_names.IndexOf(layerName);
			if (index >= 0)
				return index;
			if (s_names.Count >= 32)
				return -1;
			s_names.Add(layerName);
			return s_names.Count - 1;
		}
	}
}
