// Stand-in for NodeEditorFramework's editor side named by the scripts: the current canvas and editor state (none
// while playing), the editor callbacks, context-menu entries and the value connection types.
using System;
using UnityEngine;

namespace NodeEditorFramework
{
    public static class NodeEditor
    {
        public static NodeCanvas curNodeCanvas;
        public static NodeEditorState curEditorState;
    }

    public class NodeEditorState
    {
        public Node selectedNode;
    }

    public class NodeEditorInputInfo
    {
    }

    public static class NodeEditorCallbacks
    {
        public static event Action<ConnectionPort> OnAddConnectionPort;

        public static void IssueOnAddConnectionPort(ConnectionPort port) => OnAddConnectionPort?.Invoke(port);
    }

    public enum ContextType { Editor }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextEntryAttribute : Attribute
    {
        public ContextEntryAttribute(ContextType type, string path)
        {
        }
    }
}

namespace NodeEditorFramework.Standard
{
    // A type of value a knob carries, by its identifier.
    public abstract class ValueConnectionType
    {
        public abstract string Identifier { get; }
        public abstract Type Type { get; }
        public virtual Color Color => Color.white;
    }
}

namespace NodeEditorFramework.Utilities
{
    // The scripts import this namespace and use nothing from it.
    internal static class Marker
    {
    }
}
