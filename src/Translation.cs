/*
 * Loads per-language string tables and returns messages in the current language, falling back to
 * the default language and then to a fixed marker. setLanguage changes the language and notifies
 * each registered listener. setComponentText writes a looked-up message into any object's Text
 * property through reflection.
 */
using System;
using System.Collections.Generic;

namespace Ralrator
{
    public class Translation : PropertyFileReader
    {
        public const string DEFAULT_LANGUAGE = "english";
        /// <summary>
        /// Returned by getMessage when neither the current nor the default language has the key.
        /// </summary>
        public const string NULL_STRING = "<<NULL>>";

        private String language = DEFAULT_LANGUAGE;
        private List<LanguageAware> listeners = new List<LanguageAware>();
        

        /**
         * One nested dictionary per language, containing the mapping between strings.
         */
        private Dictionary<String, Dictionary<String, String>> messages = new Dictionary<String, Dictionary<String, String>>();

        /// <summary>
        /// Each table is read once here; a language not loaded here has no table.
        /// </summary>
        public Translation()
        {
            readLanguageFile(DEFAULT_LANGUAGE);
            readLanguageFile("french");
            readLanguageFile("german");
        }

        private void readLanguageFile(String languageName)
        {
            // For "french" this reads "frenchLanguageStrings.properties"; reading the same name
            // again replaces the earlier table.
            messages[languageName] = readPropertyResourceFile(languageName + "LanguageStrings.properties");
        }

        public void setLanguage(string language)
        {
            // The name is not checked: an unloaded language makes messages[language] throw, and
            // getMessage catches that and treats it as a miss.
            this.language = language;
            foreach(LanguageAware listener in listeners){
                listener.languageChanged(language);
            }
        }
        public string getLanguage()
        {
            return language;
        }


        public string getMessage(string messageName)
        {
            string message = NULL_STRING;
            try
            {
                message = messages[language][messageName];
            }
            catch (KeyNotFoundException)
            {
                try
                {
                    message = messages[DEFAULT_LANGUAGE][messageName];
                }
                catch (KeyNotFoundException)
                {
                    //message is already defined
                }
            }
            return message;
        }

        /// <summary>
        /// Each placeholder {i} is replaced by args[i] in order, e.g. "Hi {0}" with "x" gives "Hi
        /// x"; a missing key leaves NULL_STRING untouched.
        /// </summary>
        public string getMessage(string messageName, params string[] args)
        {
            string message = getMessage(messageName);
            int i = 0;
            foreach (string clip in args)
            {
                message = message.Replace("{"+i+"}", args[i]);
                i++;
            }
            return message;
        }

        public void setComponentText(Object component, string translationKey)
        {
            System.Reflection.PropertyInfo prop = component.GetType().GetProperty("Text");
            if (prop != null)
            {
                String translationMessage = getMessage(translationKey);
                // Only a found message is written, so a missing key leaves the component's text as
                // it was.
                if (translationMessage != null && (!translationMessage.Equals(NULL_STRING)))
                {
                    prop.SetValue(component, translationMessage, null);
                }
            }
        }

        public void registerLanguageAware(LanguageAware aware)
        {
            // Duplicates are not filtered, so a listener added twice is notified twice.
            listeners.Add(aware);
        }
    }
}
