/*
 * An item slot view that stacks a backing image, item icon, stack-count label, active tint,
 * highlight and disabled overlay, all in one frame. It keeps two pairs of image handles. The empty
 * pair comes from setBackingQuality, and the full pair comes from setForItemInstance using the
 * item's quality. onSocketStatusChanged decides which pair is shown from the hidden flag and
 * whether an item is held, and sets overlay alphas from the socket flags. Both init paths run
 * initialiseItemView, which starts the slot as an empty grey slot.
 */
using UnityEngine;

public class WQItemView : RGDragSocket
{
    # region Public Members
    public bool HasItem
    {
        get
        {
            return m_item != null;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// The item is stored before any checks, so HasItem reflects it at once. A null item shows the
    /// empty backing and highlight and the default icon; a template-less item returns with the
    /// visuals unchanged.
    /// </summary>
    public virtual void setForItemInstance(ItemInstance itemInstance)
    {
        m_item = itemInstance;
        
        if (m_item == null)
        {
            m_backing.image = m_emptyAsset.getAsset<UIImageAsset>().getImage();
            m_highlightView.image = m_emptyHighlightAsset.getAsset<UIImageAsset>().getImage();
            m_itemIcon.setImageDefault();
            if (m_numInStack != null)
            {
                m_numInStack.setText(string.Empty);
            }
            return;
        }
        ItemTemplate itemTemplate = itemInstance.getItemTemplate();
        if (itemTemplate == null)
        {
            return;
        }
        int iconID = itemTemplate.getIconID();
        m_itemIcon.setImageID(iconID);
        backgroundColor = UIColor.clearColor;
        m_itemIcon.backgroundColor = UIColor.clearColor;
        
        // Both name tables are indexed by the raw quality value from 0 to 3. Example: quality 2
        // selects IconBacking_Blue and IconBacking_Blue_Select.
        string[] backingNames = { "IconBacking_Grey", 	// WQItemQualityNone raw index 0
                                  "IconBacking_Green", 	// WQItemQualityFirst raw index 1
                                  "IconBacking_Blue", 	// WQItemQualitySuperior raw index 2
                                  "IconBacking_Orange" }; // WQItemQualityLegendary raw index 3

        string[] backingHighlightNames = { 
                                          "IconBacking_Grey_Select", // WQItemQualityNone raw index 0
                                          "IconBacking_Green_Select", // WQItemQualityFirst raw index 1
                                          "IconBacking_Blue_Select", // WQItemQualitySuperior raw index 2
                                          "IconBacking_Orange_Select" // WQItemQualityLegendary raw index 3
                                         };

        var asset = new AssetInit(eAssetType.eAssetTypeUIImage);
        asset.setFilename( backingNames[ (int)itemTemplate.getItemQuality( ) ] );
        asset.setExtension("png");
        // CopyFrom fills the existing handle rather than replacing it, so onSocketStatusChanged
        // can show the same full images later.
        m_fullAsset.CopyFrom(AssetManager.it().getAsset(asset));        
        m_backing.image = m_fullAsset.getAsset<UIImageAsset>().getImage();

        asset = new AssetInit(eAssetType.eAssetTypeUIImage);
        asset.setFilename( backingHighlightNames[ (int)itemTemplate.getItemQuality( ) ] );
        asset.setExtension("png");
        m_fullHighlightAsset.CopyFrom(AssetManager.it().getAsset(asset));        
        m_highlightView.image = m_fullHighlightAsset.getAsset<UIImageAsset>().getImage();
    }
    
    /// <summary>
    /// Sets the backing that the slot shows when it is empty. Qualities with no case fall to grey.
    /// The current item is then reapplied, so a slot that holds an item keeps its full backing.
    /// </summary>
    public virtual void setBackingQuality(WQItemQuality quality)
    {
		string newEmptyBackingName = null;
		string newEmptyHighlightName = null;
		
	    switch(quality)
	    {
	    case WQItemQuality.eWQItemQualityFirst:
			newEmptyBackingName = "IconBacking_Green";
			newEmptyHighlightName = "IconBacking_Green_Select";
            break;
	    case WQItemQuality.eWQItemQualitySuperior:
		    newEmptyBackingName = "IconBacking_Blue";
		    newEmptyHighlightName = "IconBacking_Blue_Select";
            break;
	    case WQItemQuality.eWQItemQualityLegendary:
           newEmptyBackingName = "IconBacking_Orange";
		   newEmptyHighlightName = "IconBacking_Orange_Select";
            break;
       default:
            newEmptyBackingName = "IconBacking_Grey";
		   newEmptyHighlightName = "IconBacking_Grey_Select";
            break;
	    }
	    
		var asset = new AssetInit(eAssetType.eAssetTypeUIImage);
        asset.setFilename(newEmptyBackingName);
        asset.setExtension("png");
        m_emptyAsset.CopyFrom(AssetManager.it().getAsset(asset));

        asset = new AssetInit(eAssetType.eAssetTypeUIImage);
        asset.setFilename(newEmptyHighlightName);
        asset.setExtension("png");
        m_emptyHighlightAsset.CopyFrom(AssetManager.it().getAsset(asset));
 
        setForItemInstance(m_item);
    }
    #endregion
	
	#region Protected Members
	
	private void dealloc()
    {
		m_numInStack.release();
		m_backing.release();
        m_activeView.release();
        m_disabledView.release();
        m_highlightView.release();
        m_itemIcon.release();
        base.dealloc();
    }
	
	public override object initWithCoder(NSCoder aDecoder)
	{
		// Both construction paths, coder and frame, finish with the same initialiseItemView.
		base.initWithCoder(aDecoder);
		if(this != null)
        {
            initialiseItemView();
        }
        return this;
	}
	
	public override UIView initWithFrame(CGRect frame)
	{
		base.initWithFrame(frame);
		if(this != null)
        {
            initialiseItemView();
        }
        return this;	
	}
	
	/// <summary>
	/// Every layer uses one frame at the origin with the view's current size.
	/// </summary>
	private void initialiseItemView()
	{
		const float x = 0.0f;
        const float y= 0.0f;
        var width = frame.size.width;

        var newFrame = CGRect.Make(x, y, width, frame.size.height);
        
        m_itemIcon = (WQImageView)new WQImageView().initWithFrame(newFrame);
        m_itemIcon.backgroundColor = UIColor.clearColor;
        m_highlightView = (UIImageView)new UIImageView().initWithFrame(newFrame);
        m_highlightView.backgroundColor = UIColor.clearColor;
        m_backing = (UIImageView)new UIImageView().initWithFrame(newFrame);
        m_backing.backgroundColor = UIColor.clearColor;
        // This runs before the disabled, active and count views exist. It reaches
        // setForItemInstance with a null item, which touches only the backing, highlight and icon
        // created above, and null-checks m_numInStack.
        setBackingQuality( WQItemQuality.eWQItemQualityNone );
        m_disabledView = (UIImageView)new UIImageView().initWithFrame(newFrame);
        m_disabledView.backgroundColor = UIColor.clearColor;
        // This alpha lasts only until onSocketStatusChanged at the end of this method sets the
        // disabled overlay again.
        m_disabledView.alpha = 0.6f;
        m_activeView = (UIImageView)new UIImageView().initWithFrame(newFrame);
        m_activeView.backgroundColor = UIColor.colorWithRedgreenbluealpha(1, 1, 1, 0.8f);
        m_numInStack = new RGLabelLocalised().initWithTextandFramewithFontTypeandSize(string.Empty, newFrame, RGFont.eRGFontJSLAncient, 32);
        m_numInStack.textColor = UIColor.grayColor;
        m_numInStack.shadowColor = UIColor.blackColor;
        m_numInStack.shadowOffset = CGSize.Make(1, 1);
        m_numInStack.textAlignment = NSTextAlignment.Center;
        
        var asset = new AssetInit(eAssetType.eAssetTypeUIImage);
        asset.setFilename( "IconBacking_Disabled" );
        asset.setExtension("png");
        var assetHandle = AssetManager.it().getAsset(asset);
        m_disabledView.image = assetHandle.getAsset<UIImageAsset>().getImage();
        
        // The order of addSubview sets the stacking: the backing is at the bottom, then icon,
        // count, active tint and highlight, with the disabled overlay on top.
        addSubview(m_backing);
        addSubview(m_itemIcon);
        addSubview(m_numInStack);
        addSubview(m_activeView);
        addSubview(m_highlightView);
        addSubview(m_disabledView);
        
        backgroundColor = UIColor.clearColor;
        setForItemInstance(null);
        onSocketStatusChanged();
	}
	
    /// <summary>
    /// When hidden, the slot shows the empty images and hides the icon and count. When visible, it
    /// shows the full images only if an item is held. Example: visible, highlighted and holding an
    /// item gives the full backing with the highlight at alpha 1.
    /// </summary>
    public override void onSocketStatusChanged()
    {
        // The image swap is skipped until the empty handle has been loaded.
        if (m_emptyAsset.isValid())
        {
            if (isHidden)
            {
                m_backing.image = m_emptyAsset.getAsset<UIImageAsset>().getImage();
                m_highlightView.image = m_emptyHighlightAsset.getAsset<UIImageAsset>().getImage();
            }
            else
            {
                if (m_item != null)
                {
                    m_backing.image = m_fullAsset.getAsset<UIImageAsset>().getImage();
                    m_highlightView.image = m_fullHighlightAsset.getAsset<UIImageAsset>().getImage();
                }
                else
                {
                    m_backing.image = m_emptyAsset.getAsset<UIImageAsset>().getImage();
                    m_highlightView.image = m_emptyHighlightAsset.getAsset<UIImageAsset>().getImage();
                }
            }
        }
        if (m_disabledView != null)
        {
            // The disabled overlay shows at 0.7 only when the slot is disabled and not hidden.
            m_disabledView.alpha = isDisabled && !isHidden ? 0.7f : 0.0f;
        }
        if (m_highlightView != null)
        {
            m_highlightView.alpha = isHighlighted ? 1.0f : 0.0f;
        }
        if (m_activeView != null)
        {
            m_activeView.alpha = isActive ? 1.0f : 0.0f;
        }
        if (m_numInStack != null)
        {
            m_numInStack.alpha = isHidden ? 0.0f : 1.0f;
        }
        if (m_itemIcon != null)
        {
            m_itemIcon.alpha = isHidden ? 0.0f : 1.0f;
        }
    }

    #endregion

    #region protected Members
    private UIImageView m_backing;

    private WQImageView m_itemIcon;
    private RGLabel m_numInStack;
    
    private UIImageView m_disabledView;
    private UIImageView m_highlightView;
    private UIImageView m_activeView;
    
    private UIImageView m_equippedView;

	private ItemInstance m_item;
    
    /// <summary>
    /// Handles are created at field initialisation so that CopyFrom always has a target.
    /// </summary>
    private AssetHandle m_emptyAsset = new AssetHandle();
    private AssetHandle m_emptyHighlightAsset = new AssetHandle();
    private AssetHandle m_fullAsset = new AssetHandle();
    private AssetHandle m_fullHighlightAsset = new AssetHandle();
    
    #endregion
}
