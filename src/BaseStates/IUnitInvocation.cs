/// <summary>
/// Base for faith-costed invocation skills. The first animation event after a push performs the
/// mechanic, and any later event pops the state.
/// </summary>
public abstract class IUnitInvocation : IUnitSkillWithTarget
{
	public IUnitInvocation(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_store = null;
		m_animation = ( string )dictionary.objectForKey("animation");
		m_audioName = ( string )dictionary.objectForKey("audio");
		m_effect = dictionary.objectForKey("effect").stringValue();
		m_triggered = false;
		
		setMagicType(WQMagicType.eWQMagicTypeFaith);
		
		// An empty audio name is treated as no audio, so performMechanic skips playback instead of
		// requesting an unnamed sound.
		if (m_audioName != null && m_audioName.Length == 0)
		{
			m_audioName = null;
		}
	}

	override public void Dispose()
	{
		base.Dispose();
	}

	// overrides
	override public void startDisplayingOptions()
	{
		base.startDisplayingOptions();
		
		getOwner().cacheAnimation(m_animation);
	}

	override public void onAnimationEvent(AnimationEvent eventVar)
	{
		// m_triggered splits the events: the first performs the mechanic, and a second one is what
		// removes this state from the owner.
		if (!m_triggered)
		{
			performMechanic();
		}
		else
		{
			getOwner().popState(this);
		}
	}

	override public void performMechanic()
	{
		// play audio
		if (m_audioName != null)
		{
			AudioManager.it().playSFXAtPosition(m_audioName, eAudioChannel.eAudioChannelCombat, getOwner().getPosition());
		}
		
		// play effects
		if (m_effect != null)
		{
			EffectManager.it().triggerEffect(m_effect, getOwner().getTransform());
		}

		// reduce power
		if (m_store != null)
		{
			// Power is only spent when addToUnit found a faith store. Without one, the invocation
			// performs at no cost.
			int invocationCost = GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID());
			m_store.spendPower(invocationCost);
		}
		
		// create projectiles, heal friendlies
		onMechanicPerformed();
		
		// This is set last, so the next animation event pops the state rather than casting again.
		m_triggered = true;
	}

	
	// we need the invocation to be castable, not just pop up as faint possibility
	// to the knight
	override public bool canBeTriggered()
	{
		return base.canBeTriggered() && GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
	}

	override public void addToUnit(Unit unit)
	{
		base.addToUnit(unit);

		// find a faith store based on our WQTalent.Type In this case Faith is required for all these talents. so just abstract the search atm.
		UnitTalentPowerStore powerStore = unit.getPowerStore();
		
		// check unit and talent types match, if so return, otherwise continue
		if ( powerStore != null && powerStore.getNameIUnitTalent() == UnitTalentFaithStore.getNameStatic() )
		{
			// Only a faith store is kept. Any other store type leaves m_store null.
			m_store = (UnitTalentFaithStore)powerStore;
		}
	}

	override public void onPush()
	{
		base.onPush();
		
		getOwner().requestAnimation(m_animation, false);
		
		// This is reset on every push, so each push casts exactly once.
		m_triggered = false;
	}

	UnitTalentFaithStore m_store;
	
	string m_animation;

	string m_audioName;
	string m_effect;

	bool m_triggered;
}
