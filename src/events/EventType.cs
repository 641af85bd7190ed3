using System;

namespace Ralrator.events
{
    public class EventType
    {
        private int[] type;
        private int argsNum;
        private string description;
        private EventFontSettings fontSettings;

        public EventType(int[] type, int argsNum, string description, EventFontSettings fontSettings)
        {
            this.type = type;
            this.argsNum = argsNum;
            this.description = description;
            this.fontSettings = fontSettings;
        }

        public int[] getType() { return type; }
        public int getArgsNum() { return argsNum; }
        public string getDescription() { return description; }
        public EventFontSettings getFontSettings() { return fontSettings; }

        public Boolean match(byte[] data, int startIndex)
        {
            // How it works:
            // -type holds the type's bytes
            // -the for loop walks the data from startIndex until it reaches either the end of the type and argument bytes, or the end of the data
            // -if it reaches the end of the type and argument bytes, the type matches the data from that index -> return true

            for (int i = startIndex; i < startIndex + type.Length + argsNum; i++)
            {
                if (i >= data.Length)
                    return false;
                else if (i < startIndex + type.Length && data[i] != type[i - startIndex])
                    return false;
            }

            return true;
        }
    }
}
