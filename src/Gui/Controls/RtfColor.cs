/*
 * Sixteen named colors with explicit values running in order from 0 for Black to 15 for White.
 */
namespace Cytera.Mesa.Gui.Controls
{
    public enum RtfColor
    {
        Black = 0,

        Maroon = 1,

        Green = 2,

        Olive = 3,

        Navy = 4,

        Purple = 5,

        Teal = 6,

        Gray = 7,

        Silver = 8,

        Red = 9,

        Lime = 10,

        Yellow = 11,

        Blue = 12,

        Fuchsia = 13,

        Aqua = 14,

        White = 15,
    }
}
