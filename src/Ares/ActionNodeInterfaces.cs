using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
    // The producer interfaces: a node gives the value of its output port of the named kind.
    public interface IActionNodeInteger { int GetInteger(string portName, ActionNodeMethodParameters methodParams); }
    /// <summary>
    /// Fixed-point values, so results match wherever the graph runs.
    /// </summary>
    public interface IActionNodeFix { Fix GetFix(string portName, ActionNodeMethodParameters methodParams); }
    /// <summary>
    /// Float ports are also read as Fix, so they stay fixed-point like IActionNodeFix.
    /// </summary>
    public interface IActionNodeFloat { Fix GetFloat(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeFixVec2 { FixVec2 GetFixVec2(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeBool { bool GetBool(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeString { string GetString(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeRarityType { RarityType GetRarityType(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeTeam { Team GetTeam(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeResourceType { ResourceType GetResourceType(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeTurnPhase { TurnPhase GetTurnPhase(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeProcType { ProcType GetProcType(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeEntityHandle { EntityHandle GetEntityHandle(string portName, ActionNodeMethodParameters methodParams); }
    /// <summary>
    /// A node implements this once for each handle type it gives.
    /// </summary>
    public interface IActionNodeWorldHandle<T> { Handle<T> GetHandle(string portName, ActionNodeMethodParameters methodParams); }
    /// <summary>
    /// Inventory handles get their own method name. A node can then give one beside a generic
    /// GetHandle without explicit implementations to split the two.
    /// </summary>
    public interface IActionNodeInventoryHandle { Handle<Inventory> GetInventoryHandle(string portName, ActionNodeMethodParameters methodParams); }

    /// <summary>
    /// Gives the guid of a stat.
    /// </summary>
    public interface IActionNodeStatData { string GetStatData(string portName, ActionNodeMethodParameters methodParams); }

    /// <summary>
    /// Status effects are given by their string id, not by their data asset.
    /// </summary>
    public interface IActionNodeStatusEffectId { string GetStatusEffectId(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeUnitData { UnitData GetUnitData(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeAbilityData { AbilityData GetAbilityData(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodePlayerRecordVariableData { PlayerRecordVariableData GetPlayerRecordVariableData(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeLootTableData { LootTableData GetLootTable(string portName, ActionNodeMethodParameters methodParams); }
    public interface IActionNodeQuestSetData { QuestSetData GetQuestSet(string portName, ActionNodeMethodParameters methodParams); }
    /// <summary>
    /// These three report through a bool and an out value, where the others return the value
    /// directly.
    /// </summary>
    public interface IActionNodeInteractableData { bool TryGetInteractableData(string portName, ActionNodeMethodParameters methodParams, out InteractableData value); }
    public interface IActionNodeTotemData { bool TryGetTotemData(string portName, ActionNodeMethodParameters methodParams, out TotemData value); }
    public interface IActionNodePickupData { bool TryGetPickupData(string portName, ActionNodeMethodParameters methodParams, out PickupData value); }

    /// <summary>
    /// Adds the guids of action tags to the list.
    /// </summary>
    public interface IActionNodeTagData { void GetActionTags(string portName, ActionNodeMethodParameters methodParams, List<string> actionTags); }
}
