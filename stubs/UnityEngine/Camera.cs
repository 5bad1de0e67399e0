// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	// Holds the camera's settings and projects points as Unity does; draws nothing.
	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0.0f);
		public bool orthographic;
		public float orthographicSize = 5.0f;
		public float fieldOfView = 60.0f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000.0f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		public RenderTexture targetTexture;

		bool m_customProjection;
		Matrix4x4 m_projection;
		bool m_customWorldToCamera;
		Matrix4x4 m_worldToCamera;
		float m_aspect = -1.0f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in PlayerLoop.SceneObjects())
				{
					if (go.activeInHierarchy && go.tag == "MainCamera")
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled)
							return c;
					}
				}
				return null;
			}
		}

		public float aspect
		{
			get
			{
				if (m_aspect > 0.0f)
					return m_aspect;
				Rect r = pixelRect;
				return r.height > 0.0f ? r.width / r.height : 1.0f;
			}
			set { m_aspect = value; }
		}

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_customProjection)
					return m_projection;
				if (orthographic)
				{
					float a = aspect;
					return Matrix4x4.Ortho(-orthographicSize * a, orthographicSize * a, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set
			{
				m_customProjection = true;
				m_projection = value;
			}
		}

		public void ResetProjectionMatrix()
		{
			m_customProjection = false;
		}

		// Camera space looks down -z, as OpenGL's.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_customWorldToCamera)
					return m_worldToCamera;
				return Matrix4x4.Scale(new Vector3(1.0f, 1.0f, -1.0f)) * transform.worldToLocalMatrix;
			}
			set
			{
				m_customWorldToCamera = true;
				m_worldToCamera = value;
			}
		}

		public void ResetWorldToCameraMatrix()
		{
			m_customWorldToCamera = false;
		}

		public Matrix4x4 cameraToWorldMatrix
		{
			get { return worldToCameraMatrix.inverse; }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(view);
			return new Vector3((ndc.x + 1.0f) * 0.5f, (ndc.y + 1.0f) * 0.5f, -view.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		// z is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverse = (projectionMatrix * worldToCameraMatrix).inverse;
			Vector3 near = inverse.MultiplyPoint(new Vector3(position.x * 2.0f - 1.0f, position.y * 2.0f - 1.0f, -1.0f));
			Vector3 far = inverse.MultiplyPoint(new Vector3(position.x * 2.0f - 1.0f, position.y * 2.0f - 1.0f, 1.0f));
			Vector3 forward = cameraToWorldMatrix.MultiplyVector(new Vector3(0.0f, 0.0f, -1.0f)).normalized;
			Vector3 origin = cameraToWorldMatrix.MultiplyPoint(Vector3.zero);
			Vector3 dir = far - near;
			float along = Vector3.Dot(dir, forward);
			if (along == 0.0f)
				return near;
			float t = (position.z - Vector3.Dot(near - origin, forward)) / along;
			return near + dir * t;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Matrix4x4 inverse = (projectionMatrix * worldToCameraMatrix).inverse;
			Vector3 near = inverse.MultiplyPoint(new Vector3(v.x * 2.0f - 1.0f, v.y * 2.0f - 1.0f, -1.0f));
			Vector3 far = inverse.MultiplyPoint(new Vector3(v.x * 2.0f - 1.0f, v.y * 2.0f - 1.0f, 1.0f));
			return new Ray(near, far - near);
		}
	}
}
