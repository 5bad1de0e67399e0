/*
 * Starts and stops the renderer for the game view. initialiseRenderer stores the screen size in
 * glWidth and glHeight and notifies AssetManager. It then creates RenderableManager and sets it up
 * from the setup file. destroyRenderer undoes these steps in reverse order.
 */
using UnityEngine;

public class OpenGLViewController : GameViewController
{
	public float glWidth;			//CGFloat
	public float glHeight;			//CGFloat
	
	//------------------------------------------------------------------------------

	//initialiseRenderer
	public virtual void initialiseRenderer( string rendererSetupFile )
	{	
		float width = 0.0f;//CGFloat float
		float height = 0.0f;//CGFloat float
		DeviceSettings.it().getScreenDimensions( ref width, ref height );
			
		glWidth = width;
		glHeight = height;
		
		AssetManager.it().onOpenGLInitialised();
		RenderableManager.initialise();
		RenderableManager.it().initialiseRenderer( rendererSetupFile, width, height );
	}
	
	//destroyRenderer
	public virtual void destroyRenderer()
	{
		RenderableManager.it().destroyRenderer();
		
		RenderableManager.destroy();
		AssetManager.it().onOpenGLShutdown();
	}

	//-(void)dealloc
	private void dealloc()
	{
		base.dealloc();
	}
}
