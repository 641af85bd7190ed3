/*
 * Declares one callback, languageChanged, that receives the new language name.
 */
namespace Ralrator
{
    public interface LanguageAware
    {
        void languageChanged(string lang);
    }
}
