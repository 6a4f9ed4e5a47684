/*
 * Colour channels a picker can edit: red, green, blue, alpha, hue, saturation and value.
 */
namespace UnityEngine.UI.Extensions.ColorPicker
{
    public enum ColorValues { R, G, B, A, Hue, Saturation, Value }
}
