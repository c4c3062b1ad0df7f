/*
 * Output node that turns an angle and a percentage along the caster's arc into a world-space
 * FixVec2, handing the geometry to CombatEngineHelper with the read-only world state and caster
 * handle from the call parameters.
 */
using FixedPointy;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.ConversionNodes
{
     [Node.NodeTint("#3300A0")]
     [Node.NodeWidth(250)]
     public class ArcToWorldPositionNode : ActionNodeBase, IActionNodeFixVec2
     {
          [SerializeField] [AssertNotNull] [Input] private PortFloat angle = new PortFloat();
          [SerializeField] [AssertNotNull] [Input] private PortFloat percent = new PortFloat();
          [SerializeField] [Output(connectionType = ConnectionType.Multiple)] private PortFixVec2 output = new PortFixVec2();

          public override string GetDescription()
          {
               return "Returns world space position of combat coordinates";
          }

          /// <summary>
          /// The portName argument is not checked, so every connection to the output gets the same
          /// position.
          /// </summary>
          public FixVec2 GetFixVec2(string portName, ActionNodeMethodParameters methodParams)
          {
               // Float port values are converted to Fix here, before the helper call.
               Fix angleFix = GetPortFloat("angle", methodParams);
               Fix percentFix = GetPortFloat("percent", methodParams);
               CombatEngineHelper.TryGetArcToWorldPosition(methodParams.worldStateRo, methodParams.casterEntityHandle, angleFix, percentFix, out FixVec2 positionFix);
               return positionFix;
          }
     }
}
