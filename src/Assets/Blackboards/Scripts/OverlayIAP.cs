/*
 * Runs the in-app purchase screen. It asks the store for products, sorts them into table sections
 * by expansion-pack type, and shows the selected row's details from the local database next to
 * purchase, restore, redeem and add-to-stash actions. show() makes this object the store delegate
 * and requests a refresh, and the store answers through onProductDataReceived, onProductDataFailed
 * or onTransactionFinished. Table selection and some callbacks only set m_refresh, and gameUpdate
 * runs refresh() on the next frame while m_displaying is true. m_selectedSection and m_selectedRow
 * index into m_productCollection and are -1 when nothing is selected, which refresh() treats as a
 * request to show empty details.
 */
using UnityEngine;
using ELROREL;

public class OverlayIAP : OverlayComponent, StoreDelegate, UITableViewDataSource, UITableViewDelegate
{
    private bool m_displaying;
    private bool m_refresh;
    /// <summary>
    /// Holds five sections, one per expansion-pack type, and a type numbered n lives at index n -
    /// 1, so pack type 3 lands in section 2.
    /// </summary>
    private NSMutableArray<NSMutableArray<SKProduct>> m_productCollection;
    private int m_selectedSection;
    private int m_selectedRow;
    private UITableView m_tableView;
    public UIView m_tableViewDragger;
    private ELROREL.UILabel m_title;
    private ELROREL.UILabel m_subtitle;
    private ELROREL.UILabel m_status;
    private UITextView m_smallDescription;
    private ELROREL.UIButton m_purchaseButton;
    private ELROREL.UIButton m_restoreButton;
    private ELROREL.UIButton m_backButton;
    private ELROREL.UIButton m_addToStashButton;
    private WQImageView m_promoImageView;
    private ELROREL.UILabel m_whatYouGet;
    private ELROREL.UILabel m_descriptionA;
    private ELROREL.UILabel m_descriptionB;
    private ELROREL.UILabel m_descriptionC;
    private UIView m_waitSpinner;
    private ELROREL.UILabel m_actionLabel;
    /// <summary>
    /// True while a store request is outstanding, and it holds back the auto-selection in refresh
    /// until the store has answered.
    /// </summary>
    private bool m_waitingForAppStore;
    /// <summary>
    /// Measured in show() from a throwaway header nib and returned as the height of every section
    /// header.
    /// </summary>
    private int m_headerHeight;
    /// <summary>
    /// Measured in show() from a throwaway body nib and returned as the height of every row.
    /// </summary>
    private int m_bodyHeight;
    /// <summary>
    /// The pack to highlight once products arrive, and the ArchMage value means there is nothing to
    /// auto-select.
    /// </summary>
    private WQExpansionPack m_autoSelect;
    /// <summary>
    /// Cells handed out to the table, indexed [section][row], so refresh can rebind them to the
    /// current products without reloading the table.
    /// </summary>
    private NSMutableArray<NSMutableArray<IAPCell>> cells;
    /// <summary>
    /// Notified when the screen is left. Init and hide both set it to null, so it has to be
    /// assigned again for each showing before onLeavePressed or onWaitCancelled run.
    /// </summary>
    public OverlayIAPDelegate iapDelegate;

    private UITextField m_redeemCodeField;
    private ELROREL.UIButton m_redeemButton;
    private WQImageView m_redeemBackground;


    public OverlayIAP()
    {
    }

    /// <summary>
    /// Points the left move from the purchase and stash buttons, and the down move from the restore
    /// and back buttons, at the given object, so keyboard or controller navigation returns to the
    /// row last chosen in the table.
    /// </summary>
    public void tableViewRememberLastSelected(GameObject go)
    {
        m_purchaseButton.unityButton.GetComponent<UIKeyNavigation>().onLeft = go;
        m_addToStashButton.unityButton.GetComponent<UIKeyNavigation>().onLeft = go;
        m_restoreButton.unityButton.GetComponent<UIKeyNavigation>().onDown = go;
        m_backButton.unityButton.GetComponent<UIKeyNavigation>().onDown = go;
    }

    public System.Type getTableCellAttachmentType()
    {
        return typeof(UITableCellAttachment);
    }

    public virtual void onLeavePressed()
    {
        // Leaving only clears m_displaying and tells the delegate, and gameUpdate then stops
        // re-showing the overlay.
        m_displaying = false;
        iapDelegate.onIAPFinished();
    }

    public virtual void onBuyPressed()
    {
        SKProduct product = null;
        // Relies on a selection existing, because refresh disables the purchase button whenever
        // either index is -1.
        NSMutableArray<SKProduct> products = m_productCollection.objectAtIndex(m_selectedSection);
        product = products.objectAtIndex(m_selectedRow);

        // Becoming the delegate again before purchasing routes the result to
        // onTransactionFinished, which clears the spinner and refreshes the details.
        Store.defaultStore().setDelegate(this);
        Store.defaultStore().requestPurchase(product);

        m_waitSpinner.alpha = 1.0f;
        m_actionLabel.text = Localisation.GetLocalisedString(NSString.stringWithFormat("% %", Localisation.GetLocalisedString("LOC_PURCHASING"), product.localizedTitle));
        m_waitingForAppStore = true;
        refresh();
    }

    public virtual void onRestorePurchasesPressed()
    {
        Store.defaultStore().setDelegate(this);
        Store.defaultStore().requestRestorePurchases(true);

        m_waitSpinner.alpha = 1.0f;
        m_actionLabel.text = Localisation.GetLocalisedString("RESTORING_PURCHASES");
        m_waitingForAppStore = true;
    }

    public void onRedeem()
    {
        m_waitSpinner.alpha = 1.0f;
        m_actionLabel.text = Localisation.GetLocalisedString("LOC_PURCHASING");
        m_waitingForAppStore = true;
        // The typed code is trimmed of surrounding whitespace before it is passed on, and the
        // spinner stays up until a delegate callback clears the waiting state.
        SKPaymentQueue.defaultQueue().useRedeemCode(m_redeemCodeField.text.Trim());

    }

    public virtual void onWaitCancelled()
    {
        m_displaying = false;
        iapDelegate.onIAPFinished();
    }

    public virtual void onAddToStashPressed()
    {
        SKProduct product = null;
        NSMutableArray <SKProduct>products = m_productCollection.objectAtIndex(m_selectedSection);
        product = products.objectAtIndex(m_selectedRow);

        // Content is provided again only for item packs that are already purchased while an
        // adventure is loaded, which is the same condition refresh uses to make this button
        // visible.
        bool adventureAvailable = Adventure.isActive() && Adventure.it().getIsLoaded();

        WQExpansionPack expansionpack = Store.defaultStore().getExpansionIDFromIdentifier(product.productIdentifier);
        WQExpansionPackTypes packType = Store.defaultStore().getExpansionPackType(expansionpack);
        bool isPurchased = Store.defaultStore().isProductPurchased(expansionpack);

        if (adventureAvailable && packType == WQExpansionPackTypes.eWQExpansionPackTypeItem && isPurchased)
        { 
            //add item to the stash
            Store.defaultStore().provideContent(product.productIdentifier);
        }

    }

    public virtual void showScreen()
    {
        m_displaying = true;
    }

    //pass in wqepansionpack here to automatically highlight
    public virtual void showScreenOnSelectedItem(WQExpansionPack expansion)
    {
        // Marks the pack that refresh will select and scroll to once products have loaded and no
        // store request is pending.
        m_displaying = true;
        m_autoSelect = expansion;
    }


    void dealloc()
    {
        // Releases the product collection and the views this overlay holds before the base
        // teardown runs.
        m_productCollection.release();

        m_waitSpinner.release();
        m_actionLabel.release();

        m_promoImageView.release();

        m_smallDescription.release();
        m_descriptionA.release();
        m_descriptionB.release();
        m_descriptionC.release();
        m_status.release();
        m_whatYouGet.release();
        m_title.release();
        m_subtitle.release();

        m_purchaseButton.release();
        m_addToStashButton.release();

        m_tableView.release();

        base.dealloc();
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        base.initWithViewofType(view, theType);

        name = "IAP";

        showAnimation = OverlayAnimation.eOverlayAnimationFade;
        hideAnimation = OverlayAnimation.eOverlayAnimationFade;

        showAnimationDuration = 1.0f;
        hideAnimationDuration = 1.0f;

        // Centres the overlay in the core view, so a 1920x1080 core with an 800x600 view gives an
        // offset of (560, 240).
        targetTransform = new Vector2(
            (m_coreView.bounds.size.width - this.view.bounds.size.width) / 2.0f,
            (m_coreView.bounds.size.height - this.view.bounds.size.height) / 2.0f);

        iapDelegate = null;

        if (m_tableView != null)
        {
            m_tableView.separatorColor = UIColor.clearColor;
        }

        if (m_tableViewDragger != null)
        {
            m_tableViewDragger.flagWidgetsDirty();
        }

        m_displaying = false;
        m_refresh = false;
        // ArchMage here means that no auto-selection is pending.
        m_autoSelect = WQExpansionPack.eWQExpansionPackArchMage;
        m_waitingForAppStore = false;

        m_productCollection = new NSMutableArray<NSMutableArray<SKProduct>>();

        cells = new NSMutableArray<NSMutableArray<IAPCell>>();

        // Runs five times, for pack types 1 to 5, and creates the empty sections that
        // onProductDataReceived fills by type.
        for (int i = 1; i < 6; ++i)
        {
            m_productCollection.addObject(new NSMutableArray<SKProduct>());
        }

        //Redeem
        m_redeemCodeField.alpha = 0.0f;
        m_redeemButton.alpha = 0.0f;
        m_redeemBackground.alpha = 0.0f;

        // Wraps the scene's input widget, and the navigation colour change is applied to the
        // redeem background rather than to the field itself.
        m_redeemCodeField = new UITextField(this.view.unityPanel.transform.FindChild("view/m_redeemCodeField").GetComponent<UIInput>());
        m_redeemCodeField.unityInput.GetComponent<KeyNavColourChange>().changeableObject = m_redeemBackground.unityWidget.gameObject;

        // On submit, a controller user is moved onto the redeem button to confirm, and any other
        // input scheme just drops focus from the field.
        EventDelegate.Add(m_redeemCodeField.unityInput.onSubmit, () =>
        {
            if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
            {
                UICamera.selectedObject = m_redeemButton.unityButton.gameObject;
            }
            else
            {
                m_redeemCodeField.unityInput.RemoveFocus();
            }
        });

        return this;
    }

    public override void show()
    {
        base.show();

        NSArray cellnibs;

        // Header
        cellnibs = NSBundle.mainBundle().loadNibNamedowneroptions("IAPHeaderCell", null, null);
        // The nib is loaded only to read the header height, and the instance is hidden and
        // destroyed straight away, leaving the table to create its own headers.
        foreach (UIView ownview in cellnibs)
        {
            IAPHeaderCell cell = (IAPHeaderCell)ownview;
            m_headerHeight = (int)cell.frame.size.height;
            ownview.unityWidget.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(ownview.unityWidget.gameObject);
        }


        // Body
        cellnibs = NSBundle.mainBundle().loadNibNamedowneroptions("IAPCell", null, null);
        // Body rows are handled the same way: the height is measured, then the instance is
        // discarded.
        foreach (UIView ownview in cellnibs)
        {
            IAPCell cell = (IAPCell)ownview;

            m_bodyHeight = (int)cell.frame.size.height;
            ownview.unityWidget.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(ownview.unityWidget.gameObject);
        }

        m_promoImageView.backgroundColor = UIColor.clearColor;

        // Starts with no selection, so refresh shows empty details until products arrive.
        m_selectedRow = -1;
        m_selectedSection = -1;


        m_tableView.delegateVar = this;
        m_tableView.dataSource = this;

        // The spinner and the waiting flag stay set until a store callback for this refresh clears
        // them.
        Store.defaultStore().setDelegate(this);
        Store.defaultStore().requestRefresh();
        m_waitSpinner.alpha = 1.0f;
        m_actionLabel.text = Localisation.GetLocalisedString("LOC_CONNECTING");
        m_waitingForAppStore = true;

        m_addToStashButton.alpha = 0.0f;


        bool is_tutorial_dungeon = false;

        // Any exception from the blackboard lookup leaves is_tutorial_dungeon false.
        try
        {
            if (Adventure.isActive() && Adventure.it().getIsLoaded())
            {
                NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
                is_tutorial_dungeon = ((dungeonFolder.objectForKey("is_tutorial_dungeon"))).boolValue() == true;
            }
        }
        catch 
        {
            //might be an old save!

        }

        //Redeem
        if (Adventure.isActive() && Adventure.it().getIsLoaded() && !is_tutorial_dungeon)
        {
            // Redeem controls are shown only inside a loaded adventure that is not the tutorial
            // dungeon.
            m_redeemCodeField.alpha = 1.0f;
            m_redeemButton.alpha = 1.0f;
            m_redeemBackground.alpha = 1.0f;
        }
        else
        {
            m_redeemCodeField.alpha = 0.0f;
            m_redeemButton.alpha = 0.0f;
            m_redeemBackground.alpha = 0.0f;
        }

        refresh();
    }

    public override void hide()
    {
        base.hide();
        // Stops store callbacks from reaching a hidden overlay, and show() sets the delegate
        // again.
        Store.defaultStore().setDelegate(null);
        iapDelegate = null;
    }

    public override void gameUpdate(float timeStep)
    {
        if (!m_displaying)
        {
            return;
        }

        // Selection changes and store callbacks only set m_refresh, and the details are rebuilt
        // here at most once per frame.
        if (m_refresh)
        {
            refresh();
        }

        // Requested every frame while displaying, so the overlay stays up until m_displaying is
        // cleared.
        OverlayManager.it().showComponent(OverlayComponentType.eOverlayIAP);

        // Escape or joystick button 1 leaves the screen.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
        {
            onLeavePressed();
        }
    }

    private void refresh()
    {

        // Rebinds every cell handed out so far to the product now at its [section][row].
        if (cells != null)
        {
            int sectionIndex = 0;
            foreach (NSMutableArray<IAPCell> section in cells)
            {
                int rowIndex = 0;
                foreach (IAPCell cell in section)
                {
                    if (cell != null)
                    {
                        // Any exception is swallowed so the remaining cells still update, for
                        // example when a cell's row no longer has a product after the collection
                        // was cleared.
                        try
                        {
                            cell.setupForProduct(m_productCollection[sectionIndex][rowIndex]);
                        }
                        catch 
                        {

                        }
                    }
                    rowIndex++;
                }
                sectionIndex++;
            }
        }

        //move selection to match product recommendation (after IAP returns)
        if (m_autoSelect != WQExpansionPack.eWQExpansionPackArchMage && !m_waitingForAppStore)
        {
            // Runs only when a pack is waiting to be highlighted and no store request is pending,
            // and it searches every section for the product whose identifier matches that pack.
            foreach (NSMutableArray<SKProduct> products in m_productCollection)
            {
                foreach (SKProduct product2 in products)
                {
                    if (product2.productIdentifier.Equals(Store.defaultStore().getIdentifierFromExpansionID(m_autoSelect)))
                    {
                        // Replacing the target stops this identifier from being matched again. The
                        // indexes found become the selection, and because this call returns early,
                        // m_refresh makes the next frame fill in the details.
                        m_autoSelect = WQExpansionPack.eWQExpansionPackCategory;

                        m_selectedRow = products.indexOfObject(product2);
                        m_selectedSection = m_productCollection.indexOfObject(products);
                        m_refresh = true;

                        NSIndexPath newselection = NSIndexPath.indexPathForRowinSection(m_selectedRow, m_selectedSection);
                        m_tableView.selectRowAtIndexPathanimatedscrollPosition(newselection, true, UITableViewScrollPosition.Top);
                        return;
                    }
                }
            }
        }

        // There is no selection, so show empty details.
        if (m_selectedRow == -1 || m_selectedSection == -1)
        {
            // With nothing selected, all detail fields are blanked and the purchase button is
            // disabled, so onBuyPressed cannot run with -1 indexes.
            m_title.text = string.Empty;
            m_subtitle.text = string.Empty;
            m_smallDescription.text = string.Empty;
            m_descriptionA.text = string.Empty;
            m_descriptionB.text = string.Empty;
            m_descriptionC.text = string.Empty;
            m_purchaseButton.enabled = false;
            m_status.text = string.Empty;
            m_promoImageView.setImageDefault();

            m_whatYouGet.alpha = 0.0f;

            m_addToStashButton.alpha = 0.0f;

            m_refresh = false;

            return;
        }

        // Hidden by default, and only the non-consumable branch below can show it again.
        m_addToStashButton.alpha = 0.0f;

        // Lookup the store kit product.
        SKProduct product = null;
        product = m_productCollection.objectAtIndex(m_selectedSection).objectAtIndex(m_selectedRow);
        WQExpansionPack expansionpack = Store.defaultStore().getExpansionIDFromIdentifier(product.productIdentifier);
        WQExpansionPackTypes packType = Store.defaultStore().getExpansionPackType(expansionpack);

        // Selct the relevant data from the database.
        string safeIdentifier = product.productIdentifier == null ? null : product.productIdentifier.Replace("\"", "\"\"");
        // Double quotes in the identifier are doubled so it stays inside the quoted literal, so
        // a"b becomes a""b. Row 0 supplies the subtitle, three descriptions and the promo image id
        // in columns 0 to 4.
        SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT subtitle,description_a,description_b,description_c,promo_image_id FROM ExpansionPacks WHERE store_kit_token=\"%\"", safeIdentifier)));

        // Set it on the view
        m_title.text = NSString.stringWithFormat("% - %", product.localizedTitle, Localisation.GetLocalisedString(result.stringForColumnIndex(0, 0)));
        m_smallDescription.text = product.localizedDescription;
        // Line breaks in the localised descriptions are flattened to spaces so each one fits a
        // single label.
        m_descriptionA.text = Localisation.GetLocalisedString(result.stringForColumnIndex(0, 1)).Replace("\n", " ");
        m_descriptionB.text = Localisation.GetLocalisedString(result.stringForColumnIndex(0, 2)).Replace("\n", " ");
        m_descriptionC.text = Localisation.GetLocalisedString(result.stringForColumnIndex(0, 3)).Replace("\n", " ");

        m_whatYouGet.alpha = 1.0f;

        int promoimageid = result.intForColumnIndex(0, 4);
        m_promoImageView.setImageID(promoimageid);

        bool isConsumable = Store.defaultStore().isProductConsumableFromIdentifier(product.productIdentifier);

        bool adventureAvailable = Adventure.isActive() && Adventure.it().getIsLoaded();

        // A consumable can be bought only inside a loaded, non-tutorial adventure. Its title drops
        // the subtitle, and the what-you-get heading is hidden.
        if (isConsumable)
        {
            bool is_tutorial_dungeon = false;

            try
            {
                if (Adventure.isActive() && Adventure.it().getIsLoaded())
                {
                    NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
                    is_tutorial_dungeon = ((dungeonFolder.objectForKey("is_tutorial_dungeon"))).boolValue() == true;
                }
            }
            catch
            {
                //might be an old save!

            }

            if (Adventure.isActive() && Adventure.it().getIsLoaded() && !is_tutorial_dungeon)
            {

                m_status.text = Localisation.GetLocalisedString("LOC_AVAILABLE");
                m_status.textColor = UIColor.yellowColor;
                m_purchaseButton.enabled = true;
            }
            else
            {
                m_status.text = Localisation.GetLocalisedString("CANNOT_PURCHASE");
                m_status.textColor = UIColor.redColor;
                m_purchaseButton.enabled = false;
            }
            m_title.text = product.localizedTitle;
            m_whatYouGet.alpha = 0.0f;
        }
        else
        {
            // A non-consumable can be bought only until it is purchased, so an owned pack shows
            // the purchased text in green with the purchase button disabled.
            bool isPurchased = Store.defaultStore().isProductPurchasedFromIdentifier(product.productIdentifier);
            m_status.text = isPurchased ? Localisation.GetLocalisedString("LOC_PURCHASED") : Localisation.GetLocalisedString("LOC_AVAILABLE");
            m_status.textColor = isPurchased ? GlobalMembersMetaGameEnums.s_colourHighlightGreen : UIColor.yellowColor;
            m_purchaseButton.enabled = !isPurchased;

            // The stash button appears for owned item packs while an adventure is loaded, which
            // matches the check in onAddToStashPressed.
            if (isPurchased && packType == WQExpansionPackTypes.eWQExpansionPackTypeItem && adventureAvailable)
            {
                m_addToStashButton.alpha = 1.0f;
            }
        }

        // Cleared here and in the empty-selection branch, while the auto-selection path returns
        // with it set so the next frame fills in the details.
        m_refresh = false;
    }

    private string convertToCurrencywithLocale(string price, string locale)
    {
        return price;
    }

    /// <summary>
    /// Empties each section but keeps all five section arrays, so section indexes stay valid for
    /// the table and for refresh.
    /// </summary>
    private void clearProductCollection()
    {
        foreach (NSMutableArray<SKProduct> products in m_productCollection)
        {
            products.removeAllObjects();
        }
    }

    //StoreDelegate
    public void onProductDataReceived()
    {
        clearProductCollection();

        NSMutableArray products = Store.defaultStore().productArray();

        foreach (SKProduct product in products)
        {
            WQExpansionPack expansionpack = Store.defaultStore().getExpansionIDFromIdentifier(product.productIdentifier);
            WQExpansionPackTypes packType = Store.defaultStore().getExpansionPackType(expansionpack);
            // Pack types start at 1, so type 1 goes into section 0.
            NSMutableArray<SKProduct> section = m_productCollection.objectAtIndex((int)packType - 1);

            // Consumables are added only while an adventure is loaded, and every other product
            // goes into its type's section.
            if (Store.defaultStore().isProductConsumable(expansionpack))
            {
                bool inDungeon = Adventure.isActive() && Adventure.it().getIsLoaded();
                bool showConsumables = PlayerPrefs.GetInt("ConsEn", 0) == 8444;
                showConsumables = true;
                if (inDungeon && showConsumables)
                {
                    section.addObject(product);
                }
            }
            else
            {
                section.addObject(product);
            }
        }

        // Reloads before selecting so the table's rows match the rebuilt sections.
        m_tableView.reloadData();

        if (products.count() > 0)
        {
            NSIndexPath sectionAndRow = NSIndexPath.indexPathForRowinSection(0, 0);
            m_tableView.selectRowAtIndexPathanimatedscrollPosition(sectionAndRow, true, UITableViewScrollPosition.Bottom);
            m_selectedRow = 0; //we can safely assume this. We don't need to ask the table since its now formatted how we like it.
            m_refresh = true;
        }

        // Until a restore-check flag is stored for the current platform user, a restore runs right
        // after products load and the spinner stays up. Otherwise the wait ends here.
        if (SteamInterface.isInitialised && PlayerPrefs.GetInt("DLCRestoreCheck" + SteamInterface.SteamIDHashed, 0) == 0)
        {
            onRestorePurchasesPressed();
        }
        else
        {
            m_waitSpinner.alpha = 0.0f;
            m_actionLabel.text = Localisation.GetLocalisedString("LOC_CONNECTING");
            m_waitingForAppStore = false;
        }
    }

    public void onProductDataFailed()
    {
        clearProductCollection();
        m_tableView.reloadData();

        m_waitSpinner.alpha = 0.0f;
        m_actionLabel.text = Localisation.GetLocalisedString("LOC_CONNECTING");
        m_waitingForAppStore = false;
        // A failed product request closes the screen through the normal leave path.
        onLeavePressed();
    }

    public void onTransactionFinished()
    {
        m_waitSpinner.alpha = 0.0f;
        m_actionLabel.text = Localisation.GetLocalisedString("LOC_CONNECTING");
        m_waitingForAppStore = false;
        // Refreshes at once so the purchased status and the button states reflect the finished
        // transaction.
        refresh();
    }

    //UITableViewDataSource
    public int numberOfSectionsInTableView(UITableView tableView)
    {
        bool showConsumables = PlayerPrefs.GetInt("ConsEn", 0) == 8444;
        showConsumables = true;
        // Unless a loaded adventure and an active dungeon are both present, one section fewer is
        // reported, which hides the last of the five sections.
        if (!Adventure.isActive() || !Adventure.it().getIsLoaded() || !Dungeon.isActive() || !showConsumables)
        {
            return m_productCollection.count() - 1;
        }

        return m_productCollection.count();
    }

    public int tableViewnumberOfRowsInSection(UITableView tableView, int section)
    {
        return m_productCollection.objectAtIndex(section).count();
    }

    public UITableViewCell tableViewcellForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
    {
        // A dequeued cell is reused. Otherwise a fresh cell is loaded from the nib, taking the
        // last view the nib yields.
        IAPCell cell = (IAPCell)tableView.dequeueReusableCellWithIdentifier("IAPCell");
        int row = indexPath.row;
        int sec = indexPath.section;

        SKProduct product = m_productCollection.objectAtIndex(sec).objectAtIndex(row);

        if (cell == null)
        {
            NSArray cellnibs = NSBundle.mainBundle().loadNibNamedowneroptions("IAPCell", null, null);
            foreach (UIView ownview in cellnibs)
            {
                cell = (IAPCell)ownview;
            }
        }

        cell.setupForProduct(product);

        // Grows the outer list until the section index exists, then records the cell at its row so
        // refresh can rebind it later.
        while (sec >= cells.Count)
            cells.addObject(new NSMutableArray<IAPCell>());

        cells[sec].setObjectatIndexedSubscript(cell, row);

        cell.setBackgroundColor(UIColor.clearColor);

        return cell;
    }

    public UIView tableViewviewForHeaderInSection(UITableView tableView, int section)
    {
        // The header title comes from pack type section + 1, and only a freshly loaded header has
        // its title set.
        IAPHeaderCell cell = (IAPHeaderCell)tableView.dequeueReusableCellWithIdentifier("IAPHeaderCell");
        if (cell == null)
        {
            NSArray cellnibs = NSBundle.mainBundle().loadNibNamedowneroptions("IAPHeaderCell", null, null);
            foreach (UIView ownview in cellnibs)
            {
                cell = (IAPHeaderCell)ownview;
                cell.setHeader(Localisation.GetLocalisedString(Store.defaultStore().getExpansionTypeDisplayName((WQExpansionPackTypes)(section + 1))));
            }
        }

        cell.setBackgroundColor(UIColor.clearColor);

        return cell;
    }

    //UITableViewDelegate
    public float tableViewheightForRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
    {
        // Every row shares the height measured in show().
        return m_bodyHeight;
    }

    public float tableViewheightForHeaderInSection(UITableView tableView, int section)
    {
        return m_headerHeight;
    }

    public void tableViewdidSelectRowAtIndexPath(UITableView tableView, NSIndexPath indexPath)
    {
        // Selecting a row only records its indexes and leaves the detail update to gameUpdate.
        m_selectedSection = indexPath.section;
        m_selectedRow = indexPath.row;
        m_refresh = true;
    }

    public override void recalculateDepthCallback(ref int currentDepth)
    {
        // Puts the table panel one level above the overlay and the wait spinner two levels above,
        // so the spinner draws over the table, and currentDepth then advances by three.
        this.view.unityPanel.transform.FindChild("view/m_tableView").GetComponent<UIPanel>().depth = view.unityPanel.depth + 1;
        this.view.unityPanel.transform.FindChild("view/m_waitSpinner").GetComponent<UIPanel>().depth = view.unityPanel.depth + 2;

        currentDepth += 3;

    }
}
