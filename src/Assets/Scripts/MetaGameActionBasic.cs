/*
 * Meta-game action of kind eMetaGameBasic that carries one string, stored via
 * StringFunctions.initWithString and released in Dispose before the base Dispose runs. Its name is
 * always "basic".
 */
using ExtensionMethods;

public class MetaGameActionBasic : IMetaGameAction {
    private string m_actionString;

    public MetaGameActionBasic(string actionString) : base(MetaGameAction.eMetaGameBasic) {
        m_actionString = StringFunctions.initWithString(actionString);
    }

    public override void Dispose() {
        m_actionString.release();
        base.Dispose();
    }

    public override string getNameIMetaGameAction() {
        return "basic";
    }

    public string getActionString() {
        return m_actionString;
    }
}
