// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	// Plays nothing; keeps its settings.
	public class AudioSource : Behaviour
	{
		public float volume = 1.0f;
	}
}
