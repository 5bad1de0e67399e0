/*
 * Wraps the StoreKit payment queue and product requests as a lazily created singleton that
 * registers itself as the transaction observer on creation. Product tokens and pack metadata come
 * from the ExpansionPacks and ExpansionPackTypes database tables. requestRefresh asks StoreKit for
 * every listed token and collects the returned products in m_productArray. Purchases and restores
 * come back through paymentQueueupdatedTransactions, which records receipts and grants content
 * through provideContent, then finishes each transaction. Ownership and receipts of
 * non-consumables are kept in an encrypted dictionary inside the "defaults" PlayerPrefs XML.
 * suppressUI and fullRestore are shared flags that decide which alerts appear.
 */
using System;
using UnityEngine;
using System.Text;
using ExtensionMethods;

public class Store : SKPaymentTransactionObserver, SKProductsRequestDelegate
{
        /// <summary>
        /// When true, store alerts are skipped; requestRefresh and requestPurchase clear it, and
        /// requestRestorePurchases sets it from its allowUI argument.
        /// </summary>
        public bool suppressUI;

        //---------------------------------------------------------------------------------------------------

        #region singleton interface
        //---------------------------------------------------------------------------------------------------
        public static bool unsavedConsumables = false;
        static Store s_defaultStore = null;
        //---------------------------------------------------------------------------------------------------
        public void setDelegate(StoreDelegate d)
        {
            delegateVar = d;
        }
        public static Store defaultStore()
        {
            // The first call creates, initialises and registers the instance as a payment-queue
            // observer, so transaction callbacks only arrive after something has called
            // defaultStore.
            if (s_defaultStore == null)
            {
                s_defaultStore = new Store().init();
                s_defaultStore.openStore();
            }
            return s_defaultStore;
        }
        //---------------------------------------------------------------------------------------------------
        #endregion
    NSMutableArray m_productArray;
    bool m_requestProductData;
    /// <summary>
    /// Loaded lazily from the "defaults" PlayerPrefs XML the first time provideContent or
    /// recordTransaction needs it, then reused.
    /// </summary>
    public NSMutableDictionary userDefaults;
    
    public StoreDelegate delegateVar;		// non-retained
    /// <summary>
    /// Marks a restore started through requestRestorePurchases, so the per-batch restore alert is
    /// skipped in favour of the alert shown when the restore finishes.
    /// </summary>
    bool fullRestore;
    public virtual NSMutableArray productArray()
    {
        return m_productArray;
    }
    //---------------------------------------------------------------------------------------------------
    static string escapeSqlString(string value)
    {
        // Doubles each double quote so the value fits inside the double-quoted literals of the
        // queries below: a"b becomes a""b. Null passes through unchanged.
        return value == null ? null : value.Replace("\"", "\"\"");
    }
    //---------------------------------------------------------------------------------------------------
    public virtual void requestRefresh()
    {
        suppressUI = false;
        // Sets the flag that refresh checks, so product data is only fetched on request.
        m_requestProductData = true;
        refresh();
    }
    //---------------------------------------------------------------------------------------------------
    public virtual void requestPurchase(/* weak */ SKProduct product)
    {
        suppressUI = false;

        SKProduct /* weak */ tproduct = product;

        SKPayment payment = SKPayment.paymentWithProduct(tproduct);
        // The outcome arrives later through paymentQueueupdatedTransactions, not through a return
        // value.
        SKPaymentQueue.defaultQueue().addPayment(payment);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual void requestRestorePurchases(bool allowUI = true)
    {
        suppressUI = !allowUI;

        SKPaymentQueue.defaultQueue().restoreCompletedTransactions();
        // Set after the request is queued; the restored transactions arrive later, in
        // paymentQueueupdatedTransactions.
        fullRestore = true;
    }
    //---------------------------------------------------------------------------------------------------
    public virtual void openStore()
    {
        // Pairs with closeStore; defaultStore calls this once when it creates the instance.
        SKPaymentQueue.defaultQueue().addTransactionObserver(this);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual void closeStore()
    {
        SKPaymentQueue.defaultQueue().removeTransactionObserver(this);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual uint getGameVersionForProduct(string productIdentifier)
    {
        string tquery = NSString.stringWithFormat("SELECT added_in_update FROM ExpansionPacks WHERE store_kit_token=\"%\"", escapeSqlString(productIdentifier));
        SQLResult tresult = new SQLResult(Database.it().queryDatabase(tquery));
        // Returns the version only when exactly one row matches; zero rows and several rows both
        // give 0.
        if (tresult.getRowCount() == 1)
        {
            return (uint)tresult.intForColumnIndex(0, 0);
        }
        return 0;
    }
    //---------------------------------------------------------------------------------------------------
    public virtual void provideContent(string productIdentifier)
    {
        int goldAmount = 0;
        if (productIdentifier.StartsWith("gold"))
        {
            // For ids beginning with "gold", the rest of the id is read as the amount: "gold250"
            // gives 250, and a non-numeric tail leaves 0. The id is then replaced with one fixed
            // pack token, so the database lookups below resolve to that pack.
            int.TryParse(productIdentifier.Substring(4), out goldAmount);
            productIdentifier = "uk.co.evmemex.wq.goldpacka";
        }

        int difficulty = (int)(Adventure.isActive() ? Adventure.it().getDifficulty() : eDifficulty.DIFFICULTY_INVALID);
        NSMutableDictionary tdictionary = NSMutableDictionary.dictionaryWithObjectsAndKeys(new object[]{productIdentifier, "Product ID", difficulty, "Difficulty", null});

        WQExpansionPack tenumValue = Store.defaultStore().getExpansionIDFromIdentifier(productIdentifier);
        WQExpansionPackTypes tpackType = Store.defaultStore().getExpansionPackType(tenumValue);

        // Unknown ids map to eWQExpansionPackCategory, and that pack is excluded from the
        // ownership record by the comparison below.
        bool isConsumable = isProductConsumable(tenumValue);
        // Content is only granted into a loaded adventure; otherwise the cases below grant
        // nothing, while the caller still finishes the transaction.
        bool canTransaction = Adventure.isActive() && Adventure.it().getIsLoaded();

        // Append to the purchased product to the app_status dict.
        if (!isConsumable && tenumValue > WQExpansionPack.eWQExpansionPackCategory)
        {
            if (userDefaults == null)
            {
                userDefaults = new NSMutableDictionary();
                userDefaults.loadFromXml(PlayerPrefs.GetString("defaults"));
            }

            NSDictionary tdictionary2 = new NSDictionary();
            if (userDefaults.ContainsKey("app_status" + SteamInterface.SteamIDHashed))
            {
                // The app_status entry is keyed by the hashed ID and decrypted with a key string
                // joined with SteamInterface.SteamID; with no entry yet, it starts as an empty
                // dictionary.
                tdictionary2.loadFromXml(FileLoader.Decrypt(userDefaults.objectForKey("app_status" + SteamInterface.SteamIDHashed).stringValue(), "ENCRYPTION_KEY_PLACEHOLDER" + SteamInterface.SteamID));
            }
            // Copied to a mutable dictionary so the purchased id can be added, then the whole
            // dictionary is re-encrypted and written back to PlayerPrefs.
            NSMutableDictionary tdictionary3 = tdictionary2.copyMutableDeep();

            tdictionary3.setObjectforKey(true, productIdentifier);

            userDefaults.setObjectforKey(FileLoader.Encrypt(tdictionary3.toXmlString(), "ENCRYPTION_KEY_PLACEHOLDER" + SteamInterface.SteamID), "app_status" + SteamInterface.SteamIDHashed);

            PlayerPrefs.SetString("defaults", userDefaults.toXmlString());
        }

        switch (tpackType)
        {
            case WQExpansionPackTypes.eWQExpansionPackTypeConsumable:
                bool isMagic = false;
                int amount = 0;

                // Packs A, B and C index 0, 1 and 2 of the gold or magic tables; any other pack
                // leaves the amount at 0 and counts as gold.
                switch (tenumValue)
                {
                    case WQExpansionPack.eWQExpansionPackGoldA: 
                        amount = GlobalMembersStore.s_goldAmounts[0];
                        isMagic = false;
                        break;
                    case WQExpansionPack.eWQExpansionPackGoldB: 
                        amount = GlobalMembersStore.s_goldAmounts[1];
                        isMagic = false;
                        break;
                    case WQExpansionPack.eWQExpansionPackGoldC: 
                        amount = GlobalMembersStore.s_goldAmounts[2];
                        isMagic = false;
                        break;
                    case WQExpansionPack.eWQExpansionPackMagicA: 
                        amount = GlobalMembersStore.s_magicAmounts[0];
                        isMagic = true;
                        break;
                    case WQExpansionPack.eWQExpansionPackMagicB: 
                        amount = GlobalMembersStore.s_magicAmounts[1];
                        isMagic = true;
                        break;
                    case WQExpansionPack.eWQExpansionPackMagicC: 
                        amount = GlobalMembersStore.s_magicAmounts[2];
                        isMagic = true;
                        break;
                    default:
                        break;
                }

                // A gold id that carried its own amount overrides the table value, so "gold250"
                // grants 250 whatever the table holds for that pack.
                if (goldAmount != 0)
                {
                    amount = goldAmount;
                }

                if (canTransaction)
                {
                    if (isMagic)
                    {
                        Adventure.it().getParty().getWallet().addMagic(amount);
                        UIAlertView tdialog = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), NSString.stringWithFormat("% %i %", Localisation.GetLocalisedString("YOU_HAVE_RECEIVED"), amount, Localisation.GetLocalisedString("LOC_MAGIC_LOWER")), this, Localisation.GetLocalisedString("LOC_OK"), null);
                        tdialog.show();
                        // Magic points have their own save call, made in addition to the game save
                        // below.
                        SaveGameManager.it().saveMagicPoints();
                    }
                    else
                    {
                        Adventure.it().getParty().getWallet().addGold(amount);
                        UIAlertView tdialog = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), NSString.stringWithFormat("% %i %", Localisation.GetLocalisedString("YOU_HAVE_RECEIVED"), amount, Localisation.GetLocalisedString("LOC_GOLD_LOWER")), this, Localisation.GetLocalisedString("LOC_OK"), null);
                        tdialog.show();
                    }


                    // Outside a dungeon the game is saved at once, after clearing the new-save
                    // flag; inside one, unsavedConsumables is set instead.
                    if (!Dungeon.isActive())
                    {
                        if (Adventure.isActive())
                        {
                            Adventure.it().SetIsNewSave(false);
                        }
                        SaveGameManager.it().saveGame();
                    }
                    else
                    {
                        unsavedConsumables = true;
                    }
                }
                break;
            // Hero packs: expansion_info holds the warrior type as a number. Nothing happens if it
            // is missing or invalid, or if the party already has that warrior.
            case WQExpansionPackTypes.eWQExpansionPackCategoryFirst:
                if (!canTransaction)
                {
                    break;
                }
            {
                Party tparty = Adventure.it().getParty();
                string tidentifier = Store.defaultStore().getExpansionInfo(tenumValue);
                if (tidentifier == null)
                {
                    break;
                }
                WQWarriorType twarriorType = (WQWarriorType)tidentifier.intValue();
                if (twarriorType == WQWarriorType.EWT_INVALID)
                {
                    break;
                }

                Unit tunit = tparty.getWarriorUnitFromAdventure(twarriorType);
                if (tunit == null)
                {
                    // Looks up the hero type's csID to build the new unit's dictionary.
                    SQLResult tresult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT csID FROM HeroTypes WHERE id=%i", twarriorType)));
                    NSMutableDictionary tdictionary1 = new NSMutableDictionary();
                    GlobalMembersWarriorHelper.CreateWarriorUnitDictionary(tdictionary1, null, twarriorType, tresult.intForColumnIndex(0, 0));

                    tunit = new Unit(tdictionary1);
                    tdictionary1.release();

                    Adventure.it().getParty().addWarriorUnit(twarriorType, tunit);
                    GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities(tunit);
                    // The unit joins the party and gets its starting items in any case, but it is
                    // only equipped and the game saved outside a dungeon.
                    if (!Dungeon.isActive())
                    {
                        tunit.equipEntireInventory();
                        SaveGameManager.it().saveGame();
                    }

                }
            }
                break;
            case WQExpansionPackTypes.eWQExpansionPackTypeItem:
                if (!canTransaction)
                {
                    break;
                }
            {

                // Item packs: expansion_info holds the item ID. The item is skipped if the party
                // already owns it, and a full stash shows an alert instead of adding the item.
                string tidentifier = Store.defaultStore().getExpansionInfo(tenumValue);

                if (tidentifier == null)
                {
                    break;
                }

                int itemID = tidentifier.intValue();

                Party tparty = Adventure.it().getParty();

                bool contains = tparty.doesPartyOwnItemID(itemID);

                if (contains)
                {
                    break;
                }

                bool stashFull = tparty.getStash().getFreeSlots() < 1;

                if (stashFull)
                {
                    UIAlertView tdialog = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), Localisation.GetLocalisedString("NO_ROOM_IN_STASH_FOR_ITEM_PACK"), this, Localisation.GetLocalisedString("LOC_OK"), null);
                    tdialog.show();
                }
                else
                {

                    // -1 is passed as the second ItemInstance argument; the game is saved only
                    // outside a dungeon.
                    tparty.getStash().addItem(new ItemInstance(itemID, -1));
                    if (!Dungeon.isActive())
                    {
                        SaveGameManager.it().saveGame();
                    }
                }
            }
                break;
            case WQExpansionPackTypes.eWQExpansionPackTypeEnemy:
                break;
            default:
                break;
        }

    }
    //---------------------------------------------------------------------------------------------------

    public virtual string getIdentifierFromExpansionID(WQExpansionPack expansion)
    {
        SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT store_kit_token FROM ExpansionPacks WHERE id=%i", expansion)));
        if (result.getRowCount() < 1)
        {
            return null;
        }
        return result.stringForColumnIndex(0, 0);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual bool isProductPurchased(WQExpansionPack expansion)
    {
        return true; //everything is now free!
    }
    //---------------------------------------------------------------------------------------------------
    public virtual bool isProductConsumable(WQExpansionPack expansion)
    {
        SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT is_consumable FROM ExpansionPackTypes JOIN ExpansionPacks ON ExpansionPacks.expansion_type_id=ExpansionPackTypes.id WHERE ExpansionPacks.id=%i", expansion)));
        // Logs when the pack does not match exactly one row, but still answers from the first row
        // when several match.
        if (result.getRowCount() != 1)
        {
            Debug.LogError("possible missing expansion pack id: " + expansion);
        }

        if (result.getRowCount() < 1)
        {
            return false;
        }
        bool answer = result.intForColumnIndex(0, 0) != 0;
        return answer;
    }
    //---------------------------------------------------------------------------------------------------
    public virtual string getDisplayString(WQExpansionPack expansion)
    {
        SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT basic_description FROM ExpansionPacks WHERE id=%i", expansion)));
        if (result.getRowCount() < 1)
        {
            return null;
        }
        return result.stringForColumnIndex(0, 0);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual WQExpansionPackTypes getExpansionPackType(WQExpansionPack expansion)
    {
        SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT expansion_type_id FROM ExpansionPacks WHERE id=%i", expansion)));
        if (result.getRowCount() < 1)
        {
            // Fallback type that matches no case in provideContent, so an unknown pack grants
            // nothing there.
            return WQExpansionPackTypes.eWQExpansionPackTypeCategory; //should never happen..
        }

        return (WQExpansionPackTypes)result.intForColumnIndex(0, 0);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual string getExpansionInfo(WQExpansionPack expansion)
    {
        SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT expansion_info FROM ExpansionPacks WHERE id=%i", expansion)));
        if (result.getRowCount() < 1)
        {
            return null;
        }

        return result.stringForColumnIndex(0, 0);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual WQExpansionPack getExpansionIDFromIdentifier(string productIdentifier)
    {
        SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT id FROM ExpansionPacks WHERE store_kit_token=\"%\"", escapeSqlString(productIdentifier))));

        if (result.getRowCount() < 1)
        {
            return WQExpansionPack.eWQExpansionPackCategory; //should never happen
        }

        return (WQExpansionPack)result.intForColumnIndex(0, 0);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual bool isProductPurchasedFromIdentifier(string productIdentifier)
    {
        return true; //everything is now free!
    }
    //---------------------------------------------------------------------------------------------------
    public virtual bool isProductConsumableFromIdentifier(string productIdentifier)
    {
        // Gold ids are treated as consumable without a database lookup, since their suffix makes
        // them differ from the stored tokens.
        if (productIdentifier.StartsWith("gold"))
        {
            return true;
        }
        WQExpansionPack expansion = getExpansionIDFromIdentifier(productIdentifier);
        return isProductConsumable(expansion);
    }
    //---------------------------------------------------------------------------------------------------
    public virtual string getExpansionTypeDisplayName(WQExpansionPackTypes expansionType)
    {
        SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT display_name FROM ExpansionPackTypes WHERE id=%i", expansionType)));
        if (result.getRowCount() < 1)
        {
            return null;
        }

        return result.stringForColumnIndex(0, 0);
    }
    //---------------------------------------------------------------------------------------------------

    #region singleton implementation
    //---------------------------------------------------------------------------------------------------
    void dealloc()
    {
        delegateVar = null;

        m_productArray.release();
    }
    //---------------------------------------------------------------------------------------------------
    Store init()
    {
        // Creates the empty product array that requestProductData and the response handler rely
        // on.
        if (this != null)
        {
            m_productArray = new NSMutableArray();
            m_requestProductData = false;

            suppressUI = false;
            delegateVar = null;
        }
        return this;
    }
    //---------------------------------------------------------------------------------------------------
    void refresh()
    {
        if (!SKPaymentQueue.canMakePayments())
        {
            // When payments are disabled, an alert is shown and m_requestProductData stays set, so
            // the next refresh tries again.
            UIAlertView tdialog = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), Localisation.GetLocalisedString("PURCHASES_DISABLED"), this, "OK", null);
            tdialog.show();
            return;
        }
        if (m_requestProductData)
        {
            requestProductData();
            m_requestProductData = false;
            return;
        }
    }
    //---------------------------------------------------------------------------------------------------
    void requestProductData()
    {
        // Cleared before the asynchronous request, so the array holds only products from the
        // latest response.
        m_productArray.removeAllObjects();

        SQLResult result = new SQLResult(Database.it().queryDatabase("SELECT * FROM ExpansionPacks"));

        NSMutableArray tarray = new NSMutableArray();

        for (int i = 0; i < result.getRowCount(); ++i)
        {
            // Every row's store_kit_token is requested; StoreKit returns products only for the
            // tokens it recognises.
            tarray.addObject(result.stringForColumn(i, "store_kit_token"));
        }

        SKProductsRequest trequest = new SKProductsRequest().initWithProductIdentifiers(tarray);

        // The result arrives through productsRequestdidReceiveResponse or requestdidFailWithError.
        trequest.delegateVar = this;
        trequest.start();
    }
    //---------------------------------------------------------------------------------------------------
    #endregion

    #region SKProductsRequestDelegate implementation
    public void productsRequestdidReceiveResponse(SKProductsRequest request, SKProductsResponse response)
    {
        NSArray objs = response.products;

        foreach (SKProduct product in objs)
        {
            m_productArray.addObject(product);
        }

        if (delegateVar != null)
        {
            // Notified after the array is filled, so the delegate can read productArray right
            // away.
            delegateVar.onProductDataReceived();
        }
    }

    //---------------------------------------------------------------------------------------------------
    public void requestdidFailWithError(SKRequest request, int error)
    {
        if (!suppressUI)
        {
            UIAlertView tdialog = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), Localisation.GetLocalisedString("APP_STORE_UNAVAILABLE"), this, "OK", null);
            tdialog.show();
        }

        if (delegateVar != null)
        {
            delegateVar.onProductDataFailed();
        }
    }
    //---------------------------------------------------------------------------------------------------
    #endregion

    #region SKPaymentTransactionObserver implementation
    public void paymentQueueupdatedTransactions(SKPaymentQueue queue, NSArray<SKPaymentTransaction> transactions)
    {
        bool restored = false;
        bool failed = false;

        foreach (SKPaymentTransaction transaction in transactions)
        {
            switch (transaction.transactionState)
            {
                // Each state is handled per transaction; states not listed here, such as one still
                // in progress, are left in the queue.
                case SKPaymentTransactionState.Purchased: 
                    completeTransaction(transaction);
                    break;
                case SKPaymentTransactionState.Failed: 
                    failed = true;
                    failedTransaction(transaction);
                    break;
                case SKPaymentTransactionState.Cancelled:
                    SKPaymentQueue.defaultQueue().finishTransaction(transaction);
                    break;
                case SKPaymentTransactionState.Restored: 
                    restored = true;
                    restoreTransaction(transaction);
                    break;
                default: 
                    break;
            }
        }

        // The restore alert is shown only for unsuppressed, restore-only batches outside a full
        // restore, and only if the overlay alert component exists and is not showing.
        if (!suppressUI && restored && !failed && !fullRestore)
        {
            OverlayUIAlertView tdialog2 = (OverlayUIAlertView)OverlayManager.it().getComponent(OverlayComponentType.eOverlayUIAlertView);
            if (tdialog2 != null && !tdialog2.isDisplaying())
            {
                UIAlertView tdialog = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), Localisation.GetLocalisedString("RESTORE_PURCHASES_COMPLETED"), null, Localisation.GetLocalisedString("LOC_OK"), null);
                tdialog.show();
            }
        }
        if (delegateVar != null)
        {
            delegateVar.onTransactionFinished();
        }

        // Cleared after every batch, so only the first batch of a full restore skips the alert.
        fullRestore = false;
    }
    //---------------------------------------------------------------------------------------------------
    void completeTransaction(SKPaymentTransaction transaction)
    {
        // Recording happens before content is granted, and the transaction is finished only after
        // both steps.
        recordTransaction(transaction);
        provideContent(transaction.payment.productIdentifier);
        SKPaymentQueue.defaultQueue().finishTransaction(transaction);
    }
    //---------------------------------------------------------------------------------------------------
    void failedTransaction(SKPaymentTransaction transaction)
    {
        if (!suppressUI)
        {
            string error = Localisation.GetLocalisedString("TRANSACTION_CANCELLED");
            // The transaction's own error text is preferred; the localised cancellation text is
            // the fallback for a null or empty message.
            if (!string.IsNullOrEmpty(transaction.errorMessage))
            {
                error = transaction.errorMessage;
            }

            UIAlertView tdialog = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), error, this, "OK", null);
            tdialog.show();
        }

        SKPaymentQueue.defaultQueue().finishTransaction(transaction);
    }
    //---------------------------------------------------------------------------------------------------
    void restoreTransaction(SKPaymentTransaction transaction)
    {
        // The receipt comes from the original purchase, while content is still granted for the
        // restored payment's product.
        recordTransaction(transaction.originalTransaction);
        provideContent(transaction.payment.productIdentifier);

        SKPaymentQueue.defaultQueue().finishTransaction(transaction);
    }
    //---------------------------------------------------------------------------------------------------
    void recordTransaction(SKPaymentTransaction transaction)
    {
        string prodId = transaction.payment.productIdentifier;
        // Consumables are never recorded, and neither is a transaction without a receipt.
        if (isProductConsumableFromIdentifier(prodId))
        {
            return;
        }
        if (transaction.transactionReceipt != null)
        {
            if (userDefaults == null)
            {
                userDefaults = new NSMutableDictionary();
                userDefaults.loadFromXml(PlayerPrefs.GetString("defaults"));
            }

            NSDictionary temp = new NSDictionary();
            if (userDefaults.ContainsKey("app_status" + SteamInterface.SteamIDHashed))
            {
                temp.loadFromXml(FileLoader.Decrypt(userDefaults.objectForKey("app_status" + SteamInterface.SteamIDHashed).stringValue(), "ENCRYPTION_KEY_PLACEHOLDER" + SteamInterface.SteamID));
            }
            NSMutableDictionary tostore = temp.copyMutableDeep();

            // Stored under "receipt_" plus the product id, in the same encrypted app_status
            // dictionary that provideContent updates.
            tostore.setObjectforKey(transaction.transactionReceipt, NSString.stringWithFormat("receipt_%", transaction.payment.productIdentifier));

            userDefaults.setObjectforKey(FileLoader.Encrypt(tostore.toXmlString(), "ENCRYPTION_KEY_PLACEHOLDER" + SteamInterface.SteamID), "app_status" + SteamInterface.SteamIDHashed);

            PlayerPrefs.SetString("defaults", userDefaults.toXmlString());

            tostore.release();
        }
    }
    //---------------------------------------------------------------------------------------------------
    #endregion

    public void paymentQueueRestoreCompletedTransactionsFinished(SKPaymentQueue queue)
    {
        // Ends a restore started by requestRestorePurchases: shows the completion alert unless
        // suppressed, notifies the delegate and clears fullRestore.
        if (!suppressUI)
        {
            UIAlertView tdialog = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), Localisation.GetLocalisedString("RESTORE_PURCHASES_COMPLETED"), null, Localisation.GetLocalisedString("LOC_OK"), null);
            tdialog.show();
        }
        if (delegateVar != null)
        {
            delegateVar.onTransactionFinished();
        }

        fullRestore = false;
    }

    public void paymentQueuerestoreCompletedTransactionsFailedWithError(SKPaymentQueue queue, string localizedErrorMessage)
    {
        if (!suppressUI)
        {
            // Shows the error text StoreKit supplied; the delegate is notified and fullRestore is
            // cleared just as on success.
            UIAlertView tdialog = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), localizedErrorMessage, null, Localisation.GetLocalisedString("LOC_OK"), null);
            tdialog.show();
        }
        if (delegateVar != null)
        {
            delegateVar.onTransactionFinished();
        }

        fullRestore = false;
    }

    public void paymentQueueremovedTransactions(SKPaymentQueue queue, NSArray transactions)
    {
    }
}
