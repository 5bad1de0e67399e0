/// <summary>
/// Base for meta-game actions: it stores the MetaGameAction kind given at construction, while
/// subclasses supply a name and may extend Dispose.
/// </summary>
public abstract class IMetaGameAction {
    private MetaGameAction m_action;

    public IMetaGameAction(MetaGameAction action) {
        m_action = action;
    }

    public abstract string getNameIMetaGameAction();

    public virtual void Dispose() {
    }

    public MetaGameAction getActionType() {
        return m_action;
    }
}
