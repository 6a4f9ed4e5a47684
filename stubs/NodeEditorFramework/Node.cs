// Stand-in for NodeEditorFramework's Node and connection knobs: a node gets a knob for each [ConnectionKnob] field
// when it is made; a knob lists the knobs it is connected to and the node it belongs to (body).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace NodeEditorFramework
{
    public enum Direction { In, Out }
    public enum ConnectionCount { Single, Multi }
    public enum NodeSide { Left, Right }

    [AttributeUsage(AttributeTargets.Class)]
    public class NodeAttribute : Attribute
    {
        /// <summary>
        /// Both arguments are ignored here, while the framework's attribute keeps them to hide the
        /// node or name it in the editor's menu.
        /// </summary>
        public NodeAttribute(bool hide, string contextText)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ConnectionKnobAttribute : Attribute
    {
        internal readonly string name;
        internal readonly Direction direction;

        /// <summary>
        /// The style and the maximum count are dropped, so a knob declared Single still takes any
        /// number of connections in this stub.
        /// </summary>
        public ConnectionKnobAttribute(string name, Direction direction, string styleID, ConnectionCount maxCount)
        {
            this.name = name;
            this.direction = direction;
        }
    }

    public class ValueConnectionKnobAttribute : ConnectionKnobAttribute
    {
        /// <summary>
        /// The value type's identifier is passed on only as the ignored style, so no knob here
        /// records or checks what type it carries.
        /// </summary>
        public ValueConnectionKnobAttribute(string name, Direction direction, string type, NodeSide side) : base(name, direction, type, ConnectionCount.Multi)
        {
        }
    }

    public class ConnectionPort : ScriptableObject
    {
        public Node body;
        public List<ConnectionPort> connections = new List<ConnectionPort>();
        [SerializeField] internal Direction direction;

        internal static ConnectionPort Make(Type type, Node body, string name, Direction direction)
        {
            var port = (ConnectionPort)ScriptableObject.CreateInstance(type);
            port.m_Name = name;
            port.body = body;
            port.direction = direction;
            return port;
        }

        // Connects two ports both ways.
        internal void Connect(ConnectionPort other)
        {
            // Ports are joined with no check of direction, count or value type, which the
            // framework makes before it applies a connection.
            if (!connections.Contains(other))
            {
                connections.Add(other);
            }
            if (!other.connections.Contains(this))
            {
                other.connections.Add(this);
            }
        }
    }

    public class ConnectionKnob : ConnectionPort
    {
    }

    public abstract class Node : ScriptableObject
    {
        public List<ConnectionPort> dynamicConnectionPorts = new List<ConnectionPort>();

        protected Node()
        {
            foreach ((FieldInfo f, ConnectionKnobAttribute a) in KnobFields(GetType()))
            {
                if (f.GetValue(this) == null)
                {
                    f.SetValue(this, ConnectionPort.Make(f.FieldType, this, a.name, a.direction));
                }
            }
        }

        public abstract string GetID { get; }
        public virtual string Title => GetID;
        public virtual Vector2 MinSize => new Vector2(100, 50);
        public virtual bool AutoLayout => false;
        public virtual bool AllowRecursion => false;

        // Called by the editor when a node is first created there.
        protected virtual void OnCreate()
        {
        }

        internal static IEnumerable<(FieldInfo, ConnectionKnobAttribute)> KnobFields(Type type) =>
            Serializer.Fields(type).Where(f => typeof(ConnectionPort).IsAssignableFrom(f.FieldType))
                .Select(f => (f, f.GetCustomAttribute<ConnectionKnobAttribute>())).Where(p => p.Item2 != null);
    }
}
