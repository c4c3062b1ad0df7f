/*
 * Reads one currency amount for a unit from the inventory database. The unit comes from an input
 * port and the currency kind from a serialized field set on the node itself.
 */
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.UnitStatNodes
{
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitCurrencyNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField]
        CurrencyType currencyType;

        [SerializeField, Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)]
        PortInteger value = new PortInteger();

        public override string GetDescription()
        {
            return "Get the requested currency for the unit.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // Any port other than value returns -1.
            if (portName != nameof(value))
            {
                return -1;
            }

            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);
            // The inventory amount is cast to int for the integer output.
            return (int)methodParams.worldStateRo.GetInventoryDBRo().GetCurrencyAmount(unitEntityHandle,currencyType);
        }
    }
}
