/// <summary>
/// Reference-counted singleton that holds at most one requested meta-game action. initialise
/// creates the instance on first use and counts every call. destroy uncounts a call and disposes
/// the instance at zero or when forced. onAction replaces the pending action, requestAction reads
/// it, and clearAction disposes it.
/// </summary>
public class MetaGameActionManager : RGSingleton {
    private static MetaGameActionManager s_singleton = null;
    /// <summary>
    /// The reference count is static and kept apart from the instance; initialise increments it and
    /// destroy decrements it.
    /// </summary>
    public static int s_refCount = 0;
    private IMetaGameAction m_requestedAction;

    public static MetaGameActionManager initialise() {
        if (s_singleton == null) {
            s_singleton = new MetaGameActionManager();
        }
        s_singleton.addReference();
        return s_singleton;
    }

    public static void destroy(int forced = 0) {
        if (s_singleton != null) {
            s_singleton.removeReference();
            // E.g. two initialise calls then one destroy leave the count at 1 and the instance
            // alive; a nonzero forced disposes it at any count.
            if (s_singleton.getReferenceCount() == 0 || forced != 0) {
                if (s_singleton != null) {
                    s_singleton.Dispose();
                }
                s_singleton = null;
            }
        }
    }

    public new static MetaGameActionManager it() {
        return s_singleton;
    }

    public new static bool isActive() {
        return s_singleton != null;
    }

    public MetaGameActionManager()
        : base(0) {
            m_requestedAction = null;
    }

    protected new void removeReference(int count = 1) {
        s_refCount -= count;
    }

    public new void addReference() {
        s_refCount++;
    }

    public new int getReferenceCount() {
        return s_refCount;
    }

    public void onAction(IMetaGameAction action) {
        // Any earlier action is disposed before the new one is stored, so at most one is pending
        // and the manager disposes what it holds.
        clearAction();
        m_requestedAction = action;
    }

    public IMetaGameAction requestAction() {
        // Only reads the action; it stays stored until clearAction or the next onAction.
        return m_requestedAction;
    }

    public void clearAction() {
        if (m_requestedAction != null) {
            m_requestedAction.Dispose();
        }
        m_requestedAction = null;
    }

    public override void systemUpdate(float timeStep) {
    }

    public override void Dispose() {
        // Disposes any pending action along with the manager.
        clearAction();
        base.Dispose();
    }
}
