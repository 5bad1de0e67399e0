/*
 * Static helpers that read the renderer's XML setup into RenderableManager and map configuration
 * strings to enum values. The layer and set loaders each open the same file through AssetManager,
 * take its first root element and create objects through the RenderableManager singleton, which
 * must already exist. The name converters search fixed tables by position and return a Last or
 * Invalid value when nothing matches.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using ELROREL;

// getMaterialType CONSTANTS --------------------------------------------------------------------------

public static class GlobalMembersRendererHelper
{
    private static string[] getMaterialType_s_materialNames = new string[] { "default", "normal", "mesh", "mesh_skinned", "room", "room_unexplored", "roomtest", "point_light", "shadow", "water", "lava", "lava_unexplored", "effect", "effect_light", "map_desat", "map_paint" };

    /// <summary>
    /// Case-sensitive linear search that casts the matching position to MaterialType: "shadow" sits
    /// at index 8, so it gives (MaterialType)8. An unknown name returns eMaterialTypeLast.
    /// </summary>
    internal static MaterialType getMaterialType(string typeName)
    {
        for (int a = 0; a < (int)MaterialType.eMaterialTypeLast; ++a)
        {
            if (getMaterialType_s_materialNames[a].Equals(typeName))
            {
                return (MaterialType)a;
            }
        }

        return MaterialType.eMaterialTypeLast;
    }


    public static string GetAttributeValue(this XElement element, string attributeName)
    {
        var attr = element.Attribute(attributeName);
        // Returns null when the attribute is missing; the object cast keeps the test a plain
        // reference comparison.
        return (object)attr != null ? attr.Value : null;
    }

    // Load SceneGraph From XML ...
    internal static void loadLayersFromFile(string filename)
    {
        XDocument doc;
        using (XmlReader reader = AssetManager.LoadXmlFile(filename))
            doc = XDocument.Load(reader);
        XElement rootEl = doc.Elements().First();

        // Counts only layers that pass the name check: <layer name=A>, then a nameless layer, then
        // <layer name=B> give A order 0 and B order 1.
        int drawOrder = 0;

        foreach (var a in rootEl.Elements("layer"))
        {
            string name = a.GetAttributeValue("name");

            if (name == null)
                continue;

            // Depth
            int depth = 0;
            GlobalMembersKitAsset.setFromString(out depth, a.GetAttributeValue("depth"));

            // Blend
            int blend = 0;
            GlobalMembersKitAsset.setFromString(out blend, a.GetAttributeValue("blend"));

            // Create Layer
            RenderableLayer layer = RenderableManager.it().createLayer(name, (DepthMode)depth, (BlendMode)blend, drawOrder);

            // GBuffer Depth
            if (GlobalMembersKitAsset.setFromString(out depth, a.GetAttributeValue("gdepth")))
            {
                // The override applies only when setFromString reports success, and it changes
                // only the GBuffer slot. Because createLayer returns the existing layer for a
                // repeated name, a duplicate element's gdepth and gblend land on the first layer
                // while drawOrder still advances.
                layer.setGBufferDepthMode((DepthMode)depth);
            }

            // GBuffer Blend
            if (GlobalMembersKitAsset.setFromString(out blend, a.GetAttributeValue("gblend")))
            {
                layer.setGBufferBlendMode((BlendMode)blend);
            }

            ++drawOrder;
        }
    }

    internal static void loadLayerSetsFromFile(string filename)
    {
        XDocument doc;
        using (XmlReader reader = AssetManager.LoadXmlFile(filename))
            doc = XDocument.Load(reader);
        XElement rootEl = doc.Elements().First();

        foreach (var a in rootEl.Elements("set"))
        {
            string setName = a.GetAttributeValue("name");

            if (setName == null)
                continue;

            // Layers join the set in <entry> order, which is the order RenderableLayerSet.render
            // draws them.
            RenderableLayerSet set = RenderableManager.it().createLayerSet(setName);

            foreach (var b in a.Elements("entry"))
            {
                string layerName = b.GetAttributeValue("name");

                if (layerName == null)
                    continue;

                // An entry naming a layer that loadLayersFromFile did not create is skipped.
                RenderableLayer layer = RenderableManager.it().getLayer(layerName);

                if (layer == null)
                    continue; // ASSERT

                set.addRenderableLayer(layer);
            }
        }
    }

    /// <summary>
    /// Case-sensitive match by position in s_frameBufferConvertNames: "AUX1" at index 3 gives
    /// (FrameBuffer)3, and no match gives eFrameInvalid.
    /// </summary>
    internal static FrameBuffer convertFrameBufferName(string str)
    {
        string findMe = str;

        for (int a = 0; a < (int)FrameBuffer.eFrameLast; ++a)
        {
            if (findMe.Equals(GlobalMembersRendererEnums.s_frameBufferConvertNames[a]))
            {
                return (FrameBuffer)a;
            }
        }

        return FrameBuffer.eFrameInvalid; // ASSERT
    }

    /// <summary>
    /// Same positional lookup over the twelve render buffer names; no match gives eRenderInvalid.
    /// </summary>
    internal static RenderBuffer convertRenderBufferName(string str)
    {
        string findMe = str;
        for (int a = 0; a < (int)RenderBuffer.eRenderLast; ++a)
        {
            if (findMe.Equals(GlobalMembersRendererEnums.s_renderBufferConvertNames[a]))
            {
                return (RenderBuffer)a;
            }
        }

        return RenderBuffer.eRenderInvalid; // ASSERT
    }

    // Definitions ...
    internal static string replaceAliases(string str)
    {
        float screenWidth = 0;
        float screenHeight = 0;
        // Both dimensions start at 0 and are filled in by DeviceSettings through ref.
        DeviceSettings.it().getScreenDimensions(ref screenWidth, ref screenHeight);

        string newString = str;
        // Every token ends with '>', so replacing <width> first cannot alter <width_by_two>. On a
        // 1024-wide screen, <width_by_four> is replaced with 256 formatted by the same format
        // string.
        newString = newString.Replace("<width>", NSString.stringWithFormat("%0.f", screenWidth));
        newString = newString.Replace("<width_by_two>", NSString.stringWithFormat("%0.f", (screenWidth / 2)));
        newString = newString.Replace("<width_by_four>", NSString.stringWithFormat("%0.f", (screenWidth / 4)));
        newString = newString.Replace("<width_by_eight>", NSString.stringWithFormat("%0.f", (screenWidth / 8)));
        newString = newString.Replace("<height>", NSString.stringWithFormat("%0.f", screenHeight));
        newString = newString.Replace("<height_by_two>", NSString.stringWithFormat("%0.f", (screenHeight / 2)));
        newString = newString.Replace("<height_by_four>", NSString.stringWithFormat("%0.f", (screenHeight / 4)));
        newString = newString.Replace("<height_by_eight>", NSString.stringWithFormat("%0.f", (screenHeight / 8)));

        return newString;
    }

    internal static void loadBuffersFromFile(string filename, float width, float height)
    {
    }
}
