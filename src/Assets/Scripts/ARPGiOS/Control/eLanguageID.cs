// the language ids the start-up compares Localisation's language with
public static class eLanguageID
{
	/// <summary>
	/// Same value as Localisation's English entry, so the two compare equal.
	/// </summary>
	public const Localisation.SupportedLanguages eLanguageID_EN = Localisation.SupportedLanguages.eLanguageEnglish;
}
