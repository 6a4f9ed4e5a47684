// Stand-in for NodeEditorFramework's NodeCanvas: an asset holding nodes; its JSON form also lists the connections
// between the nodes' knobs, which are made when the canvas is loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeEditorFramework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeCanvasTypeAttribute : Attribute
    {
        public NodeCanvasTypeAttribute(string name)
        {
        }
    }

    public abstract class NodeCanvas : ScriptableObject, ISerializationCallbackReceiver
    {
        // A connection in the data: node indices; a port is a knob field's name (default: the node's first knob of
        // that direction) or the index of a dynamic port, made on demand.
        [Serializable]
        internal class Link
        {
            public int from;
            public string output;
            public int to;
            public string input;
        }

        public List<Node> nodes = new List<Node>();
        [SerializeField] internal List<Link> connections = new List<Link>();

        public virtual string canvasName => "DEFAULT";

        // Editor hooks: saving and a node's change.
        public virtual void OnBeforeSavingCanvas(string path = "")
        {
        }

        public void OnNodeChange(Node node)
        {
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            foreach (Link link in connections ?? new List<Link>())
            {
                ConnectionPort output = Port(link.from, link.output, Direction.Out);
                ConnectionPort input = Port(link.to, link.input, Direction.In);
                if (output == null || input == null)
                {
                    Debug.LogError(name + ": cannot connect node " + link.from + " " + link.output + " to node " + link.to + " " + link.input);
                    continue;
                }
                output.Connect(input);
            }
        }

        ConnectionPort Port(int index, string key, Direction direction)
        {
            Node node = index >= 0 && index < nodes.Count ? nodes[index] : null;
            if (node == null)
            {
                return null;
            }
            if (int.TryParse(key, out int dynamic))
            {
                while (node.dynamicConnectionPorts.Count <= dynamic)
                {
                    node.dynamicConnectionPorts.Add(ConnectionPort.Make(typeof(ConnectionKnob), node, "Port " + node.dynamicConnectionPorts.Count, direction));
                }
                return node.dynamicConnectionPorts[dynamic];
            }
            foreach (var (f, a) in Node.KnobFields(node.GetType()))
            {
                if (key == null ? a.direction == direction : f.Name == key)
                {
                    return (ConnectionPort)f.GetValue(node);
                }
            }
            return null;
        }
    }
}
