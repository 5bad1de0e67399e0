/*
 * A spawn summary screen whose nib is chosen by entry count. For example, numEntries 3 looks up
 * the path for WQSpawnUnitController_3. The continue button forwards to delegateVar, which the
 * owner must set after init, since init clears it. viewDidLoad sorts the icon, name and count
 * outlet arrays by tag, so index i in each array refers to the same entry.
 */
using UnityEngine;
public class WQSpawnUnitController : UIViewController
{
    public virtual WQSpawnUnitController initSpawnUnitView(int numEntries)
    {
        var nibName = GetType().Name;
        var viewFile = AssetManager.getFilePath( NSString.stringWithFormat("%s_%i", nibName, numEntries), "nib" );
        var fileName = System.IO.Path.GetFileNameWithoutExtension(viewFile);
        initWithNibNamebundle(fileName, null);
        
        if(this != null)
        {
            delegateVar = null;
        }
        return this;
    }
    
    public virtual void onContinuePressed(object sender)
    {
        delegateVar.onContinueTapped();
    }

    private void dealloc()
    {
        m_continueButton.release();
        m_enemyNameLabels.release();
        m_enemyCountLabels.release();
        m_enemyIcons.release();
        m_groupNameLabel.release();
        
        base.dealloc();
    }
    
    protected override void viewDidLoad()
    {
        base.viewDidLoad( );

        // Each outlet array is sorted only if the loaded nib provided it.
        if (m_enemyCountLabels != null)
        {
            m_enemyCountLabels.Sort( UIView.compareTag );
        }
        if (m_enemyIcons != null)
        {
            m_enemyIcons.Sort( UIView.compareTag );
        }
        if (m_enemyNameLabels != null)
        {
            m_enemyNameLabels.Sort( UIView.compareTag );
        }
    }

    private ELROREL.UIButton m_continueButton;//AutoContainer(IBAction:onContinuePressed)

    public WQSpawnUnitDelegate delegateVar;
    public ELROREL.UILabel m_groupNameLabel;//AutoContainer(IBOutlet:eRGLabelLocalised)
    public NSArray<ELROREL.UILabel> m_enemyCountLabels;//AutoContainer(IBOutlet:eRGLabelLocalised)
    public NSArray<WQImageView> m_enemyIcons;//AutoContainer(IBOutlet:eWQImageView)
    public NSArray<ELROREL.UILabel> m_enemyNameLabels;//AutoContainer(IBOutlet:eRGLabelLocalised)
}
