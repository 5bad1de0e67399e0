/*
 * Base for actions whose state lives in a dictionary so they can be recorded and replayed. A new
 * action takes its seed from the dungeon and stores it under "sync_seed". The dictionary
 * constructor rebuilds the seed and the playback and record flags from stored keys. Subclasses
 * supply execute and isTrivial, while isValid and isReady gate when an action is used.
 */
using ExtensionMethods;

public abstract class IChoreographedAction
{
    public IChoreographedAction() 
    {
	    this.m_dictionary = new NSMutableDictionary();
	    this.m_syncSeed = Dungeon.it()
		    .getDiceSeed();
	    m_isPlayback = false;
	    m_shouldBeRecorded = false;
	    this.m_dictionary.setObjectforKey(NSNumber.numberWithInt(m_syncSeed),"sync_seed");
    }
    public IChoreographedAction(NSMutableDictionary dictionary)
    {
	    this.m_dictionary = dictionary;
	    this.m_syncSeed = this.m_dictionary.objectForKey("sync_seed").intValue();
	    this.m_isPlayback = this.m_dictionary.objectForKey("playback").boolValue();
	    // A playback action is never marked for recording, even if its dictionary holds "record"
	    // as true.
	    this.m_shouldBeRecorded = !this.m_isPlayback && dictionary.objectForKey("record").boolValue();
    }


    public abstract bool isTrivial();

    private static IChoreographedActionRegistrar s_registrar = null;

    public static string getNameStatic()
    {
	    return string.Empty;
    }

    public virtual string getNameIChoreographedAction()
    {
	    return IChoreographedAction.getNameStatic();
    }

    public virtual bool respondsToIChoreographedAction(string typeName)
    {
	    if (!typeName.Equals(IChoreographedAction.getNameStatic()))
	    {
		    return false;
	    }
	    return true;
    }

    public virtual void Dispose()
    {
	    // Releases the same dictionary that getDictionary returns, so callers must not use it
	    // after Dispose.
	    this.m_dictionary.release();
    }



    public int getSyncSeed()
    {
	    return this.m_syncSeed;
    }

    public void setShouldBeRecorded()
    {
	    this.m_shouldBeRecorded = true;
	    // Writes the flag into the dictionary as well, so an action rebuilt from it keeps
	    // recording unless it is playback.
	    this.m_dictionary.setObjectforKey(true,"record");
    }

    public bool getShouldBeRecorded()
    {
	    return this.m_shouldBeRecorded;
    }

    public bool isPlayback()
    {
	    return this.m_isPlayback;
    }

    private int m_syncSeed = 0;

    public abstract bool execute(float timeStep);

    private NSMutableDictionary m_dictionary = null;

    public bool isValid()
    {
	    // A playback action stays valid with a zero seed; invalidate zeroes the seed so that a
	    // live action fails this check.
	    return this.m_syncSeed != 0 || this.m_isPlayback;
    }

    public virtual bool isReady()
    {
	    return Dungeon.it().isIdle() || Dungeon.it().isIdling();
    }

    public virtual bool isLocal()
    {
	    return false;
    }

    public virtual void updateDictionary()
    {
    }

    public NSMutableDictionary getDictionary()
    {
	    return this.m_dictionary;
    }



    protected void invalidate()
    {
	    this.m_syncSeed = 0;
    }

    private bool m_isPlayback = false;

    private bool m_shouldBeRecorded = false;



}
