/*
 * Root settlement state that owns the base view controller. onPush creates the controller,
 * attaches its view and registers it with SettlementScreen, then pushes a one-shot intro video
 * state. When that video state pops, onResume pushes the home state and fades the brickwork in.
 * When home later pops, the second onResume stops the video, hides the background and pops this
 * state. onPop turns map rendering back on and releases the controller.
 */
using System;

public class SettlementStateBase : ISettlementState
{
	private SettlementBaseController m_baseController;

	private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(SettlementStateBase.getNameStatic(), new ISettlementStateCreationFunction(SettlementStateBase.create), null, null);

	/// <summary>
	/// False until the first resume (after the intro video). After that, the next resume means home
	/// has been left, and this state pops itself.
	/// </summary>
	private bool m_beenToHomeScreen;

	public SettlementStateBase(NSMutableDictionary dict)
	{
		this.m_beenToHomeScreen = false;
	}

	public static ISettlementState create(NSMutableDictionary dict)
	{
		return new SettlementStateBase(dict);
	}

	public static string getNameStatic()
	{
		return "settlement_base";
	}

	public override string getNameISettlementState()
	{
		return SettlementStateBase.getNameStatic();
	}

	public override bool respondsToISettlementState(string typeName)
	{
		return typeName.Equals(SettlementStateBase.getNameStatic()) || base.respondsToISettlementState(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
		MapLocation currentLocation = Adventure.it().getMapStatus().getCurrentLocation();
		string videoName = currentLocation.getVideoIntroName();
		// Locations without their own intro name fall back to a fixed default video.
		if (videoName == null)
		{
			videoName = "Averheim_Intro";
		}
		this.m_baseController = (SettlementBaseController)new SettlementBaseController().initBaseController();
		UIView view = Adventure.it().getMetaGameController().view;
		view.addSubview(this.m_baseController.view);
		SettlementScreen.it().setSettlementBaseController(this.m_baseController);
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey("video_player", "type");
		// loop is false so the video state can finish, which lets this state's onResume run.
		nSMutableDictionary.setObjectforKey(NSNumber.numberWithBool(false), "loop");
		nSMutableDictionary.setObjectforKey(videoName, "video_name");
		ISettlementState state = SettlementStateFactory.it().createObject(nSMutableDictionary);
		SettlementScreen.it().pushState(state);
	}

	public override void onPop()
	{
		base.onPop();
		MapScreen.it().setRenderMapScreen(true);
		SettlementScreen.it().setSettlementBaseController(null);
		// Relies on onPush having created the controller; the controller is cleared here and not
		// recreated until the next push.
		this.m_baseController.view.removeFromSuperview();
		this.m_baseController.release();
		this.m_baseController = null;
	}

	public override void onSuspend()
	{
		base.onSuspend();
	}

	public override void onResume()
	{
		base.onResume();
		if (!this.m_beenToHomeScreen)
		{
			ISettlementState state = SettlementStateFactory.it().createObject("home");
			SettlementScreen.it().pushState(state);
			this.m_baseController.m_brickwork.alpha = 0f;
			// Brickwork starts at alpha 0 and fades to 1 over 2 seconds. The null check covers
			// onPop releasing the controller before the animation block runs.
			UIView.animateWithDurationanimations(2f, delegate
			{
				if (this.m_baseController != null)
				{
					this.m_baseController.m_brickwork.alpha = 1f;
				}
			});
			this.m_beenToHomeScreen = true;
		}
		else
		{
			SettlementScreen.it().stopVideo();
			SettlementScreen.it().hideBackgroundImage();
			SettlementScreen.it().popState(this);
		}
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);
		OverlayHeaderTab overlayHeaderTab = (OverlayHeaderTab)OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab);
		overlayHeaderTab.hideBackButton();
	}

	public override bool destroyOnPop()
	{
		return true;
	}

	/// <summary>
	/// Returns null before onPush and after onPop.
	/// </summary>
	public UIViewController getController()
	{
		return this.m_baseController;
	}
}
