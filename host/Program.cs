// Starts the game as the player does: scene 0, then the frame loop until the game quits.
// dotnet run --project host [-- --frames N] [--scene Name] [--view Name]
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1.0f / 30.0f;

	public static int Main(string[] args)
	{
		int frameLimit = -1;
		string scene = "Bootstrap";
		string view = null;
		for (int i = 0; i + 1 < args.Length; ++i)
		{
			if (args[i] == "--frames")
			{
				frameLimit = int.Parse(args[i + 1]);
			}
			else if (args[i] == "--scene")
			{
				scene = args[i + 1];
			}
			else if (args[i] == "--view")
			{
				view = args[i + 1];
			}
		}

		Scenes.Start(scene);
		Stopwatch clock = Stopwatch.StartNew();
		for (int frame = 0; frameLimit < 0 || frame < frameLimit; ++frame)
		{
			PlayerLoop.Step(FrameTime);
			// a test bed of the game's views, swapped in from the opening screen as its test button does
			if (view != null && GameControl.isActive() && GameControl.it().getCurrentGameViewController() is OpeningScreenController)
			{
				GameControl.it().swapGameView(new GameViewInit(view, "StandardLoadingController", GameViewOptions.optionsWithName(view)), 0.0f);
				view = null;
			}
			if (PlayerLoop.QuitRequested)
			{
				break;
			}
			int wait = (int)((frame + 1) * FrameTime * 1000.0f - clock.ElapsedMilliseconds);
			if (wait > 0)
			{
				Thread.Sleep(wait);
			}
		}
		return 0;
	}
}
