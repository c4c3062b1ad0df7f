/*
 * Runs PlayerRecordHelper.UpdatePlayerRecord once for each unit that the combat database lists on
 * the friendly team. The record GUID comes from the playerRecordVariableData port. Every path ends
 * by returning GetExitNode(), so the node never branches. Preview runs, and runs without a
 * writable world state, do no work.
 */
using LansaLix.SharedDataLoader;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs.ActionNodes
{
    [XNode.Node.NodeTint("#00A0A0")]
    public sealed class BroadcastPlayerRecordUpdateActionNode : ActionNodeBase
    {
        public override string GetDescription()
        {
            return "Increments the value of a player record for all friendly units in combat";
        }

        [SerializeField, Input] PortControl enter = new PortControl();
        [SerializeField, Output] PortControl exit = new PortControl();
        [SerializeField, Input] PortPlayerRecordVariableData playerRecordVariableData = new PortPlayerRecordVariableData();

        public override ActionNodeBase Resolve(ActionNodeMethodParameters methodParams, WorldStateChanges worldStateChanges)
        {
            // Preview returns before any port is read, so nothing is added to worldStateChanges.
            if (methodParams.isPreview) { return GetExitNode(); }

            if (methodParams.worldState == null)
            {
                Log.Warning(LogGroups.ActionStack, "Resolve called with a null world state, in non-preview mode");
                return GetExitNode();
            }

            PlayerRecordVariableData prVarData = GetPortPlayerRecordVariableData(nameof(playerRecordVariableData), methodParams);
            // The assert only logs; the null check below still skips the loop, so a missing record
            // never reaches the helper.
            Log.Assert(LogGroups.Gameplay, prVarData != null);

            if (prVarData != null)
            {
                // Units are listed from the read-only view, while each update is given the
                // writable worldState and the shared change list.
                foreach (EntityHandle entityHandle in methodParams.worldStateRo.GetUnitCombatDBRo().GetUnitsOnTeam(Team.Friendly))
                {
                    PlayerRecordHelper.UpdatePlayerRecord(entityHandle, prVarData.Guid, methodParams.worldEngine, methodParams.worldState, methodParams.assetLibrary, worldStateChanges);
                }
            }

            return GetExitNode();
        }
    }
}
