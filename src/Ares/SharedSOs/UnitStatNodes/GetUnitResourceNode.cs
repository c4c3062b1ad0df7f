/*
 * Reads how many of a resource type a unit holds from the unit resource database. Both the unit
 * and the resource type come from input ports.
 */
using LansaLix.SharedDataLoader.UnityEngine;
using LansaLix.SharedDataLoader.XNode;

namespace LansaLix.Ares.SharedSOs.UnitStatNodes
{
    [Node.NodeTint("#A000A0")]
    public sealed class GetUnitResourceNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField, Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Override)]
        PortResourceType resourceType = new PortResourceType();

        [SerializeField, Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple)]
        PortInteger value = new PortInteger();

        [SerializeField]
        CurrencyType currencyType;

        public override string GetDescription()
        {
            return "Get the requested ResourceType amount for the unit.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // Ports other than value return -1.
            if (portName != nameof(value))
            {
                return - 1;
            }

            ResourceType resourceTypePortInput = GetPortResourceType(nameof(resourceType), methodParams);
            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(unitEntityHandle), methodParams);

            // The database's count is returned as it is, with no clamping or default.
            return methodParams.worldStateRo.GetUnitResourceDBRo().GetResourceCount(unitEntityHandle, resourceTypePortInput);
        }
    }
}
