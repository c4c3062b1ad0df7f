/*
 * Exposes the parameters of the ActionData running the current graph as typed output ports on one
 * graph node. Each typed getter receives the name of the port being read and matches it against
 * the nameof of one of the port fields declared at the bottom. It then reads the matching value
 * from methodParams.actionData at the time of the call, so nothing is cached on the node. A port
 * name a getter does not recognise yields that type's neutral value (0, empty string, false, NONE
 * or null), and the Try methods report it by returning false.
 */
using FixedPointy;
using LansaLix;
using LansaLix.Ares.WorldHandle;
using System.Collections.Generic;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.SetupNodes;

/// <summary>
/// DisallowMultipleNodes keeps each graph to a single instance of this node, so every read of
/// action parameters goes through the same node.
/// </summary>
[NodeTint("#A0A000")]
[DisallowMultipleNodes]
public sealed class ActionNodeActionParams : ActionNodeBase,
    IActionNodeInteger,
    IActionNodeFloat,
    IActionNodeString,
    IActionNodeBool,
    IActionNodeResourceType,
    IActionNodeStatData,
    IActionNodeStatusEffectId,
    IActionNodeUnitData,
    IActionNodeInteractableData,
    IActionNodeTotemData,
    IActionNodePickupData,
    IActionNodeAbilityData,
    IActionNodePlayerRecordVariableData,
    IActionNodeTagData,
    IActionNodeProcType,
    IActionNodeLootTableData,
    IActionNodeQuestSetData
{
    public override string GetDescription()
    {
        return $"Provides access to parameters from the ActionData that is using this graph";
    }

    /// <summary>
    /// Serves the four integer ports, and the two percent parameters come out as plain ints, so any
    /// scaling is left to the consumers. For example, reading port "paramInt2" returns
    /// GetParamInt2(), while a name such as "paramRangeMin" falls to the default and yields 0.
    /// </summary>
    public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramInt):
                return methodParams.actionData.GetParamInt();
            case nameof(paramInt2):
                return methodParams.actionData.GetParamInt2();
            case nameof(paramPercent1):
                return methodParams.actionData.GetParamPercent1();
            case nameof(paramPercent2):
                return methodParams.actionData.GetParamPercent2();
            default:
                return 0;
        }
    }

    /// <summary>
    /// Each range port calls GetParamRange() anew and takes one end of it. The fallback 0 becomes a
    /// fixed-point Fix zero, so a wrong port name reads as zero rather than failing.
    /// </summary>
    public Fix GetFloat(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramRangeMin):
                return methodParams.actionData.GetParamRange().GetMinRange();
            case nameof(paramRangeMax):
                return methodParams.actionData.GetParamRange().GetMaxRange();
            default:
                return 0;
        }
    }

    /// <summary>
    /// paramStatusEffectId is also served here, so a string input can read the status effect id as
    /// text. The default branch gives string.Empty rather than null.
    /// </summary>
    public string GetString(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramString):
                return methodParams.actionData.GetParamString();
            case nameof(paramStatusEffectId):
                return methodParams.actionData.GetParamStatusEffectId();
            default:
                return string.Empty;
        }
    }

    public bool GetBool(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramBool):
                return methodParams.actionData.GetParamBool();
            default:
                return false;
        }
    }

    /// <summary>
    /// Same lookup as the paramStatusEffectId case of GetString, reached through the
    /// status-effect-id interface instead, so both return the same value for that port.
    /// </summary>
    public string GetStatusEffectId(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramStatusEffectId):
                return methodParams.actionData.GetParamStatusEffectId();
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// An unknown port yields ResourceType.NONE, which callers cannot tell apart from an action
    /// whose resource parameter is itself NONE.
    /// </summary>
    public ResourceType GetResourceType(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramResourceType):
                return methodParams.actionData.GetParamResourceType();
            default:
                return ResourceType.NONE;
        }
    }

    /// <summary>
    /// The port carries the Guid string of the StatData, not the object. The assertion is evaluated
    /// on every call, whatever the port name, and reports through the Gameplay group with the
    /// action's DebugName. An unknown port then returns an empty string.
    /// </summary>
    public string GetStatData(string portName, ActionNodeMethodParameters methodParams)
    {
        Log.Assert(LogGroups.Gameplay, methodParams.actionData.GetParamStatData() != null, "Missing StatData for action data " + methodParams.actionData.DebugName);

        switch (portName)
        {
            case nameof(paramStatData):
                return methodParams.actionData.GetParamStatData().Guid;
            default:
                return "";
        }
    }

    /// <summary>
    /// Any other port returns null, so consumers must null-check the result before use.
    /// </summary>
    public UnitData GetUnitData(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramUnitData):
                return methodParams.actionData.GetParamUnitData();
            default:
                return null;
        }
    }
    
    /// <summary>
    /// The result is true only when the port is paramInteractableData and the action actually has
    /// interactable data. An unknown port sets value to null and returns false, so callers can
    /// branch on the result alone.
    /// </summary>
    public bool TryGetInteractableData(string portName, ActionNodeMethodParameters methodParams, out InteractableData value)
    {
        switch (portName)
        {
            case nameof(paramInteractableData):
                value = methodParams.actionData.GetParamInteractableData();
                break;
            default:
                value = null;
                break;
        }
        return value != null;
    }
    
    /// <summary>
    /// Same pattern as TryGetInteractableData, for totem data: false whenever value ends up null.
    /// </summary>
    public bool TryGetTotemData(string portName, ActionNodeMethodParameters methodParams, out TotemData value)
    {
        switch (portName)
        {
            case nameof(paramTotemData):
                value = methodParams.actionData.GetParamTotemData();
                break;
            default:
                value = null;
                break;
        }
        return value != null;
    }

    /// <summary>
    /// Same pattern again, for pickup data: a missing parameter and an unknown port both give false
    /// with a null value.
    /// </summary>
    public bool TryGetPickupData(string portName, ActionNodeMethodParameters methodParams, out PickupData value)
    {
        switch (portName)
        {
            case nameof(paramPickupData):
                value = methodParams.actionData.GetParamPickupData();
                break;
            default:
                value = null;
                break;
        }
        return value != null;
    }

    /// <summary>
    /// Any other port returns null.
    /// </summary>
    public AbilityData GetAbilityData(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramAbilityData):
                return methodParams.actionData.GetParamAbilityData();
            default:
                return null;
        }
    }

    /// <summary>
    /// Any other port returns null, so consumers must null-check the result.
    /// </summary>
    public PlayerRecordVariableData GetPlayerRecordVariableData(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramPlayerRecordVariableData):
                return methodParams.actionData.GetParamPlayerRecordVariableData();
            default:
                return null;
        }
    }

    /// <summary>
    /// Appends the Guid of each action tag to the caller's list without clearing it first, so tags
    /// from repeated calls accumulate. For any other port the list is left untouched. For example,
    /// with two tags on the action and an empty list passed in, the list ends holding two Guids.
    /// </summary>
    public void GetActionTags(string portName, ActionNodeMethodParameters methodParams, List<string> actionTags)
    {
        switch (portName)
        {
            case nameof(paramActionTags):
                foreach (ActionTagData actionTagData in methodParams.actionData.GetActionTags())
                {
                    actionTags.Add(actionTagData.Guid);
                }
                break;
        }
    }

    /// <summary>
    /// An unknown port yields ProcType.NONE, indistinguishable from an action whose proc type is
    /// NONE.
    /// </summary>
    public ProcType GetProcType(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramProcType):
                return methodParams.actionData.GetParamProcType();
            default:
                return ProcType.NONE;
        }
    }

    /// <summary>
    /// Any other port returns null.
    /// </summary>
    public LootTableData GetLootTable(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramLootTableData):
                return methodParams.actionData.GetParamLootTableData();
            default:
                return null;
        }
    }

    /// <summary>
    /// Any other port returns null.
    /// </summary>
    public QuestSetData GetQuestSet(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(paramQuestSetData):
                return methodParams.actionData.GetParamQuestSetData();
            default:
                return null;
        }
    }

    /// <summary>
    /// Every field name doubles as the port name that the getters above switch on through nameof,
    /// so renaming a field renames both the port and its case label. Graph connections saved under
    /// the old port name would then no longer match. Multiple lets one output feed any number of
    /// inputs.
    /// </summary>
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortInteger paramInt = new PortInteger();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortInteger paramInt2 = new PortInteger();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortInteger paramPercent1 = new PortInteger();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortInteger paramPercent2 = new PortInteger();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortFloat paramRangeMin = new PortFloat();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortFloat paramRangeMax = new PortFloat();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortString paramString = new PortString();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortBool paramBool = new PortBool();
    /// <summary>
    /// Read by both GetString and GetStatusEffectId.
    /// </summary>
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortStatusEffectId paramStatusEffectId = new PortStatusEffectId();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortResourceType paramResourceType = new PortResourceType();
    /// <summary>
    /// Surfaces as the StatData's Guid string, not the StatData object (see GetStatData).
    /// </summary>
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortStatData paramStatData = new PortStatData();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortUnitData paramUnitData = new PortUnitData();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortTotemData paramTotemData = new PortTotemData();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortInteractableData paramInteractableData = new PortInteractableData();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortPickupData paramPickupData = new PortPickupData();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortAbilityData paramAbilityData = new PortAbilityData();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortPlayerRecordVariableData paramPlayerRecordVariableData = new PortPlayerRecordVariableData();
    /// <summary>
    /// Read only through GetActionTags, which fills a caller-supplied list instead of returning a
    /// value.
    /// </summary>
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortActionTags paramActionTags = new PortActionTags();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortProcType paramProcType = new PortProcType();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortLootTableData paramLootTableData = new PortLootTableData();
    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortQuestSetData paramQuestSetData = new PortQuestSetData();
}
