// Replacement of the maker's language library: the UI language, English only.
namespace AbLanguage
{
    public class Language
    {
        public string LanguageName { get; set; }
    }

    public class LanguageHelper
    {
        public static readonly LanguageHelper Instance = new LanguageHelper();
        public Language SelectedLanguage { get; } = new Language { LanguageName = "English" };
    }
}
