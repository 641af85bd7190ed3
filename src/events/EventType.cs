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
            // Logické vysvětlení:
            // -v type jsou bajty typu
            // -ve for cyklu postupně procházím data od startIndex dokud nenarazím buď na konec bajtů typu a argumentů, nebo na konec dat
            // -pokud na konci, to znamená že od index v datech typ odpovídá -> return true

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
