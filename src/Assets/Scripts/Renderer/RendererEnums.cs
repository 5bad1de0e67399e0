/*
 * Name tables for FrameBuffer and RenderBuffer values. RendererHelper's convert functions search
 * them by position, so each entry's index must equal its enum value.
 */
using UnityEngine;
using ELROREL;

// FrameBufferConvertNames CONSTANTS ------------------------------------------------------------------

public static class GlobalMembersRendererEnums
{
    internal static string[] s_frameBufferConvertNames = new string[] {
        "GBUFFER",
        "COLOUR",
        "AUX0",
        "AUX1",
        "AUX2",
        "AUX3"
    };

    /// <summary>
    /// Each buffer name is followed by its DEPTH partner.
    /// </summary>
    internal static string[] s_renderBufferConvertNames = new string[] {
        "GBUFFER",
        "GBUFFERDEPTH",
        "COLOUR",
        "COLOURDEPTH",
        "AUX0",
        "AUX0DEPTH",
        "AUX1",
        "AUX1DEPTH",
        "AUX2",
        "AUX2DEPTH",
        "AUX3",
        "AUX3DEPTH"
    };
}
