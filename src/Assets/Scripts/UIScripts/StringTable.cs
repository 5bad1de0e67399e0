/*
 * Loads a per-language text asset of quoted key and value pairs, each ending in a quote and
 * semicolon, into one static dictionary shared by all instances. ReloadStrings picks the asset for
 * the current Localisation language, while OnEnable, which also runs in edit mode, always loads
 * English. GetString falls back to the key, and ReverseLookup maps a value back to its key.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[ExecuteInEditMode]
public class StringTable : MonoBehaviour {
    public TextAsset instanceStringsEnglish;
    public TextAsset instanceStringsFrench;
    public TextAsset instanceStringsGerman;
    public TextAsset instanceStringsItalian;
    public TextAsset instanceStringsSpanish;
    private static Dictionary<string, string> lookup = null;

    public StringTable() {
    }

    private static void UpdateStrings(TextAsset strings) {
        // Replaces the whole table, so only the last loaded language remains.
        lookup = new Dictionary<string, string>();
        // Splitting on quote-semicolon leaves each entry without its final quote.
        string[] array = strings.text.Split(new string[1] {
            "\";"
        }, System.StringSplitOptions.None);
        string[] array2 = array;
        foreach (string text in array2) {
            string text2 = text;
            // Escaped quotes become ¬ so that the regex below does not stop at them; ¬ turns back
            // into a plain quote in the value.
            if (text2.Contains("\\\"")) {
                text2 = text2.Replace("\\\"", "¬");
            }
            // Restores the final quote and takes the first two quoted strings, e.g. "TITLE" =
            // "Play becomes key TITLE with value Play.
            MatchCollection matchCollection = Regex.Matches(text2 + "\"", "\"([^\"]*)\"");
            // Chunks with fewer than two quoted strings, such as whitespace after the last entry,
            // are skipped.
            if (matchCollection.Count >= 2) {
                string key = ((Capture)matchCollection[0]).Value.Trim('"');
                string value = ((Capture)matchCollection[1]).Value.Trim('"').Replace("¬", "\"");
                // Dictionary.Add throws on a repeated key.
                lookup.Add(key, value);
            }
        }
    }

    public static bool ContainsKey(string key) {
        // Unlike GetString, this does not check for a null table.
        return lookup.ContainsKey(key);
    }

    public static string GetString(string key) {
        if (lookup != null && lookup.ContainsKey(key)) {
            return lookup[key];
        }
        return key;
    }

    public static string ReverseLookup(string value) {
        // Linear scan: the first key with an equal value wins, and no match returns null.
        foreach (KeyValuePair<string, string> item in lookup) {
            if (item.Value == value) {
                return item.Key;
            }
        }
        return null;
    }

    public void ReloadStrings() {
        // English and any language without a case here use the English asset.
        switch (Localisation.GetLanguage()) {
            default:
                UpdateStrings(instanceStringsEnglish);
                break;
            case Localisation.SupportedLanguages.eLanguageFrench:
                UpdateStrings(instanceStringsFrench);
                break;
            case Localisation.SupportedLanguages.eLanguageGerman:
                UpdateStrings(instanceStringsGerman);
                break;
            case Localisation.SupportedLanguages.eLanguageSpanish:
                UpdateStrings(instanceStringsSpanish);
                break;
            case Localisation.SupportedLanguages.eLanguageItalian:
                UpdateStrings(instanceStringsItalian);
                break;
        }
    }

    private void OnEnable() {
        UpdateStrings(instanceStringsEnglish);
    }
}
