/*
 * Wraps a text in a rich-text colour tag, for logs and labels; Localize gives the text of a localization key.
 */
using UnityEngine;

namespace ELRENOR
{
    public static class StringExtensions
    {
        public static string InColor(this string text, Color color) =>
            "<color=#" + ((Color32)color).r.ToString("X2") + ((Color32)color).g.ToString("X2") + ((Color32)color).b.ToString("X2") + ">" + text + "</color>";

        public static string InRed(this string text) => InColor(text, Color.red);
        public static string InGreen(this string text) => InColor(text, Color.green);
        public static string InBlue(this string text) => InColor(text, Color.blue);
        public static string InYellow(this string text) => InColor(text, Color.yellow);
        public static string InCyan(this string text) => InColor(text, Color.cyan);
        public static string InOrange(this string text) => InColor(text, new Color(1f, 0.5f, 0f));

        public static string Localize(this string key) => Localization.Localize(key);
    }
}
