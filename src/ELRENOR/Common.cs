/*
 * Shared core types: an assembly filter and per-type callbacks for reflection scans, a
 * name-and-guid asset reference, cheat categories, and a hit test against the mouse position.
 */
using System;
using System.Reflection;

namespace ELRENOR
{
    public delegate bool AssemblyFilterOutDelegate(Assembly assembly);

    [Serializable]
    public struct AssetReferenceByName
    {
        public string name;
        public string guid;
    }

    public enum CheatCategory
    {
        Time,
        Global,
        InGame,
        Perf,
        Data
    }

    public interface IPickable
    {
        bool IsUnder(UnityEngine.Vector2 mousePosition);
    }
    
    public delegate void ProcessTypeDelegate(Type type);
    /// <summary>
    /// The userData form passes caller state through to the callback without needing a closure.
    /// </summary>
    public delegate void ProcessTypeUserDataDelegate(Type type, object userData);
}
