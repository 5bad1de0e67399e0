/*
 * Loads UI textures from Resources into a UIImage that pairs the Texture2D with its pixel size.
 * imageNamed resolves a file name through AssetManager and then loads the result the same way as a
 * direct path.
 */
using UnityEngine;
using System;
using System.IO;


public class UIImage
{
    public CGSize size;
    
    public Texture2D unityTexture;

    public void release() { }

    public static UIImage imageNamed(string name) {
        // The extension is passed without its dot, so the name must include one: "icon.png" gives
        // base "icon" and type "png".
        return UIImage.imageWithContentsOfFile(AssetManager.getFilePath(Path.GetFileNameWithoutExtension(name), Path.GetExtension(name).Substring(1)));        
	}
    public static UIImage imageWithContentsOfFile(string filePath){
        UIImage image = new UIImage(); 
        if (!filePath.ToLower().StartsWith("textures")) { //try to load from the Resources/Textures/UI folder
            filePath = "Textures/UI/"+filePath;
        }
        image.unityTexture = Resources.Load<Texture2D>(filePath);
        // On a failed load the error is logged and the image is still returned, with a null
        // texture and its size left unset.
        if (image.unityTexture == null) {
            Debug.LogError("Failed to load UIImage: " + filePath);
        } else {
            image.size = new CGSize(image.unityTexture.width, image.unityTexture.height);
        }
        return image;
    }

}
