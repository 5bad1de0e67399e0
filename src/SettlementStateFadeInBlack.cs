/*
 * Settlement state that ends the settlement visit with a fade to black. onPush sets the fade
 * overlay to black with 0.3-second in and out durations and starts the fade in. update checks the
 * overlay every frame; once it reports showing, the state posts an end_settlement action and pops
 * the top state.
 */
using System;

public class SettlementStateFadeInBlack : ISettlementState
{
	private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(SettlementStateFadeInBlack.getNameStatic(), new ISettlementStateCreationFunction(SettlementStateFadeInBlack.create), null, null);

	public SettlementStateFadeInBlack(NSMutableDictionary dictionary)
	{
	}

	public static ISettlementState create(NSMutableDictionary dictionary)
	{
		return new SettlementStateFadeInBlack(dictionary);
	}

	public static string getNameStatic()
	{
		return "fade_in_black";
	}

	public override string getNameISettlementState()
	{
		return SettlementStateFadeInBlack.getNameStatic();
	}

	public override bool respondsToISettlementState(string typeName)
	{
		return typeName.Equals(SettlementStateFadeInBlack.getNameStatic()) || base.respondsToISettlementState(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
		OverlayFadeToColour overlayFadeToColour = (OverlayFadeToColour)OverlayManager.it().getComponent(OverlayComponentType.eOverlayFadeToColour);
		overlayFadeToColour.setFadeColour(UIColor.blackColor);
		overlayFadeToColour.setFadeDurationInoutDuration(0.3f, 0.3f);
		overlayFadeToColour.fadeIn();
	}

	public override void onPop()
	{
		base.onPop();
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);
		OverlayFadeToColour overlayFadeToColour = (OverlayFadeToColour)OverlayManager.it().getComponent(OverlayComponentType.eOverlayFadeToColour);
		OverlayComponentState componentState = overlayFadeToColour.getComponentState();
		// Until the overlay reaches the showing state, update does nothing and the state stays on
		// the stack.
		if (componentState == OverlayComponentState.eOverlayComponentShowing)
		{
			MetaGameActionManager.it().onAction(new MetaGameActionBasic("end_settlement"));
			// The action is posted before the pop. This pop uses the overload without an argument,
			// not popState(this).
			SettlementScreen.it().popState();
		}
	}

	public override bool destroyOnPop()
	{
		return true;
	}
}
