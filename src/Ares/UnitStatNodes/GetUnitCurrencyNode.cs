/*
 * Reads how much of one currency a unit holds and exposes the amount on an integer output port for
 * action graphs. The unit comes from an input port and the currency kind from a field set on the
 * node; the amount is read from the world state's read-only inventory database on each call.
 */
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [NodeTint("#A000A0")]
    public sealed class GetUnitCurrencyNode : ActionNodeBase, IActionNodeInteger
    {
        /// <summary>
        /// Set once per node in the editor rather than through a port, so every evaluation of this
        /// node reads the same currency.
        /// </summary>
        [SerializeField]
        CurrencyType currencyType;

        public override string GetDescription()
        {
            return "Get the requested currency for the unit.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // Only the output port carries a value; any other port name yields -1.
            if (portName != nameof(value))
            {
                return -1;
            }

            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);
            return (int)methodParams.worldStateRo.GetInventoryDBRo().GetCurrencyAmount(unitEntityHandle, currencyType);
        }

        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField] [Output(backingValue = ShowBackingValue.Never)] private PortInteger value = new PortInteger();
    }
}
