/*
 * Condition node that is true exactly when the entity handle read from its single input port
 * reports IsValid.
 */
using UnityEngine;

namespace LansaLix.Ares.SharedSOs.ConditionalNodes
{
     [XNode.Node.NodeTint("#0030A0")]
     public sealed class EntityHandleIsValidNode : ConditionalNodeBase
     {
          [SerializeField] [XNode.Node.Input] private PortEntityHandle entityHandle = new PortEntityHandle();

          public override string GetDescription()
          {
               return "Returns whether entity handle is valid";
          }

          protected override bool GetResolvedCondition(ActionNodeMethodParameters methodParams)
          {
               // The "entityHandle" string must match the field name for the port lookup to find
               // it.
               EntityHandle handle = GetPortEntityHandle("entityHandle", methodParams);
               return handle.IsValid;
          }
     }
}
