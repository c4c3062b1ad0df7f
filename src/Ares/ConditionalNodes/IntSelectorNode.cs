using UnityEngine;
using XNode;

namespace LansaLix.Ares.ConditionalNodes
{
    /// <summary>
    /// Picks one of two integer inputs based on a bool input and offers it on the output port. The
    /// bool is read first, and then only the chosen branch's port is read.
    /// </summary>
    public class IntSelectorNode : ActionNodeBase, IActionNodeInteger
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortBool input = new PortBool();

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortInteger trueValue = new PortInteger();

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField]
        private PortInteger falseValue = new PortInteger();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortInteger output = new PortInteger();

        public override string GetDescription()
        {
            return $"Selects an integer based on bool input.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                // trueValue or falseValue could also hold -1, so a -1 result alone does not show
                // that the port name was wrong.
                return -1;
            }

            bool value = GetPortBool("input", methodParams);

            // Example: input true, trueValue 5 and falseValue 9 give 5, and the falseValue port is
            // never read.
            if (value)
            {
                return GetPortInteger("trueValue", methodParams);
            }

            return GetPortInteger("falseValue", methodParams);
        }
    }
}
