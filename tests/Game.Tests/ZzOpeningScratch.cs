using System;
using System.IO;
using Xunit;
public class ZzOpeningScratch
{
	[Fact]
	public void Run()
	{
		StreamWriter w = new StreamWriter("/tmp/opening-log.txt"); w.AutoFlush = true; Console.SetOut(w);
		try { new EventsTests().TutorialDungeonEndLeadsToTheOpeningIntro(); } catch (Exception e) { Console.WriteLine("TEST1 " + e.Message); }
		Console.WriteLine("=========== second");
		new StartTests().GameBootsToTheOpeningScreenWithItsOverlays();
	}
}
