namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Resolution options for polygon drawing: none, per segment or per line.
    /// </summary>
    public enum ResolutionMode { None, PerSegment, PerLine }
}
