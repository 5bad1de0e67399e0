/*
 * Shows a UIImage through an NGUI UITexture. Setting image first makes sure the widget is a
 * UITexture, converting a wrapped UISprite in place by copying its layout onto a new UITexture and
 * destroying the sprite. It then sets or clears the texture on both the widget and its material,
 * and with a split-alpha material also looks up a matching alpha texture. initWithFrame builds a
 * UITexture from the start, so only views wrapped around a sprite go through the conversion.
 */
using UnityEngine;

public class UIImageView : UIView
{
    private UIImage mImage = null;
    public bool highlighted = false;
    public UIColor backgroundColor;

    public UIImageView()
    {
    }

    public UIImageView(UISprite sprite)
        : base(sprite)
    {
    }

    public UIImage image {
        get {
            return mImage; 
        }
        set {
            mImage = value;
            UITexture texture;
            if (unityWidget as UITexture != null) {
                texture = (UITexture)unityWidget;
                // A UITexture without a material gets a new one using the split-alpha shader
                // loaded from Resources.
                if (texture.material == null) {
                    texture.material = new Material((Shader)Resources.Load("Shaders/Unlit - Transparent Colored Split Alpha")); //NGUI 2.7 (3.01?) added Split Alpha shader that needs an alpha txtr
                }
            } else {
                //convert this
                texture = unityWidget.gameObject.AddComponent<UITexture>();
                // The cast requires any widget that is not a UITexture to be a UISprite.
                UISprite sprite = (UISprite)unityWidget;
                Vector3 wasPos = unityWidget.transform.position;
                texture.pivot = sprite.pivot;
                texture.color = sprite.color;
                texture.keepAspectRatio = sprite.keepAspectRatio;
                texture.aspectRatio = sprite.aspectRatio;
                texture.SetDimensions(sprite.width, sprite.height);
                texture.leftAnchor = sprite.leftAnchor;
                texture.rightAnchor = sprite.rightAnchor;
                texture.topAnchor = sprite.topAnchor;
                texture.bottomAnchor = sprite.bottomAnchor;
                texture.depth = sprite.depth;
                // A copy of the sprite's material, so setting textures on it below leaves the
                // original material unchanged.
                texture.material = (Material) UnityEngine.Object.Instantiate(sprite.material);
                UnityEngine.Object.Destroy(sprite);
                unityWidget = texture;
                // The world position saved before the swap is written back after the new widget's
                // pivot, size and anchors are set.
                unityWidget.transform.position = wasPos;
            }
            if (mImage == null) {
                texture.material.mainTexture = null;
                if (texture.material != null && texture.material.HasProperty("_AlphaTex")) //only defined in Unlit - Transparent Colored Split Alpha shader
                    texture.material.SetTexture("_AlphaTex", null);

                texture.mainTexture = null;
            } else {
                texture.mainTexture = mImage.unityTexture;
                texture.material.mainTexture = mImage.unityTexture;
                // Alpha textures are looked up by the main texture's name plus "_alphachan",
                // trying AlphaTextures/Effects, then AlphaTextures/UI, then AlphaTextures. A
                // texture named "map" first tries "AlphaTextures/Effects/map_alphachan".
                if (texture.material != null && texture.material.HasProperty("_AlphaTex")) //only defined in Unlit - Transparent Colored Split Alpha shader
                {
                    //Try to load an alpha texture
                    Texture2D alphaTex = Resources.Load<Texture2D>("AlphaTextures/Effects/" + texture.mainTexture.name + "_alphachan");
                    if (alphaTex == null) {
                        alphaTex = Resources.Load<Texture2D>("AlphaTextures/UI/" + texture.mainTexture.name + "_alphachan");
                    }
                    if (alphaTex == null) {
                        alphaTex = Resources.Load<Texture2D>("AlphaTextures/" + texture.mainTexture.name + "_alphachan");
                    }
                    if (alphaTex != null) {
                        texture.material.SetTexture("_AlphaTex", alphaTex);
                    } else { //original NGUI setting
                        // With no alpha texture found in any folder, the main texture itself
                        // serves as the alpha source.
                        texture.material.SetTexture("_AlphaTex", texture.mainTexture);
                    }
                }
            }

        }
    }
    
    public void setImage(UIImage i) {
        image = i;
    }
    
    public override UIView initWithFrame (CGRect frame)
    {
        unityWidget = new GameObject().AddComponent<UITexture>();
        unityWidget.gameObject.layer =LayerMask.NameToLayer("UI"); //the layer mask in NGUI for UI items
        unityWidget.pivot = UIWidget.Pivot.TopLeft;        
        base.initWithFrame(frame);
        
        unityWidget.name = this.GetType().Name;
        return this;
    }
}
