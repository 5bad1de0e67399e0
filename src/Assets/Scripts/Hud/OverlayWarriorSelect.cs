/// <summary>
/// Lets the player page through warriors on a slide and pick one for a delegate supplied by the
/// caller. The slide reports each change through onWarriorChanged, which records the warrior and
/// fills in its name and class. It also disables the select button when that warrior already holds
/// one of the four dungeon party slots. onGameCenterSelected instead switches select to the invite
/// path, and show passes the current dungeon party to the slide as lowlighted. Select and cancel
/// both go to warriorSelectDelegate, which must be set before either is pressed.
/// </summary>
public abstract class OverlayWarriorSelectDelegate
{
	public abstract void onWarriorSelected(WQWarriorType warriorType);
	public abstract void onCancelPressed();
	/// <summary>
	/// Optional and empty by default; reached only when select is pressed after the invite entry
	/// was chosen.
	/// </summary>
	public virtual void onGameCenterSelected()
	{
	}
}

public class OverlayWarriorSelect : OverlayComponent, WQWarriorSlideDelegate
{
	private WQWarriorSlide m_warriorSlide;
	private ELROREL.UILabel m_name;
	private ELROREL.UILabel m_class;
	private ELROREL.UILabel m_alreadyInParty;
	private ELROREL.UIButton m_selectButton;

	private WQWarriorType m_selectedWarrior;

	private bool m_canSelectGameCenter;
	/// <summary>
	/// Set true by onGameCenterSelected and false by any warrior change; decides which delegate
	/// method select calls.
	/// </summary>
	private bool m_selectedGameCenter;

	public OverlayWarriorSelectDelegate warriorSelectDelegate;

	public OverlayWarriorSelect()
	{
	}

	public virtual void onSelectPressed(object sender)
	{
		if (m_selectedGameCenter)
		{
			warriorSelectDelegate.onGameCenterSelected();
		}
		else
		{
			warriorSelectDelegate.onWarriorSelected(m_selectedWarrior);
		}
	}

	public virtual void onCancelPressed(object sender)
	{
		warriorSelectDelegate.onCancelPressed();
	}

	public virtual void setCanSelectGameCenter(bool on)
	{
		m_canSelectGameCenter = on;
	}

	private void dealloc() //override
	{
		m_warriorSlide.release();
		m_selectButton.release();
		m_name.release();
		m_class.release();

		base.dealloc();
	}

	//@Override
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		this.name = "Warrior Select";
		this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
		this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
		this.showAnimationDuration = 0.5f;
		this.hideAnimationDuration = 0.5f;

		// Right-aligns the panel: a core width of 1024 and a view width of 400 give an x offset of
		// 624.
		targetTransform = new UnityEngine.Vector2(m_coreView.bounds.size.width - this.view.bounds.size.width, 0);

		m_warriorSlide.slideDelegate = this;
		m_selectedWarrior = WQWarriorType.eWQWarriorNone;

		m_canSelectGameCenter = false;
		m_selectedGameCenter = false;

		return this;
	}

	//@Override
	public override void show()
	{
		base.show();

		// warriors not already in the current party are NOT lowlighted
		NSMutableArray<int> lowlighted = new NSMutableArray<int>();

		for (int j = 0; j < 4; ++j)
		{
			WQWarriorType dungeonWarrior = Adventure.it().getParty().getCurrentDungeonParty(j);
			// Slot value 0 means empty, so only filled slots go into the lowlight list.
			if ((int)dungeonWarrior != 0)
			{
				lowlighted.addObject(NSNumber.numberWithInt((int)(dungeonWarrior)));
			}
		}

		m_warriorSlide.lowlightWarriors = lowlighted;
		m_warriorSlide.refresh();
		m_warriorSlide.nudge();
	}

	public void onWarriorChanged(WQWarriorType warriorType)
	{
		m_selectedWarrior = warriorType;

		Unit unit = Adventure.it().getParty().getWarriorUnit(warriorType);

		m_name.text = unit.getName();
		m_class.text = NSString.stringWithFormat("Level 1 %", unit.getMetadata().getArchetype());

		// check if the unit is in the party, can't select them again
		m_selectButton.enabled = true;
		// The button is reset to enabled before the loop, so a warrior not found in any slot ends
		// up selectable.
		m_selectButton.alpha = 1.0f;
		m_alreadyInParty.alpha = 0;

		for (int j = 0; j < 4; ++j)
		{
			WQWarriorType dungeonWarrior = Adventure.it().getParty().getCurrentDungeonParty(j);
			if (warriorType == dungeonWarrior)
			{
				m_selectButton.enabled = false;
				m_selectButton.alpha = 0.5f;

				m_alreadyInParty.alpha = 1;
				break;
			}
		}

		m_selectedGameCenter = false;
	}

	public void onGameCenterSelected()
	{
		m_name.text = "Invite friends";
		m_class.text = "from Game Center";

		m_selectButton.enabled = true;
		m_selectButton.alpha = 1.0f;
		m_alreadyInParty.alpha = 0;

		m_selectedGameCenter = true;
	}

	public bool getShowGameCenterInWarriorList()
	{
		return false;
	}
}
