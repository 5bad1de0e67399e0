// what GameControl.swapGameView swaps to: the game view controller and the loading controller shown meanwhile, by class name
public class GameViewInit
{
	public string viewControllerName;
	public string loadingControllerName;
	public GameViewOptions options;

	public GameViewInit(string _viewControllerName, string _loadingControllerName, GameViewOptions _options)
	{
		viewControllerName = _viewControllerName;
		loadingControllerName = _loadingControllerName;
		options = _options;
	}
}
