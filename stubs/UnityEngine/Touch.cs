// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position;
	}
}
