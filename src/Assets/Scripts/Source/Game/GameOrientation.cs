/*
 * Turns raw device orientation events into game orientation changes after a short settling delay.
 * onDeviceOrientationChange stores the requested orientation and restarts a timer. systemUpdate
 * runs the timer down, and when it expires, onRequestOrientationChange updates the stored
 * orientations and notifies GameControl. One static instance is shared through initialise, it and
 * destroy, and a static reference count decides when it is disposed.
 */
using UnityEngine;
using System.Runtime;


	public class GameOrientationControl : RGSingleton
	{
        public const float c_orientationConfirmTime = 0.2f;

		/// <summary>
		/// Static, so the count tracks initialise and destroy calls across the whole process rather
		/// than per instance.
		/// </summary>
		public static int s_refCount;
		private GameOrientation m_gameOrientation;
        private GameInterfaceOrientation m_interfaceOrientation;
		private GamePortraitOrientation m_portraitOrientation;
		private GameDeviceOrientation m_deviceOrientation;
        private GameDeviceOrientation m_requestedOrientation = GameDeviceOrientation.eGameDeviceOrientationLandscapeRight;
        private float m_orientationChangeTimer;

        /// <summary>
        /// The timer starts at the full confirm time, so landscape right is applied once it runs
        /// out even if no device event arrives.
        /// </summary>
        public GameOrientationControl() : base(10)
        {
            m_gameOrientation = GameOrientation.eGameOrientationLandscape;
            m_deviceOrientation = GameDeviceOrientation.eGameDeviceOrientationLandscapeRight;
            m_interfaceOrientation = GameInterfaceOrientation.eGameInterfaceOrientationLandscapeRight;
            m_portraitOrientation = GamePortraitOrientation.eGamePortraitUnknown;
            m_orientationChangeTimer = c_orientationConfirmTime;
        }

		private static GameOrientationControl s_singleton = null;
		/// <summary>
		/// Every call adds a reference, including the call that creates the instance.
		/// </summary>
		public static GameOrientationControl initialise()
		{
			if(s_singleton == null)
			{
				s_singleton = new GameOrientationControl();
			}
			s_singleton.addReference();
			
			return s_singleton;	
		}
		
		/// <summary>
		/// Expects an earlier initialise, since s_singleton is used before its null check. For
		/// example, two initialise calls and one destroy leave a count of 1 and the instance alive.
		/// A non-zero forced disposes it regardless.
		/// </summary>
		public static void destroy(int forced = 0)
		{
			s_singleton.removeReference();
			
			if (s_singleton.getReferenceCount() == 0 || forced != 0)
			{
            	if(s_singleton != null)
				{
					s_singleton.Dispose();
            	}
				s_singleton = null;
			}
		}
		
		public static GameOrientationControl it()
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
			s_refCount ++;
		}
		
		public int getReferenceCount()
		{
			return s_refCount;
		}
		
    	public override void Dispose()
		{
			base.Dispose();
		}
		
		// RGSingleton
		public override void systemUpdate(float timeStep)
		{
            // The timer drops by a fixed 1/30 s per call whatever timeStep is, so the 0.2 s
            // confirm time lasts about six or seven calls. The change fires only once the timer
            // goes below zero, and after that the timer stays at zero until the next device event.
            if (m_orientationChangeTimer > 0.0f)
            {
                m_orientationChangeTimer -= 0.033333335f;
                if (m_orientationChangeTimer < 0.0f)
                {
                    m_orientationChangeTimer = 0.0f;
                    onRequestOrientationChange(m_requestedOrientation);
                }
            }
		}

        public void onDeviceOrientationChange(UIDeviceOrientation orientation)
        {
            // Face-up and face-down readings are ignored, so laying the device flat keeps the
            // current orientation.
            if (orientation == UIDeviceOrientation.FaceUp || orientation == UIDeviceOrientation.FaceDown)
            {
                return;
            }

            m_requestedOrientation = convertUIDeviceOrientation(orientation);
            // Each new reading restarts the wait, so a quick series of turns applies only the last
            // one.
            m_orientationChangeTimer = c_orientationConfirmTime;
        }
		
		public GameOrientation getGameOrientation()
		{
			return m_gameOrientation;
		}

        public GameInterfaceOrientation getInterfaceOrientation()
        {
            return m_interfaceOrientation;
        }
		
		public GamePortraitOrientation getPortraitOrientation()
		{
			return m_portraitOrientation;
		}
		
		public GameDeviceOrientation getDeviceOrientation()
		{
			return m_deviceOrientation;
		}

        private void onRequestOrientationChange(GameDeviceOrientation orientation)
        {
            m_deviceOrientation = orientation;

            // portrait
            if (orientation == GameDeviceOrientation.eGameDeviceOrientationUnknown ||
                orientation == GameDeviceOrientation.eGameDeviceOrientationPortraitUpsideDown)
            {
                m_gameOrientation = GameOrientation.eGameOrientationPortrait;

                GamePortraitOrientation newPO = orientation == GameDeviceOrientation.eGameDeviceOrientationUnknown
                    ? GamePortraitOrientation.eGamePortraitNormal : GamePortraitOrientation.eGamePortraitInverted;
                // A portrait change is only stored; of the two branches, only the landscape one
                // sends its own interface notification, and only when the side actually changes.
                if (m_portraitOrientation != newPO)
                {
                    m_portraitOrientation = newPO;
                }
            }

            // landscape
            if (orientation == GameDeviceOrientation.eGameDeviceOrientationLandscapeLeft ||
                orientation == GameDeviceOrientation.eGameDeviceOrientationLandscapeRight)
            {
                m_gameOrientation = GameOrientation.eGameOrientationLandscape;

                GameInterfaceOrientation newIO = orientation == GameDeviceOrientation.eGameDeviceOrientationLandscapeRight
                    ? GameInterfaceOrientation.eGameInterfaceOrientationLandscapeRight : GameInterfaceOrientation.eGameInterfaceOrientationLandscapeLeft;
                if (m_interfaceOrientation != newIO)
                {
                    m_interfaceOrientation = newIO;
                    GameControl.it().onGameInterfaceOrientationChanged(m_interfaceOrientation);
                }
            }

            // The game orientation is reported on every applied request, even when it has not
            // changed.
            GameControl.it().onGameOrientationChanged(m_gameOrientation);
        }

        private GameDeviceOrientation convertUIDeviceOrientation(UIDeviceOrientation orientation)
        {
            switch (orientation)
            {
                case UIDeviceOrientation.LandscapeLeft: return GameDeviceOrientation.eGameDeviceOrientationLandscapeLeft;
                case UIDeviceOrientation.LandscapeRight: return GameDeviceOrientation.eGameDeviceOrientationLandscapeRight;
                case UIDeviceOrientation.Portrait: return GameDeviceOrientation.eGameDeviceOrientationUnknown;
                case UIDeviceOrientation.PortraitUpsideDown: return GameDeviceOrientation.eGameDeviceOrientationPortraitUpsideDown;
                default: break;
            }
            return GameDeviceOrientation.eGameDeviceOrientationUnknown;
        }
	}
