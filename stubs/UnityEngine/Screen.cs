// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	// One fixed landscape screen.
	public static class Screen
	{
		static int s_width = 1024;
		static int s_height = 768;

		public static bool fullScreen;
		public static int sleepTimeout;

		public static int width
		{
			get { return s_width; }
		}

		public static int height
		{
			get { return s_height; }
		}

		public static float dpi
		{
			get { return 96.0f; }
		}

		public static Resolution currentResolution
		{
			get
			{
				Resolution r = new Resolution();
				r.width = s_width;
				r.height = s_height;
				r.refreshRate = 60;
				return r;
			}
		}

		public static Resolution[] resolutions
		{
			get { return new Resolution[] { currentResolution }; }
		}

		// The one window keeps its size; the full-screen flag is kept.
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			fullScreen = fullscreen;
		}
	}
}
