// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	public static class GL
	{
		static bool s_revertBackfacing;

		public static void SetRevertBackfacing(bool revertBackFaces)
		{
			s_revertBackfacing = revertBackFaces;
		}
	}
}
