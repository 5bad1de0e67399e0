/*
 * Eases a map camera from its current position and orthographic height to a target over a set
 * time, and switches the camera's movement flags on or off. moveToLocation and
 * frameDropgameLocations capture start and target values and arm a timer. Each update call
 * advances that timer, and applyCamera writes the eased blend to the camera, so nothing moves
 * unless update is called every frame. After Dispose, the move, flag and update calls return at
 * once.
 */
using UnityEngine;

// moves the map camera: eases it to a place and height over some seconds, and lets the player pan and zoom when enabled
public class MapCameraControl
{
	public MapCameraControl(ELROREL.Camera camera)
	{
		m_camera = camera;
		m_isAnimating = false;
		m_timer = 0.0f;
		m_duration = 0.0f;
	}

	public virtual void Dispose()
	{
		m_camera = null;
	}

	public void setEnableCamera(bool enable)
	{
		if (m_camera == null)
		{
			return;
		}

		int flags = m_camera.getCameraFlags();
		if (enable)
		{
			flags |= (int)eCameraFlags.eCameraFlagsAllMovement;
		}
		else
		{
			flags &= ~(int)eCameraFlags.eCameraFlagsAllMovement;
		}
		m_camera.setCameraFlags((eCameraFlags)flags);
	}

	public void moveToLocation(Vector2 panTo, float zoom, float seconds, bool ignoreZoom = false)
	{
		if (m_camera == null)
		{
			return;
		}

		Vector4 position = m_camera.getPosition();
		m_startPosition = new Vector2(position.x, position.y);
		m_targetPosition = panTo;
		m_startHeight = m_camera.getHeight();
		m_targetHeight = ignoreZoom ? m_startHeight : zoom;

		startAnimation(seconds);
	}

	public void frameLocations(Vector2 locationA, Vector2 locationB, float seconds)
	{
		frameDropgameLocations(locationA, locationB, seconds, 0.0f);
	}

	public void frameDropgameLocations(Vector2 locationA, Vector2 locationB, float seconds, float border)
	{
		if (m_camera == null)
		{
			return;
		}

		Vector2 center = new Vector2((locationA.x + locationB.x) * 0.5f, (locationA.y + locationB.y) * 0.5f);

		// the orthographic height is half the visible height, so half the span fills the screen
		float halfHeight = Mathf.Abs(locationA.y - locationB.y) * 0.5f;
		float halfWidth = Mathf.Abs(locationA.x - locationB.x) * 0.5f;
		// The half width divided by the aspect ratio is the height needed to show it, and the
		// larger of the two needs wins. For example, (0,0) and (8,2) at aspect 2 give max(1, 4/2)
		// = 2, then the border is added.
		float height = Mathf.Max(halfHeight, halfWidth / m_camera.getAspectRatio()) + border;

		moveToLocation(center, height, seconds, false);
	}

	public bool isAnimating()
	{
		return m_isAnimating;
	}

	public void update(float timeStep)
	{
		if (!m_isAnimating || m_camera == null)
		{
			return;
		}

		m_timer += timeStep;
		// Clamping to 1 makes a large step land exactly on the target instead of overshooting it.
		float t = (m_duration > 0.0f) ? Mathf.Min(m_timer / m_duration, 1.0f) : 1.0f;
		// ease in and out
		float eased = t * t * (3.0f - 2.0f * t);

		// Smoothstep: t = 0.25 eases to 0.15625 and t = 0.5 stays 0.5.
		applyCamera(eased);

		if (t >= 1.0f)
		{
			m_isAnimating = false;
		}
	}

	private void startAnimation(float seconds)
	{
		m_timer = 0.0f;
		m_duration = seconds;
		m_isAnimating = true;

		// A zero or negative time snaps straight to the target and leaves no animation running.
		if (seconds <= 0.0f)
		{
			applyCamera(1.0f);
			m_isAnimating = false;
		}
	}

	private void applyCamera(float t)
	{
		// Blends linearly between the captured start and target values, so a height or position
		// set elsewhere during an animation is replaced on the next update.
		m_camera.setAsOrthographic(m_startHeight + (m_targetHeight - m_startHeight) * t);

		Vector2 position = m_startPosition + (m_targetPosition - m_startPosition) * t;
		m_camera.setPosition(new Vector4(position.x, position.y, 0.0f, 1.0f));
	}

	ELROREL.Camera m_camera;
	bool m_isAnimating;
	float m_timer;
	float m_duration;
	Vector2 m_startPosition;
	Vector2 m_targetPosition;
	float m_startHeight;
	float m_targetHeight;
}
