// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public virtual int width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		public virtual int height
		{
			get { return m_height; }
			set { m_height = value; }
		}

		public TextureWrapMode wrapMode { get; set; }
	}
}
