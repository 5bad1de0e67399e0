/*
 * Looks up display text by key and holds the selected UI language, storing its code in PlayerPrefs
 * under "language". GetLocalisedString reads from StringTable and runs alias replacement when the
 * text contains angle brackets. The two SetLanguage overloads map between the enum and the codes
 * "it", "fr", "es" and "de", and turn anything else into English with the code "en-GB".
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using ExtensionMethods;
using ELROREL;

/// <summary>
/// This field is separate from Localisation's private m_currentLanguage, which SetLanguage does not
/// touch here.
/// </summary>
public static class GlobalMembersLocalisation
{
    public static Localisation.SupportedLanguages m_currentLanguage =
        Localisation.SupportedLanguages.eLanguageEnglish;
}

public class Localisation
{
    private static bool GetLocalisedString_writeErrorToFile;
    /// <summary>
    /// 0 is eLanguageEnglish, so English is in effect until SetLanguage is called.
    /// </summary>
    private static SupportedLanguages m_currentLanguage = 0;

    private static int m_platformID = 3353;

    public static string GetLocalisedString(string key)
    {
        // A null or empty key is returned as it is, without a table lookup.
        if (key == null || key.Length == 0)
            return key;

        string localisedString = StringTable.GetString(key);

        // Both characters only need to appear somewhere in the text, in any order. Text with just
        // one of them is returned as looked up.
        if (localisedString.Contains("<") && localisedString.Contains(">"))
            localisedString = AliasManager.replaceAliasesStatic(localisedString);

        return localisedString;
    }

    public enum SupportedLanguages
    {
        eLanguageEnglish = 0,
        eLanguageItalian,
        eLanguageFrench,
        eLanguageSpanish,
        eLanguageGerman,
        /// <summary>
        /// Has value 5, one past the last language. SetLanguage treats it like any unrecognised
        /// value and falls back to English.
        /// </summary>
        eLanguageMax,
    }

    /// <summary>
    /// The default branch resets the field to English for eLanguageMax or any out-of-range cast
    /// value. The stored preference comes from GetLanguageString, so it always matches the field.
    /// </summary>
    public static void SetLanguage(SupportedLanguages lanuageSelected)
    {
        string localString = null;
        m_currentLanguage = lanuageSelected;

        switch (lanuageSelected)
        {
            case SupportedLanguages.eLanguageItalian:
                localString = "it";
                break;
            case SupportedLanguages.eLanguageFrench:
                localString = "fr";
                break;
            case SupportedLanguages.eLanguageSpanish:
                localString = "es";
                break;
            case SupportedLanguages.eLanguageGerman:
                localString = "de";
                break;
            default:
                localString = "en-GB";
                m_currentLanguage = SupportedLanguages.eLanguageEnglish;
                break;
        }

        PlayerPrefs.SetString("language", GetLanguageString());
    }

    /// <summary>
    /// The comparison ignores case, but a recognised code is stored exactly as passed, so "FR" is
    /// saved as "FR". The argument must not be null, because ToLower is called on it.
    /// </summary>
    public static void SetLanguage(string lanuageSelected)
    {
        if (lanuageSelected.ToLower() == "it")
        {
            m_currentLanguage = SupportedLanguages.eLanguageItalian;
        }
        else if (lanuageSelected.ToLower() == "fr")
        {
            m_currentLanguage = SupportedLanguages.eLanguageFrench;
        }
        else if (lanuageSelected.ToLower() == "es")
        {
            m_currentLanguage = SupportedLanguages.eLanguageSpanish;
        }
        else if (lanuageSelected.ToLower() == "de")
        {
            m_currentLanguage = SupportedLanguages.eLanguageGerman;
        }
        else
        {
            m_currentLanguage = SupportedLanguages.eLanguageEnglish;
            lanuageSelected = "en-GB";
        }

        PlayerPrefs.SetString("language", lanuageSelected);
    }

    public static SupportedLanguages GetLanguage()
    {
        return m_currentLanguage;
    }

    public static string GetLanguageString()
    {
        switch (m_currentLanguage)
        {
            case SupportedLanguages.eLanguageItalian:
                return "it";
            case SupportedLanguages.eLanguageFrench:
                return "fr";
            case SupportedLanguages.eLanguageSpanish:
                return "es";
            case SupportedLanguages.eLanguageGerman:
                return "de";
            default:
                return "en-GB";
        }
    }

    /// <summary>
    /// Appends to localisationError.txt in persistent data. File.ReadAllText throws if the file
    /// does not exist, so ClearStringFile must have created it first.
    /// </summary>
    private static void WriteToStringFile(string textToWrite)
    {
        string writePath = Application.persistentDataPath;
        string fullName = Path.Combine(writePath, "localisationError.txt");
        string origText = File.ReadAllText(fullName);
        string newText = origText != null ? origText + textToWrite : textToWrite;
        File.WriteAllText(fullName, newText);
        origText.release();
    }

    /// <summary>
    /// Resets the error file so it holds only the current language code, which later appends
    /// follow.
    /// </summary>
    private static void ClearStringFile()
    {
        string writePath = Application.persistentDataPath;
        string fullName = Path.Combine(writePath, "localisationError.txt");
        string textToSet = GetLanguageString();
        File.WriteAllText(fullName, textToSet);
    }
}
