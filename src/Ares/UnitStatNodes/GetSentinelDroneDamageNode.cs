/*
 * Graph node that computes sentinel drone damage against a target by summing one contribution per
 * matching status effect on the caster. Each contribution starts from the base damage plus a stat
 * of the unit that applied that effect. It is then boosted by multipliers from the global stat tag
 * table for the attack's action tags, and floored. The sum is cut by the target's flat percentage
 * reduction and rounded up. All intermediate arithmetic runs in Fix fixed-point.
 */
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using XNode;

namespace LansaLix.Ares.UnitStatNodes
{
    [Node.NodeTint( "#A000A0" )]
    public sealed class GetSentinelDroneDamageNode : ActionNodeBase, IActionNodeInteger
    {
        [ActionNodePortCanBeNull]
        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortEntityHandle targetEntityHandle = new PortEntityHandle();
        
        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortInteger baseDamage = new PortInteger();

        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortStatData sentinelDroneDamageStat = new PortStatData();
        
        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortStatusEffectId statusEffectId = new PortStatusEffectId();
        
        [Input( ShowBackingValue.Unconnected, connectionType = ConnectionType.Override )]
        [UnityEngine.SerializeField] private PortActionTags actionTags = new PortActionTags();
        
        [Output( ShowBackingValue.Never )]
        [UnityEngine.SerializeField] private PortInteger value = new PortInteger();

        public override string GetDescription()
        {
            return "Returns the calculated amount for a sentinel drone damage attack from all sources";
        }

        public int GetInteger( string portName, ActionNodeMethodParameters methodParams )
        {
            if( portName != nameof(value) )
            {
                return 0;
            }

            UnitCombatDB.IReadonly unitCombatDBRo = methodParams.worldStateRo.GetUnitCombatDBRo();
            StatusEffectDB.IReadonly statusEffectDBRo = methodParams.worldStateRo.GetStatusEffectDBRo();
            
            GlobalGameData globalGameData = methodParams.assetLibrary.GetOrLoadGlobalGameData();

            EntityHandle casterEntityHandle = methodParams.casterEntityHandle;
            string statusEffectDataId = GetPortStatusEffectId( nameof(statusEffectId), methodParams );
            // nameof on this local gives the same text as the field's name, so the lookup still
            // addresses the target port.
            EntityHandle targetEntityHandle = GetPortEntityHandle( nameof(targetEntityHandle), methodParams );

            string sentinelDroneDamageStat = GetPortStatData( nameof(sentinelDroneDamageStat), methodParams );
            int baseDamage = GetPortInteger( nameof(baseDamage), methodParams );
            
            List<string> actionTags = new List<string>();
            // Fills the list with the attack's action tag GUIDs; they select which stat tag
            // entries boost the damage.
            GetPortActionTags( nameof(actionTags), methodParams, actionTags );

            int damage = 0;
            
            IEnumerable<StatusEffectState.IReadOnly> statusEffectsOnCaster = statusEffectDBRo.GetStatusEffects( casterEntityHandle );
            // Each effect instance with the requested id contributes separately, so two instances
            // from the same source add that source's damage twice; with no matching effect the
            // damage is zero.
            foreach( StatusEffectState.IReadOnly statusEffectOnCaster in statusEffectsOnCaster )
            {
                if( statusEffectOnCaster.StatusDataId != statusEffectDataId )
                {
                    continue;
                }

                EntityHandle sourceEntityHandle = statusEffectOnCaster.SourceUnitEntityHandle;
                
                // The flat stat bonus and the tag stats below are read from the effect's source
                // unit, not from the caster.
                int modifiedForSourceBaseDamage = baseDamage +
                                                  unitCombatDBRo.GetFunctionalStat( sourceEntityHandle,
                                                      sentinelDroneDamageStat );

                // boost by damage multiplier
                Fix boostMultiplier = Fix.Zero;

                IEnumerable<StatTagData.StatTagDataEntry> statTagDataEntries = globalGameData.GetStatTagData().StatTagEntries;
                foreach( var statTagDataEntry in statTagDataEntries )
                {
                    if( false == actionTags.Contains( statTagDataEntry.GetActionTag().Guid ) )
                    {
                        continue;
                    }

                    int funcStat = unitCombatDBRo.GetFunctionalStat( sourceEntityHandle, statTagDataEntry.GetStatData().Guid );
                    // Negative stat values are clamped to zero, so a tag entry can only raise the
                    // multiplier, never lower it.
                    funcStat = System.Math.Max( funcStat, 0 );
                    boostMultiplier += (Fix)funcStat * statTagDataEntry.GetDamageMultiplier();
                }
                
                // Example: base 10 plus stat 5 gives 15; one matching tag with stat 2 and
                // multiplier 0.25 gives a boost of 0.5, so floor(15 × 1.5) = floor(22.5) = 22.
                modifiedForSourceBaseDamage = (int)FixMath.Floor( (Fix)modifiedForSourceBaseDamage * (Fix.One + boostMultiplier) );

                damage += modifiedForSourceBaseDamage;
            }

            // Reduce by flat %
            Fix reductionFlatPercent = FixMath.Clamp( (Fix)unitCombatDBRo.GetFunctionalStat( targetEntityHandle, "pq6hlsOe" ),
                Fix.Zero, (Fix)100 );
            
            // The reduction was clamped to 0–100, so the factor stays between 0 and 1 and damage
            // never turns negative; continuing the example, two contributions of 22 give 44, and a
            // reduction of 30 gives ceil(44 × 0.7) = ceil(30.8) = 31.
            damage = (int)FixMath.Ceiling( (Fix)damage * (Fix.One - (reductionFlatPercent / (Fix)100) ) );

            return damage;
        }
    }
}
