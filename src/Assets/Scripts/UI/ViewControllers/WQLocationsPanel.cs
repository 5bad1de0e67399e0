/*
 * A panel of location buttons taken from a nib outlet array. Each setup method reads
 * SettlementLocation rows, gives the first N buttons a localised title and a location-id tag, and
 * hides and disables the rest. A press forwards the button's tag as a WQSettlementLocation to
 * delegateVar and plays a select sound. enableAllButtons defaults to true in initWithNibNamebundle
 * and sets the enabled state of every shown button.
 */
using System;
public class WQLocationsPanel : UIViewController
{
    public virtual void clearButtons()
    {
        for (int i = 0; i < m_buttons.count(); i++)
        {
            var locationButton = m_buttons.objectAtIndex(i);
            locationButton.alpha = 0;
            locationButton.enabled = false;
        }
    }
    
    public virtual void setupForNonSpecific()
    {
        // In this query column 0 is id and column 1 is display_name.
        var results = new SQLResult(Database.it().queryDatabase("SELECT id, display_name FROM SettlementLocation"));
        
        NSMutableArray locations = null;
        bool expansionPurchased = Store.defaultStore().isProductPurchased(WQExpansionPack.eWQExpansionPackSkavenRegion);
        if (expansionPurchased)
        {
            locations = NSMutableArray.arrayWithObjects(new object[]{WQSettlementLocation.eWQSettlementLocationMarket, WQSettlementLocation.eWQSettlementLocationAdventurersGuild, null});
        }
        else
        {
            locations = NSMutableArray.arrayWithObjects(new object[]{WQSettlementLocation.eWQSettlementLocationMarket, WQSettlementLocation.eWQSettlementLocationAdventurersGuild, null});
        }
        int counter = 0;
        // Each location id is mapped to its result row by id, and buttons are filled in list
        // order. The tag stores the id for onButtonPressed to read back.
        foreach (int location in locations)
        {
            int row = results.getRowIndexFromID((int)location);
            var locationButton = m_buttons.objectAtIndex(counter);
            locationButton.setTitleforState(Localisation.GetLocalisedString(results.stringForColumnIndex(row, 1)), UIControlState.Normal);
            locationButton.alpha = 1;
            locationButton.enabled = enableAllButtons;
            locationButton.tag = location;
            
            counter++;
        }
        // Buttons beyond the used count are hidden and disabled, so a previous, longer setup
        // leaves nothing visible.
        for (int i = counter; i < m_buttons.count(); i++)
        {
            var locationButton = m_buttons.objectAtIndex(i);
            locationButton.alpha = 0;
            locationButton.enabled = false;
        }
    }
    
    /// <summary>
    /// Shows only locations whose filter matches this warrior type in HeroTypes.
    /// </summary>
    public virtual void setupForSpecific(WQWarriorType warriorType)
    {
        // Here column 1 is the filter text and column 2 is the display name.
        var results = new SQLResult(Database.it().queryDatabase("SELECT id, filter, display_name FROM SettlementLocation"));
        var locations = new NSMutableArray();
        for (int i = 0; i < results.getRowCount(); i++)
        {
            var text = results.stringForColumnIndex(i, 1);
            string query = null;
            // With an empty filter, HeroTypes is queried by id alone; otherwise the filter text is
            // formatted into the query with the id. A location is kept only when exactly one row
            // comes back.
            if (text.Equals(string.Empty))
            {
                query = NSString.stringWithFormat("SELECT * FROM HeroTypes WHERE id=%i", warriorType);
            }
            else
            {
                query = NSString.stringWithFormat("SELECT * FROM HeroTypes % AND id=%i", text, warriorType);
            }
            var localSQLResult = new SQLResult(Database.it().queryDatabase(query));
            if (localSQLResult.getRowCount() == 1)
            {
                locations.addObject(results.intForColumnIndex(i, 0));
            }
        }
        int count = 0;	
        foreach (int location in locations)
        {
            var row = results.getRowIndexFromID((int)location);
            var locationButton = m_buttons.objectAtIndex(count);
            locationButton.setTitleforState(Localisation.GetLocalisedString( results.stringForColumnIndex(row, 2) ), UIControlState.Normal);
            // Both the Normal and Highlighted titles are set, whereas setupForNonSpecific sets
            // only Normal.
            locationButton.setTitleforState(Localisation.GetLocalisedString( results.stringForColumnIndex(row, 2) ), UIControlState.Highlighted);
            locationButton.alpha = 1;
            locationButton.enabled = enableAllButtons;
            locationButton.tag = location;
            count++;
        }
        for (int i = count; i < m_buttons.count(); i++)
        {
            var locationButton = m_buttons.objectAtIndex(i);
            locationButton.alpha = 0;
            locationButton.enabled = false;
        }
    }
    
    public virtual void onButtonPressed(object sender)
    {
        var locationButton = (ELROREL.UIButton)sender;
        delegateVar.onLocationPressed((WQSettlementLocation)locationButton.tag);
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_select, eAudioChannel.eAudioChannelUI, false);
    }

    private void dealloc()
    {
        m_buttons.release();
        
        base.dealloc();
    }
    
    /// <summary>
    /// All buttons start hidden and disabled until a setup method runs.
    /// </summary>
    public override void awakeFromNib()
    {
        base.awakeFromNib();
        
        clearButtons();
    }
    
    public override object initWithNibNamebundle(string nibNameOrNil, NSBundle nibBundleOrNil)
    {
        base.initWithNibNamebundle(nibNameOrNil, nibBundleOrNil);

        if(this != null)
        {
            enableAllButtons = true;
        }
        return this;
    }

    private NSArray<ELROREL.UIButton> m_buttons;//AutoContainer(IBOutlet:eImgButton)
    public WQLocationPanelDelegate delegateVar;
    public bool enableAllButtons;
}
