/*
 * Wraps a Unity orthographic camera that looks down the z axis at a 2D map plane at z = 0, keeping
 * its zoom height within device-dependent limits and its position within optional center and edge
 * bounds. The constructor creates the GameObject and sets the limits. It then places the camera
 * and finally builds a MapCameraControl, which update, moveToLocation, frameLocations and
 * isAnimating forward to. setView passes this camera as owner to an InputControl and registers
 * pan, pinch and rotation recognizers on it. onPan, onPinch and onRotate each act only when their
 * matching flag bit is set. Height, position and up vector can be saved to and restored from a
 * dictionary, and a static active-camera reference is shared across instances.
 */
using System.Linq;
using UnityEngine;


namespace ELROREL
{
	public class Camera : IGestureResponder
	{
		public Camera(float height, float aspectRatio, float zPlane, eCameraFlags flags = eCameraFlags.eCameraFlagsAllMovement)
		{		
			unityCamera = new GameObject().AddComponent<UnityEngine.Camera>();
			// Clears the UI and MapReveal layer bits from an all-ones mask, so every other layer
			// is rendered.
			unityCamera.cullingMask = ~((1 << LayerMask.NameToLayer("UI")) | (1 << LayerMask.NameToLayer("MapReveal")));
			unityCamera.name = "Camera";
			// Depth -1 makes this camera render before cameras with a higher depth.
			unityCamera.depth = -1;
			unityCamera.backgroundColor = Color.black;
			unityCamera.clearFlags = CameraClearFlags.Color;
			// Bounds are stored as (minX, minY, maxX, maxY); the extreme initial values mean
			// nothing is clamped until setBounds supplies real limits.
			m_centerBounds = new Vector4(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);
			m_edgeBounds = new Vector4(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);

			m_inputControl = null;
			m_cameraControl = null;
			m_radius = 1f;
			m_aspectRatio = aspectRatio;
			m_zPlane = zPlane;
			m_flags = flags;

			// The limits must be chosen before the requested height is clamped below.
			if (DeviceSettings.it().getInterfaceIdiom() == UIUserInterfaceIdiom.Phone)
			{
				m_minHeight = 2.25f;
				m_maxHeight = 7f;
			}
			else
			{
				m_minHeight = 3f;
				m_maxHeight = 9f;
			}
			
			// Example on a phone: a requested height of 10 becomes 7, and with aspect 1.5 the
			// width becomes 10.5.
			m_height = Mathf.Max(m_minHeight, height);
			m_height = Mathf.Min(m_maxHeight, m_height);
			m_width = m_height * aspectRatio;

			unityCamera.transform.position = new Vector3(0, 0, -m_zPlane);
			unityCamera.transform.LookAt(Vector3.zero);

			// Bounds are still unlimited here, so this just centers the camera on the origin.
			setPosition(Vector4.zero);

			setAsOrthographic(m_height);

			// Created last, so any call that forwards to m_cameraControl needs the constructor to
			// have finished.
			m_cameraControl = new MapCameraControl(this);
		}

		private static Camera s_activeCamera = null;

		public virtual void Dispose()
		{
			if (unityCamera != null)
			{
				GameObject.Destroy(unityCamera.gameObject);
				unityCamera = null;
			}

			// Stops getActiveCamera from returning a disposed camera.
			if (this == s_activeCamera)
			{
				s_activeCamera = null;
			}
		}

		public void loadFromDictionary(NSDictionary dictionary)
		{
			// Height is optional, but x and y below are read without a null check.
			DictionaryValueItem height = dictionary.objectForKey("height");
			if (height != null)
			{
				m_height = Mathf.Max(m_minHeight, height.floatValue());
				m_height = Mathf.Min(m_maxHeight, m_height);
				m_width = m_height * m_aspectRatio;
			}

			DictionaryValueItem x = dictionary.objectForKey("x");
			DictionaryValueItem y = dictionary.objectForKey("y");

			float xFloat = x.floatValue();
			float yFloat = y.floatValue();

			DictionaryValueItem ox = dictionary.objectForKey("ox");
			DictionaryValueItem oy = dictionary.objectForKey("oy");

			// ox/oy hold the saved up vector; passing it as LookAt's up direction restores the
			// camera's roll.
			if (ox != null && oy != null)
			{
				unityCamera.transform.position = new Vector3(xFloat, yFloat, -m_zPlane);
				unityCamera.transform.LookAt(new Vector3(xFloat, yFloat, 0f), new Vector3(ox.floatValue(), oy.floatValue(), 0f));
			}
			else
			{
				unityCamera.transform.position = new Vector3(xFloat, yFloat, -m_zPlane);
				unityCamera.transform.LookAt(new Vector3(xFloat, yFloat, 0f));
			}

			// Reapplies the height clamp and edge-bound clamp to the restored position.
			setAsOrthographic(m_height);
		}

		public void saveToDictionary(NSMutableDictionary dictionary)
		{
			// Keys match those read by loadFromDictionary.
			dictionary.setObjectforKey(NSNumber.numberWithFloat(m_height), "height");
			dictionary.setObjectforKey(NSNumber.numberWithFloat(getPosition().x), "x");
			dictionary.setObjectforKey(NSNumber.numberWithFloat(getPosition().y), "y");
			dictionary.setObjectforKey(NSNumber.numberWithFloat(unityCamera.transform.up.x), "ox");
			dictionary.setObjectforKey(NSNumber.numberWithFloat(unityCamera.transform.up.y), "oy");
		}
		
		/// <summary>
		/// Subtracted from normalized touch coordinates in onRotate so that the screen center
		/// becomes the origin.
		/// </summary>
		private Vector3 onRotate_s_halfUnit = new Vector3(.5f, .5f, .0f);
		public void onRotate(float angle)
		{
			// Rolls the camera about its own z axis; Transform.Rotate takes degrees.
			unityCamera.transform.Rotate(0.0f, 0.0f, angle);
		}
		
		public void setView(UIView view)
		{
			m_inputControl = (InputControl)new InputControl().initWithViewowner(view, this);
			
			UIPanGestureRecognizer panRecognizer = new UIPanGestureRecognizer().initWithTargetaction(m_inputControl, m_inputControl.onPan);
			panRecognizer.setCancelsTouchesInView(false);
			panRecognizer.setMinimumNumberOfTouches(1);
			// Allows one- or two-finger drags.
			panRecognizer.setMaximumNumberOfTouches(2);
			m_inputControl.registerGesture(panRecognizer);
			panRecognizer.release();

			UIPinchGestureRecognizer pinchRecogniser = new UIPinchGestureRecognizer().initWithTargetaction(m_inputControl, m_inputControl.onPinch);
			pinchRecogniser.setCancelsTouchesInView(false);
			m_inputControl.registerGesture(pinchRecogniser);
			pinchRecogniser.release();
	
			UIRotationGestureRecognizer rotationRecogniser = new UIRotationGestureRecognizer().initWithTargetaction(m_inputControl, m_inputControl.onRotate);
			rotationRecogniser.setCancelsTouchesInView(false);
			m_inputControl.registerGesture(rotationRecogniser);
			rotationRecogniser.release();
		}

		public Vector4 getBounds(eCameraFlags boundsType)
		{
			switch(boundsType)
			{
			case eCameraFlags.eCameraBoundCenter:
				return m_centerBounds;
			case eCameraFlags.eCameraBoundEdge:
				return m_edgeBounds;
			// Any type other than the center bound returns the edge bounds.
			default:
				return m_edgeBounds;
			}
		}
		
		public void setBounds(Vector4 bounds, eCameraFlags boundsType)
		{
			switch(boundsType)
			{
			case eCameraFlags.eCameraBoundCenter:
				m_centerBounds = bounds;
				break;
			case eCameraFlags.eCameraBoundEdge:
				m_edgeBounds = bounds;
				break;
			default:
				break;
			}
			// Setting bounds also switches on clamping for that kind by OR-ing the flag; the
			// default case still ORs whatever bits were passed.
			m_flags |= boundsType;
		}

		public void setAsOrthographic(float height)
		{
			height = Mathf.Max(height, m_minHeight);
			m_height = Mathf.Min(height, m_maxHeight);
			m_width = m_height * m_aspectRatio;

			if ((m_flags & eCameraFlags.eCameraBoundEdge) != 0)
			{
				// Screen half-extent projected onto world axes through the view matrix; unrotated,
				// column 0 x is 1 and column 1 x is 0, so deltaX equals m_width.
				float deltaX = Mathf.Abs(getView().GetColumn(0).x * m_width) + Mathf.Abs(getView().GetColumn(1).x * m_width);
				float deltaY = Mathf.Abs(getView().GetColumn(0).y * m_height) + Mathf.Abs(getView().GetColumn(1).y * m_height);

				// Example: minX 0, deltaX 5, camera x 3 gives 3 - 5 < 0, so x moves to 5 and the
				// left edge sits on the bound.
				if (getPosition().x - deltaX < m_edgeBounds.x)
				{
					unityCamera.transform.position = new Vector3(m_edgeBounds.x + deltaX, getPosition().y, getPosition().z);
				}
				else if (getPosition().x + deltaX > m_edgeBounds.z)
				{
					unityCamera.transform.position = new Vector3(m_edgeBounds.z - deltaX, getPosition().y, getPosition().z);
				}
				
				if (getPosition().y - deltaY < m_edgeBounds.y)
				{
					unityCamera.transform.position = new Vector3(getPosition().x, m_edgeBounds.y + deltaY, getPosition().z);
				}
				else if (getPosition().y + deltaY > m_edgeBounds.w)
				{
					unityCamera.transform.position = new Vector3(getPosition().x, m_edgeBounds.w - deltaY, getPosition().z);
				}
			}
						
			// Diagonal of the half-extents, e.g. half-height 3 and half-width 4 give radius 5.
			m_radius = Mathf.Sqrt(m_height * m_height + m_width * m_width);
			unityCamera.orthographic = true;
			// orthographicSize is half the vertical view, so m_height and m_width are
			// half-extents.
			unityCamera.orthographicSize = m_height;
			// The map plane is zPlane in front of the camera, so a far plane of twice that keeps
			// it inside the frustum.
			unityCamera.farClipPlane = m_zPlane * 2f;
		}
		
		public void setMinMaxHeight(float minHeight,float maxHeight)
		{
			// only make more strict
			if(minHeight > m_minHeight)
			{
				// The current height is not re-clamped here; the new limits apply on the next
				// setAsOrthographic call.
				m_minHeight = minHeight;
			}
			if(maxHeight < m_maxHeight)
			{
				m_maxHeight = maxHeight;
			}
		}

		public void setPosition(Vector4 position)
		{
			// The camera center is clamped first, and the edge-bound step below can then shift it
			// further.
			if ((m_flags & eCameraFlags.eCameraBoundCenter) != 0)
			{
				if (position.x < m_centerBounds.x)
				{
					position.x = m_centerBounds.x;
				}
				else if (position.x > m_centerBounds.z)
				{
					position.x = m_centerBounds.z;
				}
				
				if (position.y < m_centerBounds.y)
				{
					position.y = m_centerBounds.y;
				}
				else if (position.y > m_centerBounds.w)
				{
					position.y = m_centerBounds.w;
				}
			}
			
			if ((m_flags & eCameraFlags.eCameraBoundEdge) != 0)
			{
				float deltaX = Mathf.Abs(getView().GetColumn(0).x * m_width) + Mathf.Abs(getView().GetColumn(1).x * m_width);
				float deltaY = Mathf.Abs(getView().GetColumn(0).y * m_height) + Mathf.Abs(getView().GetColumn(1).y * m_height);
				
				// Same edge test as setAsOrthographic, but applied to the requested position
				// before it is committed.
				if (position.x - deltaX < m_edgeBounds.x)
				{
					position.x = m_edgeBounds.x + deltaX;
				}
				else if (position.x + deltaX > m_edgeBounds.z)
				{
					position.x = m_edgeBounds.z - deltaX;
				}
				
				if (position.y - deltaY < m_edgeBounds.y)
				{
					position.y = m_edgeBounds.y + deltaY;
				}
				else if (position.y + deltaY > m_edgeBounds.w)
				{
					position.y = m_edgeBounds.w - deltaY;
				}
			}
			
			unityCamera.transform.position = new Vector3(position.x, position.y, -m_zPlane);
			// Passing the current up vector keeps any roll from rotation gestures.
			unityCamera.transform.LookAt(new Vector3(position.x, position.y, 0.0f), unityCamera.transform.up);
		}
		
		public float getRadius()
		{
			return m_radius;
		}
		
		public float getWidth()
		{
			return m_width;
		}
		
		public float getHeight()
		{
			return m_height;
		}
		
		public float getMinHeight()
		{
			return m_minHeight;
		}
		
		public float getAspectRatio()
		{
			return m_aspectRatio;
		}
		
		public float getZPlane()
		{
			return m_zPlane;
		}
		
		public Vector4 getPosition()
		{
			// Vector3 converts to Vector4 with w = 0.
			return unityCamera.transform.position;
		}
		
		public Matrix4x4 getView()
		{
			return unityCamera.worldToCameraMatrix;
		}
		
		public Matrix4x4 getViewInverse()
		{
			return unityCamera.cameraToWorldMatrix;
		}
		
		public virtual void update(float timeStep)
		{
			m_cameraControl.update(timeStep);
		}

		public static void setActiveCamera(Camera camera)
		{
			s_activeCamera = camera;
		}

		public static Camera getActiveCamera()
		{
			return s_activeCamera;
		}
		
		public void setCameraFlags(eCameraFlags flags)
		{
			m_flags = flags;
		}
		
		public int getCameraFlags()
		{
			return (int)m_flags;
		}

		public void moveToLocation(Vector2 panTo, float zoom, float seconds, bool ignoreZoom = false)
		{
			m_cameraControl.moveToLocation(panTo, zoom, seconds, ignoreZoom);
		}
		
		public void frameLocations(Vector2 locationA, Vector2 locationB, float seconds)
		{
			m_cameraControl.frameLocations(locationA, locationB, seconds);
		}

		// Helper for HEX-9246. Dropgames are quite tall, so when they are visible we need to zoom out a bit more.
		// normally we zoom to just fill the screen, but we need an additional 'border' so that when, say, the battle description UI appears
		// at the top the drop game is still visible.
		// These overzoomed frame* should only be used for showing drop games.
		public void frameDropgameLocations(Vector2 locationA, Vector2 locationB, float seconds = 0.5f, float border = 3.0f)
		{
			m_cameraControl.frameDropgameLocations(locationA, locationB, seconds, border);
		}

		public bool isAnimating()
		{
			return m_cameraControl.isAnimating();
		}

		public void onPan(UIPanGestureRecognizer gestureRecognizer, UIView view)
		{
			float touchWidth = DeviceSettings.it().getTouchWidth();
			float touchHeight = DeviceSettings.it().getTouchHeight();
			
			if ((m_flags & eCameraFlags.eCameraPan) == 0)
			{
				return;
			}

			Vector2 trans = gestureRecognizer.translationInView(view);
			// Resetting the translation makes each callback report only the movement since the
			// previous one.
			gestureRecognizer.setTranslationinView(new Vector2(0.0f, 0.0f), view);

			// The full touch width spans 2 * m_width world units. Example: touchWidth 320, m_width
			// 5, a 32 px drag right gives -1. The x sign is flipped so the map follows the finger.
			Vector4 transVec4 = new Vector4(-(trans.x * m_width * 2) / touchWidth, (trans.y * m_height * 2) / touchHeight, 0.0f, 0.0f);
			// Rotates the screen-space offset into world space, so panning stays correct after the
			// camera has rolled.
			Vector4 worldOffset = VectorMathHelpers.Matrix4x4MultiplyVector4(getViewInverse(), transVec4);

			Vector4 currentPosition = getPosition();
			Vector4 targetPosition = VectorMathHelpers.Vector4Add(currentPosition, worldOffset);
			setPosition(targetPosition);
		}

		public virtual void onPinch(UIPinchGestureRecognizer gestureRecognizer, UIView view)
		{
			if ((m_flags & eCameraFlags.eCameraZoom) == 0)
			{
				return;
			}

			// A scale above 1 (fingers apart) shrinks the height and zooms in, e.g. height 6 at
			// scale 2 gives 3.
			float step = m_height / gestureRecognizer.scale;
			step = Mathf.Max(step, m_minHeight);
			step = Mathf.Min(step, m_maxHeight);
			
			setAsOrthographic(step);
			
			// Resetting the scale makes the next callback incremental.
			gestureRecognizer.scale = 1.0f;
		}

		public void onRotate(UIRotationGestureRecognizer gestureRecogniser, UIView view)
		{
			// Get constant values
			float touchWidth = DeviceSettings.it().getTouchWidth();
			float touchHeight = DeviceSettings.it().getTouchHeight();
			
			// Early out
			if ((m_flags & eCameraFlags.eCameraRotate) == 0)
			{
				return;
			}

			// Called before any rotation is applied to the camera.
			DungeonCrawler.cancelRotate();
			
			Vector2 loc = gestureRecogniser.locationInView(view);
			// Normalizes the touch to 0..1 of the screen. Example: x 240 of 320 gives 0.75, which
			// after the half-unit shift and scaling becomes 0.25 * 2 * m_width.
			Vector3 loc3 = new Vector3(
				(loc.x / touchWidth),
				(loc.y / touchHeight),
				0.0f);
			
			loc3 -= onRotate_s_halfUnit;
			loc3.x *= m_width * 2;
			loc3.y *= m_height * 2;
			
			// Apply rotation
			float angle = -gestureRecogniser.rotation;
			// Wraps the angle into -π..π.
			if (angle > Mathf.PI)
			{
				angle -= 2 * Mathf.PI;
			}
			else if (angle < -Mathf.PI)
			{
				angle += 2 * Mathf.PI;
			}
			
			// Screen y grows downward, hence the negation; TransformPoint turns the camera-local
			// touch point into a world pivot.
			Vector3 worldPos = unityCamera.transform.TransformPoint(new Vector3(loc3.x, -loc3.y, 0.0f));
			// Rotating about the world z axis through the pivot keeps the point under the fingers
			// in place; RotateAround takes degrees.
			unityCamera.transform.RotateAround(worldPos, Vector3.forward, angle * Mathf.Rad2Deg);
			// Reset so that each callback applies only the new rotation.
			gestureRecogniser.rotation = 0.0f;
		}
		
		/// <summary>
		/// Taps and long presses have no effect on the camera.
		/// </summary>
		public void onTap(UITapGestureRecognizer gesture, UIView view)
		{   
		}
		
		public void onLongPress(UILongPressGestureRecognizer gesture, UIView view)
		{   
		}

		private InputControl	m_inputControl;
		private MapCameraControl	m_cameraControl;
		/// <summary>
		/// Half-diagonal of the view, recomputed by setAsOrthographic.
		/// </summary>
		private float			m_radius;
		/// <summary>
		/// Half-width, always m_height * m_aspectRatio.
		/// </summary>
		private float			m_width;
		private float			m_height;
		private float				m_zPlane;
		private float				m_aspectRatio;
		private float				m_minHeight;
		private float				m_maxHeight;
		private Vector4			m_centerBounds = new Vector4();
		private Vector4			m_edgeBounds = new Vector4();
		/// <summary>
		/// Bit set gating pan, zoom, rotate and the two kinds of bound clamping.
		/// </summary>
		private eCameraFlags	m_flags ;

		/// <summary>
		/// Set to null by Dispose, after which methods that use the transform cannot be called.
		/// </summary>
		public  UnityEngine.Camera unityCamera;

	}
}
