/*
 * Sells three fixed gold packs, one per button, through the shared store. show() makes this object
 * the store delegate and requests products, and onProductDataReceived orders them into m_products,
 * puts each price on its button and fades out the connecting view. Pressing a button requests the
 * product at that button's tag index, and transactionInProgress blocks further requests until a
 * store callback or hideScreen clears it. While m_displaying is true, gameUpdate keeps the overlay
 * shown, and hideScreen, a finished transaction or a failed product request clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ELROREL;

public class OverlayBuyGold : OverlayComponent, StoreDelegate
{
    private UIView m_connectingView;
    private ELROREL.UIButton m_button1;
    private ELROREL.UIButton m_button2;
    private ELROREL.UIButton m_button3;
    private ELROREL.UILabel m_label1;
    private ELROREL.UILabel m_label2;
    private ELROREL.UILabel m_label3;

    private UITextField m_redeemCodeField;
    private ELROREL.UIButton m_redeemButton;
    private WQImageView m_redeemBackground;

    /// <summary>
    /// Indexes 0 to 2 hold the first to third gold pack, matching the labels and the buttons.
    /// </summary>
    private NSMutableArray<SKProduct> m_products;
    private bool m_displaying;
    /// <summary>
    /// Set while a purchase or redeem is pending, so repeated presses send nothing.
    /// </summary>
    private bool transactionInProgress;


    public OverlayBuyGold()
    {
    }

    public virtual void showScreen()
    {
        transactionInProgress = false;

        m_displaying = true;
    }



    public virtual void hideScreen()
    {
        transactionInProgress = false;
        m_displaying = false;
    }

    public void onRedeem()
    {
        transactionInProgress = true;
        SKPaymentQueue.defaultQueue().useRedeemCode(m_redeemCodeField.text.Trim());
    }

    public virtual void onCancelPressed(object sender)
    {
        hideScreen();
    }

    public virtual void onTransactionPressed(object sender)
    {
        // Fewer than three products means the store list did not load fully, so an alert is shown
        // instead of buying.
        if (m_products.count() < 3)
        {
            UIAlertView products_error = new UIAlertView().initWithTitlemessagedelegatecancelButtonTitleotherButtonTitles(Localisation.GetLocalisedString("TITLE_STORE"), Localisation.GetLocalisedString("APP_STORE_UNAVAILABLE"), this, "OK", null);
            products_error.show();
            return;
        }

        if (!transactionInProgress)
        {
            // The button's tag picks the product, so it must be 0, 1 or 2 to index m_products.
            ELROREL.UIButton button = (ELROREL.UIButton)sender;
            Store.defaultStore().requestPurchase(m_products.objectAtIndex(button.tag));
            transactionInProgress = true;
        }
    }

    void dealloc()
    {

        m_connectingView.release();

        m_button1.release();
        m_button2.release();
        m_button3.release();

        m_label1.release();
        m_label2.release();
        m_label3.release();

        m_products.release();

        base.dealloc();
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        base.initWithViewofType(view, theType);

        name = "Buy Gold";

        showAnimation = OverlayAnimation.eOverlayAnimationFade;
        hideAnimation = OverlayAnimation.eOverlayAnimationFade;

        showAnimationDuration = 0.3f;
        hideAnimationDuration = 0.3f;

        // Centres the overlay in the core view using half the size difference on each axis.
        targetTransform = new Vector2(
            (m_coreView.bounds.size.width - this.view.bounds.size.width) / 2.0f,
            (m_coreView.bounds.size.height - this.view.bounds.size.height) / 2.0f);

        m_products = new NSMutableArray<SKProduct>();

        // Wraps the redeem input widget found under the nested view in the scene.
        m_redeemCodeField = new UITextField(this.view.unityPanel.transform.FindChild("view/view/m_redeemCodeField").GetComponent<UIInput>());

        return this;
    }

    public override void show()
    {
        base.show();

        Store.defaultStore().setDelegate(this);
        Store.defaultStore().requestRefresh();

        // Gold amounts are shown straight away, and prices fill in on the buttons once products
        // load.
        m_label1.text = GlobalMembersStringHelper.commaFormattedString(GlobalMembersStore.s_goldAmounts[0]);
        m_label2.text = GlobalMembersStringHelper.commaFormattedString(GlobalMembersStore.s_goldAmounts[1]);
        m_label3.text = GlobalMembersStringHelper.commaFormattedString(GlobalMembersStore.s_goldAmounts[2]);
    }

    public override void hide()
    {
        base.hide();

        Store.defaultStore().setDelegate(null);
    }

    public override void gameUpdate(float timeStep)
    {
        if (!m_displaying)
        {
            return;
        }
        // Escape or joystick button 1 cancels only while the first button can be clicked, so the
        // key does nothing when that button is hidden or covered.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
        {
            if (m_button1.IsVisibleAndClickable())
                onCancelPressed(null);
        }

        // Re-shown every frame until m_displaying is cleared.
        OverlayManager.it().showComponent(OverlayComponentType.eOverlayBuyGold);
    }

    private string convertToCurrencywithLocale(String price, String locale)
    {
        return price;
    }

    public void onProductDataReceived()
    {
        m_products.removeAllObjects();
        NSMutableArray products = Store.defaultStore().productArray();

        List < SKProduct > prods_outofNS = new List<SKProduct>();

        foreach (SKProduct product in products)
        {
            prods_outofNS.Add(product);
        }

        // Sorting by identifier puts the three packs in order, so each insert at index 0, then 1,
        // then 2 lands at the end of the growing list.
        prods_outofNS.Sort(delegate (SKProduct a, SKProduct b) { return a.productIdentifier.CompareTo(b.productIdentifier); });

        foreach (SKProduct product in prods_outofNS)
        {
            if (product.productIdentifier.Equals("uk.co.evmemex.wq.goldpacka"))
            {
                m_products.insertObjectatIndex(product, 0);
            }

            if (product.productIdentifier.Equals("uk.co.evmemex.wq.goldpackb"))
            {
                m_products.insertObjectatIndex(product, 1);

            }

            if (product.productIdentifier.Equals("uk.co.evmemex.wq.goldpackc"))
            {
                m_products.insertObjectatIndex(product, 2);

            }
        }

        // Prices are put on the buttons only when all three packs were found, and the same text is
        // used for the normal and highlighted states.
        if (m_products.count() == 3)
        {
            SKProduct product1 = m_products.objectAtIndex(0);
            SKProduct product2 = m_products.objectAtIndex(1);
            SKProduct product3 = m_products.objectAtIndex(2);

            m_button1.setTitleforState(convertToCurrencywithLocale(product1.price, product1.priceLocale), UIControlState.Normal);
            m_button1.setTitleforState(convertToCurrencywithLocale(product1.price, product1.priceLocale), UIControlState.Highlighted);

            m_button2.setTitleforState(convertToCurrencywithLocale(product2.price, product2.priceLocale), UIControlState.Normal);
            m_button2.setTitleforState(convertToCurrencywithLocale(product2.price, product2.priceLocale), UIControlState.Highlighted);

            m_button3.setTitleforState(convertToCurrencywithLocale(product3.price, product3.priceLocale), UIControlState.Normal);
            m_button3.setTitleforState(convertToCurrencywithLocale(product3.price, product3.priceLocale), UIControlState.Highlighted);
        }

        {
            // The connecting view fades out over half a second whether or not all three packs were
            // found.
            UIView.AnimationFunction anim = () =>
            {
                m_connectingView.alpha = 0.0f;
            };

            UIView.animateWithDurationanimations(0.5f, anim);
        }
    }

    public void onProductDataFailed()
    {
        // Ends the pending state and stops gameUpdate from re-showing the overlay.
        transactionInProgress = false;
        m_displaying = false;
    }

    public void onTransactionFinished()
    {
        // A finished transaction likewise clears the pending flag and lets the overlay close.
        transactionInProgress = false;
        m_displaying = false;
    }
}
