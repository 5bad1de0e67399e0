using System.IO;

// the screen shown while GameControl swaps one game view for another
public class GameLoadController : UIViewController
{
	public GameLoadController()
	{
	}

	public virtual GameLoadController initGameLoadController()
	{
		string nibPath = AssetManager.getFilePath(GetType().Name, "nib");
		initWithNibNamebundle(Path.GetFileNameWithoutExtension(nibPath), null);
		chooseRandomTip();
		return this;
	}

	public virtual void chooseRandomTip()
	{
	}
}
