/*
 * Turns an arc angle and a percent, both read as floats, into a fixed-point world position through
 * CombatEngineHelper, using the caster handle from the method parameters.
 */
using FixedPointy;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.ConversionNodes
{
    [NodeTint("#3300A0"), NodeWidth(250)]
    public class ArcToWorldPositionNode : ActionNodeBase, IActionNodeFixVec2
    {
        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField, AssertNotNull]
        private PortFloat angle = new PortFloat();

        [Input(backingValue = ShowBackingValue.Unconnected, connectionType = ConnectionType.Override), SerializeField, AssertNotNull]
        private PortFloat percent = new PortFloat();

        [Output(backingValue = ShowBackingValue.Never, connectionType = ConnectionType.Multiple), SerializeField]
        private PortFixVec2 output = new PortFixVec2();

        public override string GetDescription()
        {
            return $"Returns world space position of combat coordinates";
        }

        /// <summary>
        /// portName is not checked, so every requested port name gets this same position.
        /// </summary>
        public FixVec2 GetFixVec2(string portName, ActionNodeMethodParameters methodParams)
        {
            // Each float read from a port is converted to Fix on assignment, before the helper
            // receives it.
            Fix arcAngle = GetPortFloat("angle", methodParams);
            Fix arcScale = GetPortFloat("percent", methodParams);

            // The caster handle is the only entity passed to the helper, and the result returned
            // is whatever the helper writes to returnValue.
            CombatEngineHelper.TryGetArcToWorldPosition(methodParams.worldStateRo, methodParams.casterEntityHandle, arcAngle, arcScale, out FixVec2 returnValue);

            return returnValue;
        }
    }
}
