/*
 * Converts fonts to and from invariant-culture strings through one shared FontConverter, mapping
 * null or empty input to null in both directions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cytera.Mesa.Util
{
    public class FontUtils
    {
        private static readonly FontConverter Converter = new FontConverter();

        public static Font StringToFont(string fontStringValue)
        {
            if (string.IsNullOrEmpty(fontStringValue)) return null;

            Font result = (Font)Converter.ConvertFromInvariantString(fontStringValue);
            return result;
        }

        public static String FontToString(Font font)
        {
            if (font == null) return null;

            string fontStringValue = Converter.ConvertToInvariantString(font);

            // An empty result or the converter's "(none)" text becomes null, so callers get null
            // rather than a placeholder string.
            if (!string.IsNullOrEmpty(fontStringValue) && fontStringValue != "(none)")
            {
                return fontStringValue;
            }
            
            return null;
        }
    }
}
