/// <summary>
/// Base for unit states: a talent that also implements IState, so it can be pushed on a unit and
/// receive push, pop, suspend, resume, update, draw and animation callbacks, all empty by default.
/// getNameIUnitState supplies the state, talent and save name alike.
/// </summary>
public abstract class IUnitState : IUnitTalent, IState
{
  public abstract string getNameIUnitState();

  public IUnitState(NSMutableDictionary dict) : base(dict)
	{
    setAddToTalents(false);
	}

	public override void Dispose()
	{
		base.Dispose();
	}
  public string getNameIState() { return getNameIUnitState(); }
  public bool respondsToIState(string typeName) { return false; }
  public override string getNameIUnitTalent() { return getNameIUnitState(); }
  /// <summary>
  /// Both respondsTo overrides return false; respondsToIUnitState is the one that matches by name.
  /// </summary>
  public override bool respondsToIUnitTalent( string typeName ) { return false; }
  
  public string getSaveName()
  {
    return getNameIUnitState ( );
  }

	public virtual void onAnimationEvent(AnimationEvent eventVar)
	{
	}

	public virtual bool respondsToIUnitState(string typeName)
	{
		return typeName == getNameIUnitState();
	}
	public virtual void onPush()
	{
	}
	public virtual void onPop()
	{
	}
	public virtual void onSuspend()
	{
	}
	public virtual void onResume()
	{
	}
	
	public virtual void update(float timeStep)
	{
	}

	public virtual void draw()
	{
	}

	/// <summary>
	/// States are destroyed on pop unless a subclass returns false.
	/// </summary>
	public virtual bool destroyOnPop()
	{
		return true;
	}
}
