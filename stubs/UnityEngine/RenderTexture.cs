// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			m_width = width;
			m_height = height;
		}

		// Made with the texture and never lost (no graphics device to lose it).
		public bool IsCreated()
		{
			return true;
		}
	}
}
