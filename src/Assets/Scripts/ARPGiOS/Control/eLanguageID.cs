// the language ids the start-up compares DravoNia's language with
public static class eLanguageID
{
	public const DravoNia.SupportedLanguages eLanguageID_EN = DravoNia.SupportedLanguages.eLanguageEnglish;
}
