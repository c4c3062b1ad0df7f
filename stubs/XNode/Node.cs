// Stand-in for the xNode library: a node of a graph, with a port for each field marked Input or Output.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace XNode
{
    public abstract class Node : UnityEngine.ScriptableObject
    {
        public enum ShowBackingValue
        {
            Never,
            Unconnected,
            Always,
        }

        public enum ConnectionType
        {
            Multiple,
            Override,
        }

        public enum TypeConstraint
        {
            /// <summary>
            /// This stub has only None and Strict; xNode's TypeConstraint also has further values
            /// such as Inherited.
            /// </summary>
            None,
            Strict,
        }

        private Dictionary<string, NodePort> ports;

        /// <summary>
        /// The port of the field with this name, or null. The ports are made on first use from the
        /// fields of the node's class and its base classes.
        /// </summary>
        public NodePort GetPort(string fieldName)
        {
            // The stub builds its ports lazily on the first lookup, by reflection over the fields;
            // xNode builds and keeps them when the node is enabled.
            ports ??= CreatePorts();
            return ports.TryGetValue(fieldName, out NodePort port) ? port : null;
        }

        private Dictionary<string, NodePort> CreatePorts()
        {
            var created = new Dictionary<string, NodePort>();
            for (Type type = GetType(); type != typeof(Node); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetCustomAttribute<InputAttribute>() is InputAttribute input)
                        created[field.Name] = new NodePort(field.Name, input.connectionType, this);
                    else if (field.GetCustomAttribute<OutputAttribute>() is OutputAttribute output)
                        created[field.Name] = new NodePort(field.Name, output.connectionType, this);
                }
            }
            return created;
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class InputAttribute : Attribute
        {
            public ShowBackingValue backingValue;
            public ConnectionType connectionType;
            /// <summary>
            /// Kept but read nowhere in this stub, so no connection is ever refused for its type;
            /// xNode checks the constraint when two ports are connected.
            /// </summary>
            public TypeConstraint typeConstraint;

            public InputAttribute(ShowBackingValue backingValue = ShowBackingValue.Unconnected, ConnectionType connectionType = ConnectionType.Multiple, TypeConstraint typeConstraint = TypeConstraint.None)
            {
                this.backingValue = backingValue;
                this.connectionType = connectionType;
                this.typeConstraint = typeConstraint;
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class OutputAttribute : Attribute
        {
            public ShowBackingValue backingValue;
            public ConnectionType connectionType;
            public TypeConstraint typeConstraint;

            public OutputAttribute(ShowBackingValue backingValue = ShowBackingValue.Never, ConnectionType connectionType = ConnectionType.Multiple, TypeConstraint typeConstraint = TypeConstraint.None)
            {
                this.backingValue = backingValue;
                this.connectionType = connectionType;
                this.typeConstraint = typeConstraint;
            }
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class CreateNodeMenuAttribute : Attribute
        {
            public string menuName;
            public string nodeName;
            public string tint;
            public string about;

            public CreateNodeMenuAttribute(string menuName, string nodeName)
            {
                this.menuName = menuName;
                this.nodeName = nodeName;
            }
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class NodeTintAttribute : Attribute
        {
            public readonly string hex;

            public NodeTintAttribute(string hex)
            {
                this.hex = hex;
            }
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class NodeWidthAttribute : Attribute
        {
            public readonly int width;

            public NodeWidthAttribute(int width)
            {
                this.width = width;
            }
        }

        [AttributeUsage(AttributeTargets.Class)]
        public class DisallowMultipleNodesAttribute : Attribute
        {
            public readonly int max;

            public DisallowMultipleNodesAttribute(int max = 1)
            {
                this.max = max;
            }
        }
    }
}
