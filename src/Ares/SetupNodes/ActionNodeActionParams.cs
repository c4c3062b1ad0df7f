/*
 * The source node that exposes the parameters of the ActionData running this graph, one output
 * port per parameter. Each typed getter from its interfaces switches on the requested port name
 * and forwards to the matching accessor on methodParams.actionData. An unrecognised name falls
 * through to that type's default value: 0, an empty string, false, NONE or null. The string
 * literals in each switch must match the field names of the output ports declared at the bottom of
 * the class, because those field names become the port names. The attribute limits a graph to a
 * single node of this type.
 */
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using LansaLix;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SetupNodes
{
    [Node.NodeTint("#A0A000"), Node.DisallowMultipleNodes(1)]
    public sealed class ActionNodeActionParams : ActionNodeBase, IActionNodeInteger, IActionNodeFloat, IActionNodeString, IActionNodeBool, IActionNodeResourceType, IActionNodeStatData, IActionNodeStatusEffectId, IActionNodeUnitData, IActionNodeInteractableData, IActionNodeTotemData, IActionNodePickupData, IActionNodeAbilityData, IActionNodePlayerRecordVariableData, IActionNodeTagData, IActionNodeProcType, IActionNodeLootTableData, IActionNodeQuestSetData
    {
        public override string GetDescription()
        {
            return "Provides access to parameters from the ActionData that is using this graph";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            // The four integer ports map one-to-one onto ActionData accessors. For example, a wire
            // from paramPercent2 arrives here as "paramPercent2" and returns GetParamPercent2(),
            // while a misspelled or unrelated name returns 0.
            return portName switch
            {
                "paramInt" => methodParams.actionData.GetParamInt(),
                "paramInt2" => methodParams.actionData.GetParamInt2(),
                "paramPercent1" => methodParams.actionData.GetParamPercent1(),
                "paramPercent2" => methodParams.actionData.GetParamPercent2(),
                _ => 0
            };
        }

        public Fix GetFloat(string portName, ActionNodeMethodParameters methodParams)
        {
            // Both float ports read the same range object and return its min or max. The result is
            // a Fix fixed-point value, not a float, so a name that does not match returns Fix 0.
            return portName switch
            {
                "paramRangeMin" => methodParams.actionData.GetParamRange().GetMinRange(),
                "paramRangeMax" => methodParams.actionData.GetParamRange().GetMaxRange(),
                _ => 0,
            };
        }
        
        public string GetString(string portName, ActionNodeMethodParameters methodParams)
        {
            // "paramStatusEffectId" is answered here as a plain string and also by
            // GetStatusEffectId below. Either kind of consumer therefore gets the same id from the
            // port.
            return portName switch
            {
                "paramString" => methodParams.actionData.GetParamString(),
                "paramStatusEffectId" => methodParams.actionData.GetParamStatusEffectId(),
                _ => string.Empty,
            };
        }

        public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "paramBool" => methodParams.actionData.GetParamBool(),
                _ => false,
            };
        }

        /// <summary>
        /// This serves the typed status-effect-id interface. It returns the same value that
        /// GetString gives for this port name, and string.Empty for any other name.
        /// </summary>
        public string GetStatusEffectId(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "paramStatusEffectId" => methodParams.actionData.GetParamStatusEffectId(),
                _ => string.Empty,
            };
        }

        public ResourceType GetResourceType(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "paramResourceType" => methodParams.actionData.GetParamResourceType(),
                _ => ResourceType.NONE,
            };
        }

        public string GetStatData(string portName, ActionNodeMethodParameters methodParams)
        {
            // The assert runs before the switch. It therefore checks that stat data is present
            // whenever this method is called, whatever port name is passed.
            Log.Assert(LogGroups.Gameplay, methodParams.actionData.GetParamStatData() != null, $"Missing StatData for action data {methodParams.actionData.DebugName}");
            return portName switch
            {
                "paramStatData" => methodParams.actionData.GetParamStatData().Guid,
                _ => "",
            };
        }

        public UnitData GetUnitData(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "paramUnitData" => methodParams.actionData.GetParamUnitData(),
                _ => null
            };
        }

        public bool TryGetInteractableData(string portName, ActionNodeMethodParameters methodParams, out InteractableData value)
        {
            // The three Try methods resolve the object the same way the plain getters do, then
            // report success as "not null". A wrong port name and an unset parameter both produce
            // false with a null out value.
            value = portName switch
            {
                "paramInteractableData" => methodParams.actionData.GetParamInteractableData(),
                _ => null,
            };
            return value != null;
        }

        public bool TryGetTotemData(string portName, ActionNodeMethodParameters methodParams, out TotemData value)
        {
            value = portName switch
            {
                "paramTotemData" => methodParams.actionData.GetParamTotemData(),
                _ => null,
            };
            return value != null;
        }

        public bool TryGetPickupData(string portName, ActionNodeMethodParameters methodParams, out PickupData value)
        {
            value = portName switch
            {
                "paramPickupData" => methodParams.actionData.GetParamPickupData(),
                _ => null,
            };
            return value != null;
        }

        public AbilityData GetAbilityData(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "paramAbilityData" => methodParams.actionData.GetParamAbilityData(),
                _ => null,
            };
        }

        public PlayerRecordVariableData GetPlayerRecordVariableData(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "paramPlayerRecordVariableData" => methodParams.actionData.GetParamPlayerRecordVariableData(),
                _ => null,
            };
        }

        /// <summary>
        /// This fills a caller-supplied list instead of returning one. Each tag's Guid is appended
        /// without clearing the list first, so entries already in it are kept. An unknown port name
        /// leaves the list untouched.
        /// </summary>
        public void GetActionTags(string portName, ActionNodeMethodParameters methodParams, List<string> actionTags)
        {
            switch (portName)
            {
                case "paramActionTags":
                    foreach (var actionTag in methodParams.actionData.GetActionTags())
                    {
                        actionTags.Add(actionTag.Guid);
                    }

                    break;
            }
        }

        public ProcType GetProcType(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "paramProcType" => methodParams.actionData.GetParamProcType(),
                _ => ProcType.NONE,
            };
        }

        public LootTableData GetLootTable(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "paramLootTableData" => methodParams.actionData.GetParamLootTableData(),
                _ => null,
            };
        }

        public QuestSetData GetQuestSet(string portName, ActionNodeMethodParameters methodParams)
        {
            return portName switch
            {
                "paramQuestSetData" => methodParams.actionData.GetParamQuestSetData(),
                _ => null,
            };
        }

        /// <summary>
        /// Output port declarations. Each field name is the literal that the getters above switch
        /// on, and Multiple lets one port feed any number of inputs.
        /// </summary>
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortInteger paramInt = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortInteger paramInt2 = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortInteger paramPercent1 = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortInteger paramPercent2 = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortFloat paramRangeMin = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortFloat paramRangeMax = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortString paramString = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortBool paramBool = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortStatusEffectId paramStatusEffectId = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortResourceType paramResourceType = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortStatData paramStatData = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortUnitData paramUnitData = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortTotemData paramTotemData = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortInteractableData paramInteractableData = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortPickupData paramPickupData = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortAbilityData paramAbilityData = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortPlayerRecordVariableData paramPlayerRecordVariableData = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortActionTags paramActionTags = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortProcType paramProcType = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortLootTableData paramLootTableData = new();
        [Output(connectionType: ConnectionType.Multiple), SerializeField] private PortQuestSetData paramQuestSetData = new();
    }
}
