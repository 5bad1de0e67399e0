/*
 * Sorts in ascending draw order: comparing order 3 against 7 returns a negative value, so 3
 * renders first.
 */
using System;
using UnityEngine;
using ELROREL;

// RenderableListEntrySort HEADER --------------------------------------------------------------------------

public class RenderableListEntrySort
    {
        public static int Compare(RenderableListEntry a, RenderableListEntry b)
        {
             return a.getDrawOrder().CompareTo(b.getDrawOrder());
        }
    };
