/*
 * Displays images whose ids index the cached image table, using the table row's string as the
 * asset filename handed to AssetManager. setImageID tries a jpg, then a png, and enables the
 * widget's collider when an image was found. setImageDefault clears the image and disables the
 * collider. setClearImageID loads only a png and leaves the collider alone.
 */
using System;

using UnityEngine;

using ExtensionMethods;



public class WQImageView : UIImageView
{
	private UIImageHandle m_imageAsset = new UIImageHandle();
	
	public WQImageView()
	{
	}
	
	public WQImageView(UISprite sprite) : base(sprite)
	{
	}
	
	public virtual void setClearImageID(int imageID)
	{
		backgroundColor = UIColor.clearColor;
		image = null;
		
		// The handle is reset before the id check, so an id below 1 also drops the previous asset.
		m_imageAsset = new UIImageHandle();
		
		if(imageID < 1) {
			return;
		}

		String base64str = Database.it().getItem(WQCachedTables.eWQTableImage, imageID).stringValue();
		AssetInit au = new AssetInit(eAssetType.eAssetTypeUIImage);
		au.setFilename(base64str);
		au.setExtension("png");
		m_imageAsset = (UIImageHandle)AssetManager.it().getAsset(au);
				
		if( m_imageAsset.isValid() ) {
			image = m_imageAsset.getAsset<UIImageAsset>().getImage();
		}
	}
	
	public virtual void setImageID(int imageID)
	{
		backgroundColor = UIColor.clearColor;
		image = null;
		
		if(imageID < 1) {
			return;
		}
		String base64str = Database.it().getItem(WQCachedTables.eWQTableImage, imageID).stringValue();
		AssetInit au = new AssetInit(eAssetType.eAssetTypeUIImage);
		au.setFilename(base64str);
		au.setExtension("jpg");
		m_imageAsset = (UIImageHandle)AssetManager.it().getAsset(au);
				
		// Falls back to png when the jpg handle is invalid or holds no image.
		if( !m_imageAsset.isValid() || m_imageAsset.Dereference().getImage() == null) {
			au.setExtension("png");
			m_imageAsset = (UIImageHandle)AssetManager.it().getAsset(au);
		}

		if( m_imageAsset.isValid() )
		{
			image = m_imageAsset.getAsset<UIImageAsset>().getImage();
		}

		if (image != null)
		{
			if (unityWidget != null)
			{
				if (unityWidget.collider != null)
				{
					unityWidget.collider.enabled = true;
				}
			}
		}
	}
	
	public virtual void setImageDefault()
	{
		image = null;

		backgroundColor = UIColor.clearColor;

		if (unityWidget != null)
		{
			if (unityWidget.collider != null)
			{
				unityWidget.collider.enabled = false;
			}
		}
	}
	
	public override void dealloc()
	{
		image = null;
		base.dealloc();
	}
	
	public override UIView initWithFrame(CGRect frame)
	{
		base.initWithFrame( frame );
		if ( this != null )
		{
			// Views built from a frame start black and stretch the image to fill; views built from
			// a coder only get the black background.
			backgroundColor = UIColor.blackColor;
			contentMode = UIViewContentMode.ScaleToFill;
		}
		return this;
	}
	
	public override object initWithCoder(NSCoder aDecoder)
	{
		base.initWithCoder(aDecoder);
		if ( this != null )
		{
			backgroundColor = UIColor.blackColor;
		}
		return this;
	}
}
