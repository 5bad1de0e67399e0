/*
 * Builds a two-sided item card: one face shows gameplay details, the other shows roleplay text,
 * and either can be flipped into view. initItemCard loads a nib named after the runtime type. It
 * gives each face's description dragger key-navigation colouring, key scrolling, a long press and
 * a scroll-done callback, all of which lead to onFlipPressed, and it preloads three quality
 * backgrounds. setItem fills both faces from an ItemInstance and its template, resets both scroll
 * positions and then shows the gameplay face; a null item goes to clearCard instead.
 * m_onGameplaySide and initialFlipDone are shared by clearCard, flipToGameplaySide and
 * onFlipPressed, so the first flip after a clear always runs.
 */
using UnityEngine;

public class WQItemCardController : UIViewController
{
    public virtual WQItemCardController initItemCard()
    {
        // The nib name comes from the runtime type, so a subclass loads a nib named after itself;
        // AssetManager resolves the path and the extension is stripped before the nib is loaded.
        var nibName = GetType().Name;
        var viewFile = AssetManager.getFilePath( NSString.stringWithFormat("%s", nibName), "nib" );
        var fileName = System.IO.Path.GetFileNameWithoutExtension(viewFile);
        this.initWithNibNamebundle(fileName, null);

        if(this != null)
        {
            // Each face's dragger is marked dirty before components are attached to its Unity
            // widget.
            m_itemDescriptionDragger.flagWidgetsDirty();
            m_rpItemDescriptionDragger.flagWidgetsDirty();
			// Each dragger's KeyNavColourChange targets the background image of the same face, so
			// the gameplay and roleplay sides each recolour their own background.
			m_itemDescriptionDragger.unityWidget.gameObject.AddComponent<KeyNavColourChange>().changeableObject = m_backgroundImage.unityWidget.gameObject;
            m_rpItemDescriptionDragger.unityWidget.gameObject.AddComponent<KeyNavColourChange>().changeableObject = m_rpBackgroundImage.unityWidget.gameObject;
			m_itemDescriptionDragger.unityWidget.gameObject.AddComponent<ScrollViewKeyControls>();
			m_rpItemDescriptionDragger.unityWidget.gameObject.AddComponent<ScrollViewKeyControls>();
			
			// A 0.5 s long press on either dragger calls onFlipPressed with the gesture, and the
			// key scroll-done callback calls it with null; onFlipPressed never reads its argument,
			// so both routes behave the same.
			var gestureRecogniser = new UILongPressGestureRecognizer().initWithTargetaction(this, new UILongPressGestureRecognizer.ActionDelegate(onFlipPressed));
			gestureRecogniser.minimumPressDuration = 0.5f;
			m_itemDescriptionDragger.addGestureRecognizer(gestureRecogniser);
			m_itemDescriptionDragger.unityWidget.GetComponent<ScrollViewKeyControls>().scrollDoneCallback = delegate { 
				onFlipPressed(null); };
			var rpGestureRecogniser = new UILongPressGestureRecognizer().initWithTargetaction(this, new UILongPressGestureRecognizer.ActionDelegate(onFlipPressed));
			rpGestureRecogniser.minimumPressDuration = 0.5f;
			m_rpItemDescriptionDragger.addGestureRecognizer(rpGestureRecogniser);
			m_rpItemDescriptionDragger.unityWidget.GetComponent<ScrollViewKeyControls>().scrollDoneCallback = delegate { 
				onFlipPressed(null); };

            // do gesture recognisers in viewDidLoad

            m_onGameplaySide = true;
            // The card starts with no item, no warriorType, gold value rather than sell value, and
            // the gameplay face as the current side.
            item = null;
            showSellValue = false;
            warriorType = WQWarriorType.eWQWarriorNone;
            
            // The three backgrounds are stored in order green, blue, orange; setItem indexes them
            // by item quality minus one.
            var asset = new AssetInit(eAssetType.eAssetTypeUIImage);
            asset.setFilename("ItemCard_Green");
            asset.setExtension("png");
            m_backgroundImages[0] = AssetManager.it().getAsset(asset);
            
            asset = new AssetInit(eAssetType.eAssetTypeUIImage);
            asset.setFilename("ItemCard_Blue");
            asset.setExtension("png");
            m_backgroundImages[1] = AssetManager.it().getAsset(asset);
            
            asset = new AssetInit(eAssetType.eAssetTypeUIImage);
            asset.setFilename("ItemCard_Orange");
            asset.setExtension("png");
            m_backgroundImages[2] = AssetManager.it().getAsset(asset);
        }
        
        return this;
    }
    
    public virtual void clearCard()
    {
        // Text is blanked and the gold icon is hidden by alpha, and setItem sets it back to 1.
        // Resetting initialFlipDone makes the next flipToGameplaySide call run even if the side
        // does not change.
        m_itemName.text = string.Empty;
        m_itemDescription.text = string.Empty;
        m_itemEquipType.text = string.Empty;
        m_itemGoldAmount.text = string.Empty;
        m_rpItemDescription.text = string.Empty;
        m_goldIcon.alpha = 0.0f;
        m_itemIcon.setForItemInstance(null);
        initialFlipDone = false;
    }
    
    public virtual void flipToGameplaySide(bool toGameplay)
    {
        // The flip runs only when the requested side differs or no flip has been done since the
        // last clear. Example: on the gameplay side with initialFlipDone true,
        // flipToGameplaySide(true) does nothing.
        if (toGameplay != m_onGameplaySide || !initialFlipDone)
        {
            initialFlipDone = true;
            m_onGameplaySide = toGameplay;
            
            if (toGameplay)
            {
                // If the outgoing face is attached, a 0.6 s flip-from-right transition runs, and
                // its completion hides the outgoing face by alpha and refreshes the incoming
                // face's scroll bars. Otherwise the target face is added directly with no
                // animation, but only if it is not already in the hierarchy.
                if (m_roleplaySide.superview != null)
                {
                    UIView.transitionFromViewtoViewdurationoptionscompletion(m_roleplaySide, m_gameplaySide, 0.6f, UIViewAnimationOption.TransitionFlipFromRight, () =>
                    {
                        m_roleplaySide.alpha = 0.0f;
                        m_itemDescriptionScrollView.unityScrollView.UpdateScrollbars( );
                    });
                }
                else
                {
                    if (m_gameplaySide.superview == null)
                    {
                        m_holderView.addSubview(m_gameplaySide);
                        m_roleplaySide.alpha = 0.0f;
                        m_itemDescriptionScrollView.unityScrollView.UpdateScrollbars();
                    }
                }
            }
            else
            {
                if (m_gameplaySide.superview != null)
                {
                    UIView.transitionFromViewtoViewdurationoptionscompletion(m_gameplaySide, m_roleplaySide, 0.6f, UIViewAnimationOption.TransitionFlipFromRight, () =>
                    {
                        m_gameplaySide.alpha = 0.0f;
                        m_rpItemDescriptionScrollView.unityScrollView.UpdateScrollbars( );
                    });
                }
                else
                {
                    if (m_roleplaySide.superview == null)
                    {
                        m_holderView.addSubview(m_gameplaySide);
                        m_gameplaySide.alpha = 0.0f;
                        m_rpItemDescriptionScrollView.unityScrollView.UpdateScrollbars();
                    }
                }
            }
            // The whole view is marked dirty after either the animated or the direct path, and
            // also when neither branch changed anything.
            view.flagWidgetsDirty();
        }
    }
    
    public virtual void onFlipPressed(UIGestureRecognizer gesture)
    {
        // Under the controller scheme, selection moves from the outgoing face's dragger to the
        // incoming one. This happens only if that dragger is currently selected, so keyboard or
        // pad focus follows the flip.
        if(UICamera.currentScheme == UICamera.ControlScheme.Controller)
        {
            if(m_onGameplaySide && UICamera.selectedObject == m_itemDescriptionDragger.unityWidget.gameObject)
            {
                UICamera.selectedObject = m_rpItemDescriptionDragger.unityWidget.gameObject;
            }
            else if(!m_onGameplaySide && UICamera.selectedObject == m_rpItemDescriptionDragger.unityWidget.gameObject)
            {
                UICamera.selectedObject = m_itemDescriptionDragger.unityWidget.gameObject;
            }
        }
        
        // The side always toggles here and the HUD sound plays on the UI channel, whatever the
        // input scheme.
        flipToGameplaySide(!m_onGameplaySide);
        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_event_appear, eAudioChannel.eAudioChannelUI, false);
    }
    
    /// <summary>
    /// Releases the retained labels, images and face views, then passes to the base dealloc.
    /// </summary>
    private void dealloc()
    {
        m_itemName.release();
        m_itemDescription.release();
        m_itemEquipType.release();
        m_itemGoldAmount.release();
        m_itemIcon.release();
        m_goldIcon.release();
        m_backgroundImage.release();
        m_itemUseBy.release();
        m_holderView.release();
        m_gameplaySide.release();
        m_roleplaySide.release();
        m_rpBackgroundImage.release();
        m_rpItemDescription.release();

        base.dealloc();
    }
    
    /// <summary>
    /// A single-tap, single-touch recogniser on each description text view calls onFlipPressed, so
    /// tapping either description flips the card. The local reference is released after it is
    /// attached.
    /// </summary>
    protected override void viewDidLoad()
    {
        var descGestureRecog = new UITapGestureRecognizer().initWithTargetaction(this, new UITapGestureRecognizer.ActionDelegate(onFlipPressed));
        descGestureRecog.setNumberOfTapsRequired(1);
        descGestureRecog.setNumberOfTouchesRequired(1);
        m_rpItemDescription.addGestureRecognizer(descGestureRecog);
        descGestureRecog.release();
        
        var rpDescGestureRecog = new UITapGestureRecognizer().initWithTargetaction(this, new UITapGestureRecognizer.ActionDelegate(onFlipPressed));
        rpDescGestureRecog.setNumberOfTapsRequired(1);
        rpDescGestureRecog.setNumberOfTouchesRequired(1);
        m_itemDescription.addGestureRecognizer(rpDescGestureRecog);
        rpDescGestureRecog.release();

        base.viewDidLoad();
    }
    
    public void setItem(ItemInstance _item)
    {
        if (_item == null)
        {
            clearCard();
            return;
        }
        ItemTemplate itemTemplate = _item.getItemTemplate();
        m_itemName.text = Localisation.GetLocalisedString( itemTemplate.getDisplayName() );
        // The quality value picks the preloaded background: 1 gives green, 2 blue and 3 orange,
        // from the order loaded in initItemCard.
        m_backgroundImage.image = m_backgroundImages[(int)itemTemplate.getItemQuality() - 1].getAsset<UIImageAsset>().getImage();

        // The phone UI shrinks the description fonts to 24 and the other labels to 20 before text
        // is assigned. Nothing here restores the sizes for other layouts.
        if (AssetManager.shouldUsePhoneUI())
        {
            m_itemDescription.unityWidget.GetComponent<UILabel>().fontSize = 24;
            m_rpItemDescription.unityWidget.GetComponent<UILabel>().fontSize = 24;
            m_itemUseBy.unityWidget.GetComponent<UILabel>().fontSize = 20;
            m_itemEquipType.unityWidget.GetComponent<UILabel>().fontSize = 20;
            m_itemName.unityWidget.GetComponent<UILabel>().fontSize = 20;
        }

        // Gameplay text is built by the item instance itself, while the roleplay text and use-by
        // line are localisation keys from the template.
        m_itemDescription.text = _item.generateGameplayDescription();
        m_rpItemDescription.text = Localisation.GetLocalisedString( itemTemplate.getRoleplayDescription() );
        m_itemUseBy.text = Localisation.GetLocalisedString( itemTemplate.getUseBy() );
        // Both scroll views are put back to the top and their scroll bars refreshed, so a newly
        // shown item never keeps the previous item's scroll position.
        m_itemDescriptionScrollView.contentOffset = new Vector2(0, 0);
        m_itemDescriptionScrollView.unityScrollView.UpdateScrollbars();
        m_rpItemDescriptionScrollView.contentOffset = new Vector2(0, 0);
        m_rpItemDescriptionScrollView.unityScrollView.UpdateScrollbars();
        // Vendor items, or any item when showSellValue is set, show the sell value; all others
        // show the gold value, formatted as an integer with %i.
        if (itemTemplate.isVendorItem() || showSellValue)
        {
            m_itemGoldAmount.text = NSString.stringWithFormat("%i", _item.getGoldSellValue());
        }
        else
        {
            m_itemGoldAmount.text = NSString.stringWithFormat("%i", _item.getGoldValue());
        }
        m_goldIcon.alpha = 1;
        // The template's equip type enum is used as the row key in the cached equip-type table,
        // and the result is cast to string and localised.
        m_itemEquipType.text = Localisation.GetLocalisedString( (string)(Database.it().getItem(WQCachedTables.eWQTableEquipType, (int)itemTemplate.getEquipType())) );
        m_itemIcon.setForItemInstance(_item);
        // The icon's KeyNavInventory and collider are switched off, so the icon on the card does
        // not take key navigation or collider hits the way an inventory slot does.
        if (m_itemIcon.unityWidget != null)
        {
            GameObject gameObject = m_itemIcon.unityWidget.gameObject;
			KeyNavInventory knv = gameObject.GetComponent<KeyNavInventory>();
			if(knv != null) 
			{
				knv.enabled = false;
			}
			if(gameObject.collider != null) 
			{
				gameObject.collider.enabled = false;
			}
        }
        item = _item;
        // A card always lands on the gameplay face after a new item is set.
        flipToGameplaySide(true);
    }
    
    /// <summary>
    /// Changing the warrior type wipes the card first, so an item must be set again afterwards.
    /// </summary>
    public void setWarriorType(WQWarriorType _warriorType)
    {
        clearCard();
        warriorType = _warriorType;
    }
    
    /// <summary>
    /// Fixed depths are used: 20000 keeps both draggers above the card's other widgets, and each
    /// face's scrollbar thumb, found by path, gets 20. currentDepth is neither read nor advanced.
    /// </summary>
    public override void recalculateDepthCallback(ref int currentDepth)
    {
        m_itemDescriptionDragger.unityWidget.depth = 20000;
        m_rpItemDescriptionDragger.unityWidget.depth = 20000;

        m_roleplaySide.unityWidget.transform.FindChild("ScrollBar/Thumb").GetComponent<UIWidget>().depth = 20;
        m_gameplaySide.unityWidget.transform.FindChild("ScrollBar/Thumb").GetComponent<UIWidget>().depth = 20;
    }

    private UIView m_holderView;
    
    private UIView m_gameplaySide;
    private UIView m_roleplaySide;
    
    private UIImageView m_backgroundImage;
    
    private ELROREL.UILabel m_itemName;//AutoContainer(StringName)
    private ELROREL.UILabel m_itemEquipType;//AutoContainer(StringName)
    private UITextView m_itemDescription;//AutoContainer(StringName)
    private UIImageView m_goldIcon;
    private ELROREL.UILabel m_itemGoldAmount;//AutoContainer(StringName)
    private WQItemView m_itemIcon;
    private ELROREL.UILabel m_itemUseBy;//AutoContainer(StringName)
    
    private UIImageView m_rpBackgroundImage;
    private UITextView m_rpItemDescription;//AutoContainer(StringName)
    
    /// <summary>
    /// Three handles, indices 0 to 2, are filled in initItemCard.
    /// </summary>
    private AssetHandle[] m_backgroundImages = Arrays.InitializeWithDefaultInstances<AssetHandle>(3);
    
    private bool m_onGameplaySide;
    
    /// <summary>
    /// Cleared by clearCard and set by the first flip, so a fresh card always performs its first
    /// flip.
    /// </summary>
    private bool initialFlipDone;
    public UIView m_itemDescriptionDragger;//AutoContainer(UIView)
    public ELROREL.UIScrollView m_itemDescriptionScrollView;//AutoContainer(UIScrollView)
    public UIView m_rpItemDescriptionDragger;//AutoContainer(UIView)
    public ELROREL.UIScrollView m_rpItemDescriptionScrollView;//AutoContainer(UIScrollView)
    public bool showSellValue;
    public ItemInstance item;
    public WQWarriorType warriorType;
}
