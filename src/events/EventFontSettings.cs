/*
 * Holds how an event's text is drawn: a font style, a colour, whether the text spans several lines
 * and whether the game's own font is used. The constructor sets all four values once, and the
 * getters only read them afterwards.
 */
using System;
using System.Drawing;

namespace Ralrator.events
{
    public class EventFontSettings
    {

        private FontStyle style;
        private Color color;
        private bool multiline;
        private bool gamefont;

        public EventFontSettings(FontStyle style, Color color, bool multiline, bool gamefont)
        {
            this.style = style;
            this.color = color;
            this.multiline = multiline;
            this.gamefont = gamefont;
        }

        public FontStyle getStyle()
        {
            return style;
        }

        public Color getColor()
        {
            return color;
        }

        public Boolean isMultiline()
        {
            return multiline;
        }

        public Boolean isGameFont()
        {
            return gamefont;
        }
        
    }
}
