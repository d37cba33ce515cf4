// Stand-in for I2 Localization: no string tables exist, so a term's translation is the term itself.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string term) { return term; }
    }

    public static class LocalizationManager
    {
        public static string GetTermTranslation(string term) { return term; }
    }
}
