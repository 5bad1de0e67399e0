// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	// Keeps its material: material answers this renderer's own copy of the shared one, as Unity's.
	public class Renderer : Component
	{
		Material m_sharedMaterial;
		bool m_ownsMaterial;

		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return m_sharedMaterial; }
			set
			{
				m_sharedMaterial = value;
				m_ownsMaterial = false;
			}
		}

		public Material material
		{
			get
			{
				if (!m_ownsMaterial)
				{
					m_sharedMaterial = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material(Shader.Find("Default"));
					m_ownsMaterial = true;
				}
				return m_sharedMaterial;
			}
			set
			{
				m_sharedMaterial = value;
				m_ownsMaterial = true;
			}
		}
	}
}
