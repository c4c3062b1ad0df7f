using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// The type of a port field of an action node. A port that takes a value holds, in its field,
    /// the value it gives when nothing is connected to it (its backing value).
    /// </summary>
    [Serializable]
    public abstract class PortValue<T>
    {
        [SerializeField] private T value;

        public T Value => value;
    }

    [Serializable] public sealed class PortInteger : PortValue<int> { }
    [Serializable] public sealed class PortFix : PortValue<Fix> { }
    [Serializable] public sealed class PortFloat : PortValue<float> { }
    [Serializable] public sealed class PortFixVec2 : PortValue<FixVec2> { }
    [Serializable] public sealed class PortBool : PortValue<bool> { }
    [Serializable] public sealed class PortString : PortValue<string> { }
    [Serializable] public sealed class PortRarityType : PortValue<RarityType> { }
    [Serializable] public sealed class PortTeam : PortValue<Team> { }
    [Serializable] public sealed class PortResourceType : PortValue<ResourceType> { }
    [Serializable] public sealed class PortStatData : PortValue<StatData> { }
    [Serializable] public sealed class PortUnitData : PortValue<UnitData> { }
    [Serializable] public sealed class PortPlayerRecordVariableData : PortValue<PlayerRecordVariableData> { }
    [Serializable] public sealed class PortActionTags : PortValue<List<ActionTagData>> { }

    // Ports with no backing value: the flow, the handles and ids known only while the graph runs,
    // and the outputs of the setup nodes.
    [Serializable] public sealed class PortControl { }
    [Serializable] public sealed class PortEntityHandle { }
    [Serializable] public sealed class PortStatusEffectHandle { }
    [Serializable] public sealed class PortInventoryHandle { }
    [Serializable] public sealed class PortStatusEffectId { }
    [Serializable] public sealed class PortTurnPhase { }
    [Serializable] public sealed class PortTotemData { }
    [Serializable] public sealed class PortInteractableData { }
    [Serializable] public sealed class PortPickupData { }
    [Serializable] public sealed class PortAbilityData { }
    [Serializable] public sealed class PortProcType { }
    [Serializable] public sealed class PortLootTableData { }
    [Serializable] public sealed class PortQuestSetData { }
}
