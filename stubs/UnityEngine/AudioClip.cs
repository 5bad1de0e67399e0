// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length
		{
			get { return 0.0f; }
		}
	}
}
