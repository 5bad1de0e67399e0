/*
 * Shared size constants for combat report icons, their gap and the heal font.
 */
using UnityEngine;


public static class GlobalMembersWarriorCombatReportView
{
    static internal float s_iconSize = 72;
    static internal float s_gapSize = -30;
    static internal float s_iconInsideSize = 58;
    static internal float s_healFontSize = 24;
};
