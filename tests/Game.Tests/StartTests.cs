/*
 * Boots to the opening screen and, after ten steps, checks that its controller is current and that
 * the select-save and create-party overlays both exist.
 */
using System;
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void GameBootsToTheOpeningScreenWithItsOverlays()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.Step(10);

		Assert.IsType<OpeningScreenController>(GameControl.it().getCurrentGameViewController());
		Assert.NotNull(OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectSave));
		Assert.NotNull(OverlayManager.it().getComponent(OverlayComponentType.eOverlayCreateParty));
	}
}
