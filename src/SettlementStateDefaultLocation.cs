/*
 * Settlement state that shows one location screen, whose controller class is named in the creation
 * dictionary. The constructor builds that controller by reflection. onPush adds the controller's
 * view to the settlement base view, centres it horizontally, fades it in over 0.3 seconds and
 * forwards onPush. update forwards each frame to the controller and, on a back action, fades the
 * view out and pops this state. The view is detached and released in Dispose, not in onPop.
 */
using System;

public class SettlementStateDefaultLocation : ISettlementState
{
	private SettlementLocationController m_locationController;

	private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(SettlementStateDefaultLocation.getNameStatic(), new ISettlementStateCreationFunction(SettlementStateDefaultLocation.create), null, null);

	private bool m_transitioning;

	public SettlementStateDefaultLocation(NSMutableDictionary dict)
	{
		this.m_transitioning = false;
		// controller_class must name a type that Type.GetType can resolve, that has a public
		// parameterless constructor and that derives from SettlementLocationController. Otherwise
		// construction throws, from a null type or a failed cast.
		string className = (string)dict.objectForKey("controller_class");
		Type type = Type.GetType(className);
		this.m_locationController = (SettlementLocationController)type.GetConstructor(Type.EmptyTypes).Invoke(null);
		this.m_locationController.initSettlementLocation();
	}

	public static ISettlementState create(NSMutableDictionary dict)
	{
		return new SettlementStateDefaultLocation(dict);
	}

	public static string getNameStatic()
	{
		return "default_location";
	}

	public override string getNameISettlementState()
	{
		return SettlementStateDefaultLocation.getNameStatic();
	}

	public override bool respondsToISettlementState(string typeName)
	{
		return typeName.Equals(SettlementStateDefaultLocation.getNameStatic()) || base.respondsToISettlementState(typeName);
	}

	public override void Dispose()
	{
		this.m_locationController.view.removeFromSuperview();
		this.m_locationController.release();
		this.m_locationController = null;
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
		SettlementScreen.it().getSettlementBaseView().addSubview(this.m_locationController.view);
		CGRect frame = SettlementScreen.it().getSettlementBaseView().frame;
		int baseWidth = (int)frame.size.width;
		CGRect frame2 = this.m_locationController.view.frame;
		int controllerWidth = (int)frame2.size.width;
		// Centres by shifting left half the width gap. Example: base 1024 and controller 1136 give
		// a gap of 112 and x = -56. Because of Math.Abs, a narrower 900 view also shifts left: the
		// gap is 124 and x = -62. Integer division truncates, so a gap of 113 gives -56.
		int widthDifference = Math.Abs(controllerWidth - baseWidth);
		UIView locationView = this.m_locationController.view;
		float x = (float)(-widthDifference / 2);
		float y = 0f;
		CGRect frame3 = this.m_locationController.view.frame;
		float width = frame3.size.width;
		CGRect frame4 = this.m_locationController.view.frame;
		locationView.frame = CGRect.Make(x, y, width, frame4.size.height);
		this.m_locationController.view.alpha = 0f;
		UIView.animateWithDurationanimations(0.3f, delegate
		{
			this.m_locationController.view.alpha = 1f;
		});
		// The controller's own onPush runs only after its view is in the hierarchy and positioned.
		this.m_locationController.onPush();
	}

	public override void onPop()
	{
		base.onPop();
		this.m_locationController.onPop();
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);
		this.m_locationController.gameUpdate(timeStep);
		// Only the back action is handled here, but clearAction below discards any pending action
		// each frame.
		IMetaGameAction metaGameAction = MetaGameActionManager.it().requestAction();
		if (metaGameAction != null && metaGameAction.getActionType() == EMetaGameActorType.MetaGameActor_Base)
		{
			MetaGameActionBasic metaGameActionBasic = (MetaGameActionBasic)metaGameAction;
			if (metaGameActionBasic.getActionString().Equals("back_header_tab"))
			{
				this.leaveLocation();
			}
		}
		MetaGameActionManager.it().clearAction();
	}

	public override bool destroyOnPop()
	{
		return true;
	}

	/// <summary>
	/// m_transitioning stops repeated back presses from starting more fade-outs and pops. It is
	/// never reset, so each instance leaves at most once. The pop runs in the completion block
	/// after the 0.3-second fade.
	/// </summary>
	private void leaveLocation()
	{
		if (this.m_transitioning)
		{
			return;
		}
		UIView.animateWithDurationanimationscompletion(0.3f, delegate
		{
			this.m_locationController.view.alpha = 0f;
		}, delegate(int finished)
		{
			SettlementScreen.it().popState(this);
		});
		this.m_transitioning = true;
	}
}
