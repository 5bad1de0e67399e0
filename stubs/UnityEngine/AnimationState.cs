// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float speed = 1.0f;
		public float time;
		public bool enabled;

		public float length
		{
			get { return clip != null ? clip.length : 0.0f; }
		}
	}
}
