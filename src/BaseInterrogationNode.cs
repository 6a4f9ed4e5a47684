/*
 * Shared base for the interrogation graph's nodes in the node editor: it declares the connection
 * type that the interrogation knobs name by identifier, fixes layout options, and gives subclasses
 * helpers to find their canvas and to follow an output port to the node it links to. Subclasses
 * choose the onward port through OutputPort, and getTargetNode turns that port into the next node.
 */
using UnityEngine;
using NodeEditorFramework;
using System;
using NodeEditorFramework.Standard;
using ELRENOR;

public abstract class BaseInterrogationNode : Node
{
    /// <summary>
    /// Knobs declared with the "InterrogationForward" identifier use this type, which carries float
    /// values and draws in cyan.
    /// </summary>
    public class InterrogationForward : ValueConnectionType
    {
        public override string Identifier { get { return "InterrogationForward"; } }
        public override Type Type { get { return typeof(float); } }

        public override Color Color
        {
            get { return Color.cyan; }
        }
    }

    public override Vector2 MinSize { get { return new Vector2(300, 50); } }
    public override bool AutoLayout { get { return true; } }
    public override bool AllowRecursion { get { return true; } }

    public override string Title => name;

    protected GUIStyle boxStyle;

    [HideInInspector] public float nodeChances;

    [SerializeField] public bool needsSaving;

    protected InterrogationCanvas parentCanvas;
    
    public InterrogationCanvas GetParentCanvas()
    {
        // Resolved lazily from the editor's current canvas and cached; the cast yields null when
        // that canvas is not an InterrogationCanvas, and then the lookup is retried on the next
        // call.
        if (!parentCanvas)
        {
            parentCanvas = NodeEditor.curNodeCanvas as InterrogationCanvas;
        }

        return parentCanvas;
    }

    bool _isSelectedNode;

    protected bool IsSelectedNode()
    {
        bool prevState = _isSelectedNode;
        // Selection is sampled only on Repaint events, so other event passes return the value from
        // the last repaint.
        if (Event.current.type == EventType.Repaint)
        {
            _isSelectedNode = NodeEditor.curEditorState.selectedNode == this;
        }
        // On the change from unselected to selected, reading Instance makes sure an
        // InterrogationManager singleton exists.
        if (!prevState && _isSelectedNode)
        {
            if (!Singleton<InterrogationManager>.Exists())
            {
                _ = Singleton<InterrogationManager>.Instance;
            }
        }
        return _isSelectedNode;
    }

    /**To be used by another node to defines whether or not, from a specific port, there is a node to be called**/
    protected bool IsAvailable(ConnectionPort port)
    {
        return port != null && port.connections != null && port.connections.Count > 0 && port.connections[0].body != null && port.connections[0].body != null;
    }

    /**To be used by another node to call the function to play the next view.**/
    public BaseInterrogationNode getTargetNode(ConnectionPort port)
    {
        // Only the first connection of the port is followed; any further connections are ignored.
        if (IsAvailable(port))
        {
            return port.connections[0].body as BaseInterrogationNode;
        }
        else return null;
    }

    //to be implemented in each child
    public abstract ConnectionPort OutputPort(int index = -1);
}
