/*
 * Graph node that counts units of one team in the first active combat zone, optionally narrowed by
 * unit type and by a status effect. GetInteger gets the team's units from the combat database. It
 * drops each unit that fails the type test or is invulnerable, dead, pre-spawned or near death,
 * then applies the status-effect test. With no status effect id, every remaining unit counts once.
 * With one, the count comes from effect stacks, and a valid source entity further restricts which
 * effect instances are counted.
 */
using System.Collections.Generic;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [Node.NodeTint( "#A000A0" )]
    public sealed class GetNumConditionalUnitsNode : ActionNodeBase, IActionNodeInteger
    {
        /// <summary>
        /// May be left unset; an empty id turns the status-effect test off.
        /// </summary>
        [ActionNodePortCanBeNull]
        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortStatusEffectId statusEffectId = new PortStatusEffectId();

        /// <summary>
        /// May be left unset; when it resolves to InvalidEntity the status test ignores who applied
        /// the effect.
        /// </summary>
        [ActionNodePortCanBeNull]
        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortEntityHandle sourceEntityHandleNullable = new PortEntityHandle();

        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortTeam teamId = new PortTeam();

        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortUnitData unitData = new PortUnitData();
        
        [Output( ShowBackingValue.Never )]
        [UnityEngine.SerializeField] private PortInteger value = new PortInteger();

        public override string GetDescription()
        {
            return "Returns number of combat units with specified conditions in combat zone";
        }

        public int GetInteger( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName != nameof(value) )
            {
                return 0;
            }
            
            UnitCombatDB.IReadonly unitCombatDBRo = methodParams.worldStateRo.GetUnitCombatDBRo();
            StatusEffectDB.IReadonly statusEffectDBRo = methodParams.worldStateRo.GetStatusEffectDBRo();
            ScriptableObjectDB.IReadonly scriptableObjectDBRo = methodParams.worldStateRo.GetScriptableObjectDBRo();
            AssetLibrary assetLibrary = methodParams.assetLibrary;
            
            // because we use GetNumEffectiveStacks which needs this
            AbilityDB.IReadonly abilityDBRO = methodParams.worldStateRo.GetAbilityDBRo();

            
            EntityHandle sourceEntityHandle = GetPortEntityHandle( nameof(sourceEntityHandleNullable), methodParams );
            // Selects the branch later: a valid source switches counting from per-unit stacks to
            // per-effect-instance matching.
            bool hasValidSourceEntityHandle = sourceEntityHandle != EntityHandle.InvalidEntity;

            string statusEffectDataId = GetPortStatusEffectId( nameof(statusEffectId), methodParams );
            Team teamIdPortTeam = GetPortTeam( nameof(teamId), methodParams );
            
            UnitData requestedUnitType = GetPortUnitData( nameof(unitData), methodParams );

            // The team filter is applied by the database query itself, so units of other teams
            // never enter the loop.
            IEnumerable<EntityHandle> unitsInCombat = unitCombatDBRo.GetUnitsInCombatZone(
                methodParams.worldStateRo.GetCombatZoneDBRo().GetFirstActiveCombatZone(), teamId: teamIdPortTeam);

            int count = 0;
            
            foreach (EntityHandle combatUnitHandle in unitsInCombat)
            {
                string combatUnitID;
                // With a type requested, a unit whose GUID cannot be found or differs from the
                // type's GUID is skipped; with none requested, every unit passes.
                if( ((requestedUnitType != null) && ( false == scriptableObjectDBRo.TryGetGuid(combatUnitHandle, out combatUnitID, true) || ( requestedUnitType.Guid != combatUnitID ) ) ) )
                {
                    continue;
                }
                    
                // These units are excluded before any status check, so they never count even when
                // they carry the effect.
                if( unitCombatDBRo.GetInvulnerable( combatUnitHandle ) ||
                    unitCombatDBRo.GetIsDead( combatUnitHandle ) ||
                    unitCombatDBRo.IsPreSpawned( combatUnitHandle ) ||
                    unitCombatDBRo.GetIsNearDeath( combatUnitHandle ) )
                {
                    continue;
                }

                if( false == string.IsNullOrEmpty( statusEffectDataId ) )
                {
                    // The effect data is needed to compute effective stacks; if the id does not
                    // resolve to a StatusEffectData asset, the unit is skipped.
                    if( false == assetLibrary.TryGetData( statusEffectDataId, out StatusEffectData statusEffectData, true ) )
                    {
                        continue;
                    }

                    if( hasValidSourceEntityHandle )
                    {
                        IEnumerable<StatusEffectState.IReadOnly> statusEffects =
                            statusEffectDBRo.GetStatusEffects( combatUnitHandle );

                        // Each effect state that matches the id, has positive effective stacks and
                        // was applied by the source adds one, so a unit holding two such states
                        // adds two.
                        foreach( StatusEffectState.IReadOnly statusEffectState in statusEffects )
                        {
                            if( statusEffectState.StatusDataId != statusEffectDataId )
                            {
                                continue;
                            }
                            
                            if( statusEffectState.GetEffectiveStacks( abilityDBRO, statusEffectData ) <= 0 )
                            {
                                continue;
                            }

                            if( statusEffectState.SourceUnitEntityHandle != sourceEntityHandle )
                            {
                                continue;
                            }

                            ++count;
                        }
                    }
                    else
                    {
                        // Without a source, the unit counts once when its total effective stacks
                        // for the effect are above zero, whoever applied them.
                        if( statusEffectDBRo.GetNumEffectiveStacks( combatUnitHandle, statusEffectData, abilityDBRO ) <= 0 )
                        {
                            continue;
                        }
                        
                        ++count;
                    }
                }
                else
                {
                    // No status effect requested: every unit that passed the filters above counts
                    // once.
                    ++count;
                }
            }
            
            return count;
        }
    }
}
