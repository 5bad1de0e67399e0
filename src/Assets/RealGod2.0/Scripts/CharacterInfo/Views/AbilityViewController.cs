public class AbilityViewController : UIViewController
{
	/// <summary>
	/// Only setRequiredLevel writes text here; the empty branches clear it, while the successful
	/// setters leave whatever it already holds.
	/// </summary>
	private ELROREL.UILabel m_requiredLevel;
	private UIImageView m_backing;
	private ELROREL.UILabel m_abilityName;
	private ELROREL.UILabel m_abilityType;
	private WQImageView m_abilityIcon;
	private UITextView m_abilityTextView;

	/// <summary>
	/// Hidden with its collider disabled whenever the panel is empty or locked, so there is nothing
	/// to drag; the setters turn it back on before filling content.
	/// </summary>
	public UIView m_abilityDragger;
	public ELROREL.UIScrollView m_abilityScrollView;

	private UIView m_scrollThumb;

	/// <summary> Releases views. </summary>
	private void dealloc()
	{
		m_requiredLevel.release();
		m_backing.release();
		m_abilityName.release();
		m_abilityIcon.release();
		m_abilityTextView.release();
		m_abilityType.release();

		// Base cleanup runs last, after this class has released its own view references.
		base.dealloc();
	}

    public virtual object initController()
    {
        initWithNibNamebundle(null, null);

        // Reads widgets on both the dragger and the backing, so it must follow the nib load;
        // key-navigation colour changes then tint the backing rather than the handle.
        m_abilityDragger.unityWidget.GetComponent<KeyNavColourChange>().changeableObject = m_backing.unityWidget.gameObject;
        if (this != null)
        {
            // Both widget trees are flagged dirty and the scroll offset is reset to zero, so a
            // reused panel starts at the top of its text.
            view.flagWidgetsDirty();
            m_abilityDragger.flagWidgetsDirty();
            m_abilityScrollView.contentOffset = UnityEngine.Vector2.zero;
        }

        return this;
    }

    public virtual void setForAbility(int abilityID)
    {
        // Any ID of 0 or below is an empty slot: all text is cleared, the backing and icon are
        // hidden through alpha 0, and the method returns before any query runs. The scrollbars are
        // refreshed because the content size changed.
        if (abilityID < 1)
        {
            m_requiredLevel.text = string.Empty;
            m_backing.alpha = 0;
            m_abilityIcon.alpha = 0;
            m_abilityName.text = string.Empty;
            m_abilityType.text = string.Empty;
            m_abilityTextView.text = string.Empty;
            m_abilityDragger.unityWidget.collider.enabled = false;
            m_abilityDragger.unityWidget.gameObject.SetActive(false);
            m_abilityScrollView.unityScrollView.UpdateScrollbars();
            return;
        }

        // Turned back on first, so a slot that was previously empty becomes draggable again.
        m_abilityDragger.unityWidget.gameObject.SetActive(true);
        m_abilityDragger.unityWidget.collider.enabled = true;

        // The join attaches the ability's talent row through talent_id. Only row 0 of the result
        // is read by the lookups below.
        string query = NSString.stringWithFormat("SELECT * FROM Abilities INNER JOIN Talents ON Abilities.talent_id=Talents.id WHERE Abilities.id=%i", abilityID);
        SQLResult result = new SQLResult(Database.it().queryDatabase(query));

        m_abilityIcon.alpha = 1;
        // This is the only setter that shows an icon. The talent setters hide the icon and reset
        // it to the default image.
        m_abilityIcon.setImageID(result.intForColumn(0, "icon_id"));
        // The phone layout uses smaller fixed sizes: description 22, name 24, type 20. The name
        // and type widget heights match their font sizes, and the type label shrinks its content
        // rather than overflowing. Nothing resets these values when the flag is false.
        if (AssetManager.shouldUsePhoneUI() == true)  {
            m_abilityTextView.unityWidget.GetComponent<UILabel>().fontSize = 22;
            m_abilityName.unityWidget.GetComponent<UILabel>().fontSize = 24;
            m_abilityName.unityWidget.height = 24;
            m_abilityType.unityWidget.GetComponent<UILabel>().fontSize = 20;
            m_abilityType.unityWidget.height = 20;
            m_abilityType.unityWidget.GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ShrinkContent;
        }

		m_abilityName.text = Localisation.GetLocalisedString(result.stringForColumn(0, "display_name"));
        m_abilityType.text = Localisation.GetLocalisedString(result.stringForColumn(0, "type_description"));

        // A null or empty localised description falls back to generated text. The row is converted
        // into a game dictionary keyed by "base_talent_name", UnitTalentFactory builds a talent
        // from it, and AutogenerateTalentDescription writes the text from that talent.
        string talentDesc = Localisation.GetLocalisedString(result.stringForColumn(0, "description"));
        if (talentDesc != null && talentDesc.Length > 0) {
            m_abilityTextView.text = Localisation.GetLocalisedString(result.stringForColumn(0, "description"));
        } else {
            NSMutableDictionary newDict = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", result.getSQLRow(0));
            IUnitTalent newTalent = UnitTalentFactory.it().createObject(newDict);
            m_abilityTextView.text = GlobalMembersAbilityHelper.AutogenerateTalentDescription(newTalent);
        }

        m_backing.alpha = 1;
        // Only this setter notifies the panel that its parent changed before the scrollbars are
        // refreshed.
        m_abilityScrollView.unityPanel.ParentHasChanged();
        m_abilityScrollView.unityScrollView.UpdateScrollbars();
    }

    /// <summary>
    /// Works like setForAbility but reads only the Talents table. It has no icon and leaves the
    /// type label empty.
    /// </summary>
    public virtual void setForTalentID(int talentID)
    {
        if (talentID < 1)
        {
            m_requiredLevel.text = string.Empty;
            m_backing.alpha = 0;
            m_abilityIcon.alpha = 0;
            m_abilityName.text = string.Empty;
            m_abilityType.text = string.Empty;
            m_abilityTextView.text = string.Empty;
            m_abilityDragger.unityWidget.collider.enabled = false;
            m_abilityDragger.unityWidget.gameObject.SetActive(false);
            m_abilityScrollView.unityScrollView.UpdateScrollbars();
            return;
        }

        m_abilityDragger.unityWidget.gameObject.SetActive(true);
        m_abilityDragger.unityWidget.collider.enabled = true;

        string query = NSString.stringWithFormat("SELECT * FROM Talents WHERE ID=%i", talentID);
        SQLResult result = new SQLResult(Database.it().queryDatabase(query));

        if (AssetManager.shouldUsePhoneUI() == true)
        {
            m_abilityTextView.unityWidget.GetComponent<UILabel>().fontSize = 22;
            m_abilityName.unityWidget.GetComponent<UILabel>().fontSize = 24;
            m_abilityName.unityWidget.height = 24;
        }

        // Talents carry no icon here, so the icon is both hidden and reset to its default image.
        m_abilityIcon.alpha = 0;
        m_abilityIcon.setImageDefault();

        m_abilityName.text = Localisation.GetLocalisedString(result.stringForColumn(0, "display_name"));
        m_abilityType.text = string.Empty;

        string talentDesc = Localisation.GetLocalisedString(result.stringForColumn(0, "description"));
        if (talentDesc != null && talentDesc.Length > 0) {
            m_abilityTextView.text = Localisation.GetLocalisedString(result.stringForColumn(0, "description"));
        } else {
            NSMutableDictionary newDict = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", result.getSQLRow(0));
            IUnitTalent newTalent = UnitTalentFactory.it().createObject(newDict);
            m_abilityTextView.text = GlobalMembersAbilityHelper.AutogenerateTalentDescription(newTalent);
        }

        m_backing.alpha = 1;
        m_abilityScrollView.unityScrollView.UpdateScrollbars();
    }

    public virtual void setForTalent(IUnitTalent talent)
    {
        // The ID comes from the talent object and drives the same empty-slot check and Talents
        // query as setForTalentID.
        int talentID = talent.getID();
        if (talentID < 1)
        {
            m_requiredLevel.text = string.Empty;
            m_backing.alpha = 0;
            m_abilityIcon.alpha = 0;
            m_abilityName.text = string.Empty;
            m_abilityType.text = string.Empty;
            m_abilityTextView.text = string.Empty;
            m_abilityDragger.unityWidget.collider.enabled = false;
            m_abilityDragger.unityWidget.gameObject.SetActive(false);
            m_abilityScrollView.unityScrollView.UpdateScrollbars();
            return;
        }

        m_abilityDragger.unityWidget.gameObject.SetActive(true);
        m_abilityDragger.unityWidget.collider.enabled = true;

        string query = NSString.stringWithFormat("SELECT * FROM Talents WHERE ID=%i", talentID);
        SQLResult result = new SQLResult(Database.it().queryDatabase(query));

        if (AssetManager.shouldUsePhoneUI() == true)
        {
            m_abilityTextView.unityWidget.GetComponent<UILabel>().fontSize = 22;
            m_abilityName.unityWidget.GetComponent<UILabel>().fontSize = 24;
            m_abilityName.unityWidget.height = 24;
        }

        m_abilityIcon.alpha = 0;
        m_abilityIcon.setImageDefault();

        m_abilityName.text = Localisation.GetLocalisedString(result.stringForColumn(0, "display_name"));
        m_abilityType.text = string.Empty;

        string talentDesc = Localisation.GetLocalisedString(result.stringForColumn(0, "description"));
        if (talentDesc != null && talentDesc.Length > 0) {
            m_abilityTextView.text = Localisation.GetLocalisedString(result.stringForColumn(0, "description"));
        } else {
            // The fallback describes the talent that was passed in, rather than a talent rebuilt
            // from the database row.
            m_abilityTextView.text = GlobalMembersAbilityHelper.AutogenerateTalentDescription(talent);
        }

        m_backing.alpha = 1;
        m_abilityScrollView.unityScrollView.UpdateScrollbars();
    }

    /// <summary>
    /// Picks the description in three steps. A non-empty talentDesc wins, then the database's
    /// localised description, then generated text. For example, passing "" for a talent whose row
    /// has no description ends in AutogenerateTalentDescription.
    /// </summary>
    public virtual void setForTalentIDwithDesc(int talentID, string talentDesc)
    {
        if (talentID < 1)
        {
            m_requiredLevel.text = string.Empty;
            m_backing.alpha = 0;
            m_abilityIcon.alpha = 0;
            m_abilityName.text = string.Empty;
            m_abilityType.text = string.Empty;
            m_abilityTextView.text = string.Empty;
            m_abilityDragger.unityWidget.collider.enabled = false;
            m_abilityDragger.unityWidget.gameObject.SetActive(false);
            m_abilityScrollView.unityScrollView.UpdateScrollbars();
            return;
        }

        m_abilityDragger.unityWidget.gameObject.SetActive(true);
        m_abilityDragger.unityWidget.collider.enabled = true;

        string query = NSString.stringWithFormat("SELECT * FROM Talents WHERE ID=%i", talentID);
        SQLResult result = new SQLResult(Database.it().queryDatabase(query));

        if (AssetManager.shouldUsePhoneUI() == true)
        {
            m_abilityTextView.unityWidget.GetComponent<UILabel>().fontSize = 22;
            m_abilityName.unityWidget.GetComponent<UILabel>().fontSize = 24;
            m_abilityName.unityWidget.height = 24;
        }

        m_abilityIcon.alpha = 0;
        m_abilityIcon.setImageDefault();

        m_abilityName.text = Localisation.GetLocalisedString(result.stringForColumn(0, "display_name"));
        m_abilityType.text = string.Empty;

        if (talentDesc != null && talentDesc.Length > 0)
        {
            // The caller's text is shown exactly as given and is not passed through Localisation.
            m_abilityTextView.text = talentDesc;
        }
        else
        {
            // use automatic descriptions if there is no talent default set in the database
            string defaultTalentDesc = Localisation.GetLocalisedString(result.stringForColumn(0, "description"));
            if (defaultTalentDesc != null && defaultTalentDesc.Length > 0) {
                m_abilityTextView.text = Localisation.GetLocalisedString(result.stringForColumn(0, "description"));
            } else {
                NSMutableDictionary newDict = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", result.getSQLRow(0));
                IUnitTalent newTalent = UnitTalentFactory.it().createObject(newDict);
                m_abilityTextView.text = GlobalMembersAbilityHelper.AutogenerateTalentDescription(newTalent);
            }
        }

        m_backing.alpha = 1;
        m_abilityScrollView.unityScrollView.UpdateScrollbars();
    }

    /// <summary>
    /// Shows a locked state. The panel is cleared like an empty slot, but the required-level label
    /// is filled.
    /// </summary>
    public virtual void setRequiredLevel(int level)
	{
		m_backing.alpha = 0;
		m_abilityIcon.alpha = 0;
		m_abilityName.text = string.Empty;
		m_abilityType.text = string.Empty;
        m_abilityTextView.text = string.Empty;
		// The text is built from the localised LOC_UNLOCKS_AT and LOC_LEVEL strings followed by
		// the level number.
		m_requiredLevel.text = NSString.stringWithFormat("% % %i", Localisation.GetLocalisedString("LOC_UNLOCKS_AT"), Localisation.GetLocalisedString("LOC_LEVEL"), level);
        // Disabled as in the empty case, so a locked entry cannot be dragged.
        m_abilityDragger.unityWidget.collider.enabled = false;
        m_abilityDragger.unityWidget.gameObject.SetActive(false);
        m_abilityScrollView.unityScrollView.UpdateScrollbars();
	}
}
