using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// A node that gives the truth of its condition on its "output" port.
    /// </summary>
    public abstract class ConditionalNodeBase : ActionNodeBase, IActionNodeBool
    {
        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortBool output = new PortBool();

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName == nameof(output) && GetResolvedCondition(methodParams);
        }

        protected abstract bool GetResolvedCondition(ActionNodeMethodParameters methodParams);
    }
}
