/*
 * Shows one stat row after a level-up: the stat's name, its value before and its value after, each
 * written as plain text by setupForStatwithValue1andValue2.
 */
using ExtensionMethods;
public class TrainingStatRevealer : UIView
{
    private ELROREL.UILabel m_statName;//IBOutlet
    private ELROREL.UILabel m_statValue1;//IBOutlet
    private ELROREL.UILabel m_statValue2;//IBOutlet


    public virtual void setupForStatwithValue1andValue2(string name, int value1, int value2)
    {
        m_statName.text = name;
        m_statValue1.text = value1.stringValue();
        m_statValue2.text = value2.stringValue();
    }

    private void dealloc()
    {
        base.dealloc();
    }

    public override UIView initWithFrame(CGRect frame)
    {
        base.initWithFrame(frame);

        if (this != null)
        {
        }
        return this;
    }
}
