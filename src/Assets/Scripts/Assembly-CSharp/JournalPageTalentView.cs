/// <summary>
/// Shows one journal page from the JournalPages table, choosing a layout by page type: a character
/// sheet with portrait, a mechanic with text only, a talent with its icon, or a spell, which is a
/// talent with an added cost line. setupForPage reads the page row, loads the extra data that type
/// needs and calls the matching private setup method, each of which sets the icon, the cost label,
/// the title and the description and then shows the view. The page ID it keeps is read back by the
/// journal overlay to know which page is open.
/// </summary>
public class JournalPageTalentView : UIView
{
    WQImageView m_icon;
    ELROREL.UILabel m_titleLabel;
    ELROREL.UILabel m_spellCostLabel;
    public UIView m_mechanicDescriptionLabelDragger;
    public ELROREL.UIScrollView m_mechanicDescriptionLabelScrollView;
    UITextView m_mechanicDescriptionLabel;
    /// <summary>
    /// Zero means no page has been set up; getPageID callers check against zero.
    /// </summary>
    int m_pageID;

    public JournalPageTalentView()
    {
    }

    /// <summary>
    /// The ID is stored before any lookup, so getPageID reports it even when the page type matches
    /// no case and nothing is drawn.
    /// </summary>
    public virtual void setupForPage(int pageID)
    {
        m_pageID = pageID;
        SQLResult pageResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM JournalPages WHERE id=%i", pageID)));
        NSMutableDictionary pageData = pageResult.getSQLRow(0);
        // Assumes a JournalPages row exists for pageID, since row 0 is read without a count check.
        WQJournalPage pageType = (WQJournalPage)pageData.objectForKey("page_type").intValue();
        switch (pageType)
        {
            case WQJournalPage.eWQJournalPageCharacterSheet:
                // The ui_portrait column of the character sheet becomes the icon image ID.
                SQLResult sheetResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT display_name,ui_portrait FROM CharacterSheets WHERE id=%i", pageData.objectForKey("character_sheet_id").intValue())));
                setupForWarriorwithDescriptionandIcon(sheetResult.stringForColumnIndex(0, 0), ((string)pageData.objectForKey("journal_entry")), sheetResult.intForColumnIndex(0, 1));
                break;
            case WQJournalPage.eWQJournalPageMechanic:
                // The mechanic title comes from the JournalContents entry that points at this
                // page; with no such entry the layout is left as it was.
                SQLResult mechanicResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT display_name FROM JournalContents WHERE page_id=%i", pageID)));
                if (mechanicResult.getRowCount() != 0)
                {
                    setupForMechanicwithDescription(mechanicResult.stringForColumnIndex(0, 0), ((string)pageData.objectForKey("journal_entry")));
                }
                break;
            case WQJournalPage.eWQJournalPageSpell:
                int spellTalentID = pageData.objectForKey("talent_id").intValue();
                // A talent_id of zero means no talent is linked, so the layout is not changed.
                if (spellTalentID != 0)
                {
                    setupForSpell(spellTalentID);
                }
                break;
            case WQJournalPage.eWQJournalPageTalent:
                int talentID = pageData.objectForKey("talent_id").intValue();
                if (talentID != 0)
                {
                    setupForTalent(talentID);
                }
                break;
            default:
                break;
        }
        
        // Scrolls the description back to the top for every page, including one whose type matched
        // no case.
        m_mechanicDescriptionLabelScrollView.setContentOffset(UnityEngine.Vector2.zero);
        m_mechanicDescriptionLabelScrollView.unityScrollView.UpdateScrollbars();
    }

    public virtual int getPageID()
    {
        return m_pageID;
    }
    
    public override object initWithCoder(NSCoder aDecoder)
    {
        base.initWithCoder(aDecoder);
        // Reset to zero so a view loaded from its archive reports no open page until setupForPage
        // runs.
        if (this != null)
        {
            m_pageID = 0;
            m_mechanicDescriptionLabelDragger.flagWidgetsDirty();
        }
        return this;
    }
    
    void dealloc()
    {
        m_icon.release();
        m_titleLabel.release();
        m_spellCostLabel.release();
        m_mechanicDescriptionLabel.release();
        base.dealloc();
    }
    
    /// <summary>
    /// Assumes a Talents row for talentID. Shows the talent icon and hides the cost label;
    /// setupForSpell may show it again afterwards.
    /// </summary>
    void setupForTalent(int talentID)
    {
        SQLResult talentResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", talentID)));
        NSMutableDictionary talentData = talentResult.getSQLRow(0);
        if (m_icon != null)
        {
            m_icon.setClearImageID(talentData.objectForKey("iconid").intValue());
            m_icon.setAlpha(1.0f);
        }
        m_spellCostLabel.setAlpha(0.0f);
        m_titleLabel.setText(Localisation.GetLocalisedString(((string)talentData.objectForKey("display_name"))));

        // The font size is set before the text so the phone layout measures the description at
        // size 22.
        if(AssetManager.shouldUsePhoneUI()){
            m_mechanicDescriptionLabel.unityWidget.GetComponent<UILabel>().fontSize = 22;
        }
        m_mechanicDescriptionLabel.setText(Localisation.GetLocalisedString(((string)talentData.objectForKey("description"))));
        m_mechanicDescriptionLabel.scrollRangeToVisible(0, 0);
        alpha = 1.0f;
    }

    /// <summary>
    /// Text-only layout: the icon and cost label are hidden and the name and description are
    /// localised.
    /// </summary>
    void setupForMechanicwithDescription(string mechanicName, string description)
    {
        if (m_icon != null)
        {
            m_icon.setAlpha(0.0f);
        }
        m_spellCostLabel.setAlpha(0.0f);
        m_titleLabel.setText(Localisation.GetLocalisedString(mechanicName));

        if (AssetManager.shouldUsePhoneUI())
        {
            m_mechanicDescriptionLabel.unityWidget.GetComponent<UILabel>().fontSize = 22;
        }
        m_mechanicDescriptionLabel.setText(Localisation.GetLocalisedString(description));
        m_mechanicDescriptionLabel.scrollRangeToVisible(0, 0);
        alpha = 1.0f;
    }

    /// <summary>
    /// Like the mechanic layout but with the icon shown and set to the given image ID.
    /// </summary>
    void setupForWarriorwithDescriptionandIcon(string warriorName, string description, int iconID)
    {
        if (m_icon != null)
        {
            m_icon.setAlpha(1.0f);
            m_icon.setClearImageID(iconID);
        }
        m_spellCostLabel.setAlpha(0.0f);
        m_titleLabel.setText(Localisation.GetLocalisedString(warriorName));

        if(AssetManager.shouldUsePhoneUI()){
            m_mechanicDescriptionLabel.unityWidget.GetComponent<UILabel>().fontSize = 22;
        }
        m_mechanicDescriptionLabel.setText(Localisation.GetLocalisedString(description));
        m_mechanicDescriptionLabel.scrollRangeToVisible(0, 0);
        alpha = 1.0f;
    }
    
    /// <summary>
    /// Builds the talent layout first, then decides on the cost label; it stays hidden unless
    /// metadata with a non-zero mana cost exists.
    /// </summary>
    void setupForSpell(int talentID)
    {
        setupForTalent(talentID);
        float costAlpha = 0.0f;
        SQLResult spellResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM linkTalentMetadata WHERE talent_id=%i", talentID)));
        if(spellResult.getRowCount() != 0)
        {
            int cost = spellResult.intForColumn(0, "mana_cost");
            if(cost != 0)
            {
                int manaType = spellResult.intForColumn(0, "magic_type");
                if(manaType != 3){
                    // The text joins the localised cost word, the cost and the localised name of
                    // the magic type, looked up by magic_type in s_magicTypeNames.
                    m_spellCostLabel.setText(NSString.stringWithFormat("%: %i %", new object[]{Localisation.GetLocalisedString("LOC_COST"), cost, Localisation.GetLocalisedString(GlobalMembersMetaGameEnums.s_magicTypeNames[manaType])}));
                    costAlpha = 1.0f;
                }else{
                    m_spellCostLabel.setText(NSString.stringWithFormat("%: %i", new object[]{Localisation.GetLocalisedString("WARRIORS_BLESSED"), cost}));
                }
            }
        }
        m_spellCostLabel.setAlpha(costAlpha);
    }
}
