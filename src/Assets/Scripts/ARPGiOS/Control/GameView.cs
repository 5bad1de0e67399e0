/*
 * Base class for the game's screens. GameControl drives its update, draw and orientation hooks,
 * and each screen reports back to it when loading or unloading finishes.
 */
using System.Runtime;
using ExtensionMethods;
using UnityEngine;
using System.IO;

	public class GameViewController : UIViewController
	{
		public GameViewOptions options = null;
		public bool isLoaded = false;
		
		// constructors
		public GameViewController()
		{
		}

        public virtual bool AllowAutoUIRefocus()
        {
            return true;
        }
		
		/// <summary>
		/// The nib is located by the runtime class name, so a subclass such as MeshRedController
		/// loads the nib named after itself, passed on without its extension. The options are
		/// stored and isLoaded is reset.
		/// </summary>
		public virtual GameViewController initGameViewController(GameViewOptions _options)
		{
            string viewControllerClassName = this.GetType().Name;
            string nibPath = AssetManager.getFilePath(NSString.stringWithFormat("%s", viewControllerClassName), "nib");
            string nsresourcepath = System.IO.Path.GetFileNameWithoutExtension(nibPath);
            base.initWithNibNamebundle(nsresourcepath, null);

            if (this != null)
			{
				view.alpha = 1.0f;
				options = _options;
				isLoaded = false;
			}
			return this;
		}
		
		public virtual void systemUpdate(float timeDelta)
		{
		}
		public virtual void gameUpdate(float timeDelta)
		{
		}
        public virtual void gameDraw()
        {
        }
		/// <summary>
		/// Overrides must still call onGameViewFinishedLoad once loading is done, as this default
		/// does at once, and unloadGameView follows the same rule.
		/// </summary>
		public virtual void loadGameView()
		{
			GameControl.it().onGameViewFinishedLoad();
		}
		public virtual void unloadGameView()
		{
			GameControl.it().onGameViewFinishedUnload();
		}
		public virtual void onOrientationChanged(GameOrientation orientation)
		{
		}
        public virtual void onAppEnteredForeground()
		{
		}
        public virtual void onAppEnteredBackground()
		{
		}
		
		private void dealloc()
		{
			options.release();
			base.dealloc();
		}
	}
