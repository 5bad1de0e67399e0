/*
 * Base for every map-screen state. Each lifecycle hook is an empty default, and the IState name,
 * the save name and the name used for matching all come from the one abstract
 * getNameIMetaGameState. respondsToIState and onTap report false, and destroyOnPop reports true.
 */
using UnityEngine;

public abstract class IMetaGameState : IState
{
    protected IMetaGameState()
    {

    }
    
    public string getNameIState()
    {
        return getNameIMetaGameState();
    }
    public string getSaveName()
    {
        return getNameIMetaGameState();
    }
    
    public abstract string getNameIMetaGameState();
    public virtual void Dispose()
    {
    }
    public virtual bool respondsToIState(string typeName)
    {
        return false;
    }
    public virtual bool onTap(Vector4 worldPos)
    {
        return false;
    }
    /// <summary>
    /// Matches through getNameIState, which leads back to the abstract name, so a subclass matches
    /// its own name without overriding this method.
    /// </summary>
    public virtual bool respondsToIMetaGameState(string typeName)
    {
        return (typeName == this.getNameIState());
    }
    public virtual bool destroyOnPop()
    {
        return true;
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
}
