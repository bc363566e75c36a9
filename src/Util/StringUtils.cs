/*
 * Static text clean-ups, each returning null for null input: dropping control characters,
 * replacing curly quotes with straight ones, and converting between CRLF and LF line endings.
 */
using System;
using System.Text;

namespace Cytera.Mesa.Util {
    public class StringUtils {
        public static string RemoveControlCharacters(string text) {
            if (text == null) return null;

            StringBuilder output = new StringBuilder(text.Length);

            for (int i = 0; i < text.Length; i++) {
                char c = text[i];

                // Only characters below 32 are tested, so DEL (127) and higher control characters
                // are kept. Of those below 32, only tab, LF and CR survive.
                if (c < 32) {
                    if (c == '\t' ||
                        c == '\n' ||
                        c == '\r') {
                        output.Append(c);
                    }
                } else {
                    output.Append(c);
                }
            }

            return output.ToString();
        }

        public static string ReplaceSmartQuotes(string text) {
            if (text == null) return null;

            text = text.Replace('\u2018', '\'');
            text = text.Replace('\u2019', '\'');
            text = text.Replace('\u201c', '\"');
            text = text.Replace('\u201d', '\"');

            return text;
        }

        public static string ConvertCRLFToLF(string text) {
            if (text == null) return null;

            StringBuilder output = new StringBuilder(text.Length);

            char[] chars = text.ToCharArray();

            for (int i = 0; i < chars.Length; i++) {
                char c = chars[i];

                // A CR is dropped only when an LF follows, so a lone CR stays; e.g. "a\r\r\nb"
                // becomes "a\r\nb".
                if (c == '\r' && i < chars.Length - 1 && chars[i + 1] == '\n') continue;

                output.Append(c);
            }

            return output.ToString();
        }

        public static string ConvertLFToCRLF(string text) {
            if (text == null) return null;

            // Starting from '\0' gives a leading LF a CR. An LF already after a CR is left alone,
            // so "\n\r\n" becomes "\r\n\r\n".
            char previous = '\0';
            StringBuilder output = new StringBuilder(text.Length);

            foreach (char current in text.ToCharArray()) {
                if (current == '\n' && previous != '\r') {
                    output.Append('\r');
                }
                output.Append(current);

                previous = current;
            }

            return output.ToString();
        }
    }
}
