// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	// A blank texture: it keeps its size and pixels, and draws nothing.
	public class Texture2D : Texture
	{
		Color[] m_pixels;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			if (m_pixels.Length == 0)
				return Color.clear;
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height)
				return;
			m_pixels[y * m_width + x] = color;
		}

		public void Apply()
		{
		}
	}
}
