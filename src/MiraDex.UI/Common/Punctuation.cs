/*
 * One shared em dash string, the Unicode punctuation character.
 */
namespace MiraDex.UI.Common
{
    public class Punctuation
    {
        public const string Dash = "—";
    }
}
