/*
 * Reports how many of a given resource type a unit holds, as an integer output for action graphs.
 * Both the unit and the resource type arrive through input ports and are resolved on every call.
 * The count is then read from the world state's read-only unit resource database.
 */
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [NodeTint("#A000A0")]
    public sealed class GetUnitResourceNode : ActionNodeBase, IActionNodeInteger
    {
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortEntityHandle unitEntityHandle = new PortEntityHandle();
        [SerializeField] [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override)] private PortResourceType resourceType = new PortResourceType();
        [SerializeField] CurrencyType currencyType;
        [SerializeField] [Output(backingValue = ShowBackingValue.Never)] private PortInteger value = new PortInteger();

        public override string GetDescription()
        {
            return "Get the requested ResourceType amount for the unit.";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // A request for any port but the output gets -1.
            if (portName != nameof(value))
            {
                return -1;
            }

            // The resource type comes from a port, so one node can read different resources on
            // different evaluations.
            ResourceType resourceType = GetPortResourceType(nameof(this.resourceType), methodParams);
            EntityHandle unitEntityHandle = GetPortEntityHandle(nameof(this.unitEntityHandle), methodParams);

            
            // The database count is passed through with no clamping or conversion.
            return methodParams.worldStateRo.GetUnitResourceDBRo().GetResourceCount(unitEntityHandle, resourceType);
        }
    }
}
