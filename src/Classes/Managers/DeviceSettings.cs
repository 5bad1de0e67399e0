/*
 * Holds device facts for the whole game as one shared instance behind a reference count. The
 * constructor picks the platform from Unity's runtime platform and the interface idiom from the
 * asset manager's phone-UI test. Each initialise call adds a reference; each destroy call removes
 * one and drops the instance at zero or when forced. Screen sizes are given both in points, from
 * the fullscreen view frame, and in pixels, which are points times the screen scale.
 */
using UnityEngine;

public class DeviceSettings
{
	/// <summary>
	/// The count is static, so it stays shared across all instances and is not reset when a new
	/// instance is created.
	/// </summary>
	public static int s_refCount = 0;

	private float m_screenScale;
	private TargetIdiom m_interfaceIdiom;
	private DevicePlatform m_devicePlatform;

	public DeviceSettings()
	{
		m_screenScale = 1.0f;

		// Android and iOS players both count as high-end mobile; every other runtime counts as
		// desktop.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			m_devicePlatform = DevicePlatform.HighEndMobile;
		}
		else
		{
			m_devicePlatform = DevicePlatform.Desktop;
		}

		m_interfaceIdiom = AssetManager.shouldUsePhoneUI() ? TargetIdiom.iPhone : TargetIdiom.iPad;
	}

	private static DeviceSettings s_singleton = null;
	/// <summary>
	/// Two calls give a count of 2; the first destroy brings it to 1 and keeps the instance, and
	/// the second brings it to 0 and clears it.
	/// </summary>
	public static DeviceSettings initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new DeviceSettings();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	public static void destroy(int forced = 0)
	{
		// both the game settings and the asset manager let go of it
		if (s_singleton == null)
		{
			return;
		}
		s_singleton.removeReference();
		// When forced is nonzero, the instance is cleared whatever the count is.
		if (s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			s_singleton = null;
		}
	}

	public static DeviceSettings it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	protected void removeReference(int count = 1)
	{
		s_refCount -= count;
	}

	public void addReference()
	{
		s_refCount++;
	}

	public int getReferenceCount()
	{
		return s_refCount;
	}

	// DeviceSettings
	public DevicePlatform getDevicePlatform()
	{
		return m_devicePlatform;
	}

	public TargetIdiom getInterfaceIdiom()
	{
		return m_interfaceIdiom;
	}

	public void setScreenScale(float scale)
	{
		m_screenScale = scale;
	}

	public float getScreenScale()
	{
		return m_screenScale;
	}

	// in pixels: the screen in points times the screen scale
	public void getScreenDimensions(ref float width, ref float height)
	{
		width = getScreenWidth();
		height = getScreenHeight();
	}

	public float getScreenWidth()
	{
		// Example: a frame 1024 points wide at scale 2 gives 2048 pixels.
		return getTouchWidth() * m_screenScale;
	}

	public float getScreenHeight()
	{
		return getTouchHeight() * m_screenScale;
	}

	// in points: the space the views and touches use
	public float getTouchWidth()
	{
		return UIViewController.getFullscreenFrame().size.width;
	}

	public float getTouchHeight()
	{
		return UIViewController.getFullscreenFrame().size.height;
	}

	public float getAspectRatio()
	{
		// This reads Unity's pixel screen size directly rather than the fullscreen frame, so it
		// does not depend on the screen scale.
		return (float)Screen.width / (float)Screen.height;
	}
}
