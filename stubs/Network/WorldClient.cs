// Stand-in for the client's world connection (no world server or simulation here): the world state as the server last sent it, with the player's unit loaded as the server loads it (no prediction, so the predicted state is the same), the messages and commands sent to the server (a refresh of party membership sets the party of the members' units, as the world server does), and the server frames received, at the server's rate.
using System.Collections.Generic;
using System.Linq;
using LansaLix.Ares.Networking;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public sealed partial class WorldClient : WorldClient.IReadonly
    {
        private readonly WorldState worldState = new WorldState();
        private readonly WorldEngine worldEngine = new WorldEngine();
        private readonly BackendPartyService partyService = new BackendPartyService(null);
        private int mostRecentServerWorldStateFrame;
        private float timeInWorld;

        public List<object> SentMessages { get; } = new List<object>();
        public List<WorldCommand> BufferedWorldCommands { get; } = new List<WorldCommand>();

        public WorldState GetWorldState() => worldState;
        public WorldState.IReadonly GetWorldStateRo() => worldState;
        public WorldState.IReadonly GetPredictedWorldStateRo() => worldState;
        public WorldEngine.IReadonly GetWorldEngineRo() => worldEngine;
        public int GetMostRecentServerWorldStateFrameAckByClient() => mostRecentServerWorldStateFrame;

        public void SendMessageToServer(object message)
        {
            SentMessages.Add(message);
            if (message is ClientMessageRefreshPartyMembership refreshPartyMembership)
            {
                RefreshPartyMembership(refreshPartyMembership.GetPartyId());
            }
        }

        /// <summary>
        /// As the world server does: each member of the party as the backend keeps it who has a unit
        /// in the world is set in the party, with its leader and members.
        /// </summary>
        private void RefreshPartyMembership(string partyId)
        {
            if (string.IsNullOrEmpty(partyId))
            {
                return;
            }
            partyService.GetParty(new BackendPartyService.PartyRequestData { partyId = partyId }, (result, partyWrapper) =>
            {
                if (!result.Success || partyWrapper == null)
                {
                    return;
                }
                List<string> partyPlayerIds = partyWrapper.members.Select(member => member.playerId).ToList();
                string leaderPlayerId = partyWrapper.members.FirstOrDefault(member => member.isLeader)?.playerId ?? string.Empty;
                foreach (string playerId in partyPlayerIds)
                {
                    EntityHandle unit = worldState.GetUnitCombatDBRo().GetEntityHandleByPlayerId(playerId);
                    if (unit.IsValid)
                    {
                        worldEngine.ResolveWorldCommand(new WorldCommandSetPlayerParty(unit, partyId, leaderPlayerId, partyPlayerIds), worldState, new WorldStateChanges());
                    }
                }
            });
        }

        public void BufferWorldCommand(WorldCommand worldCommand)
        {
            BufferedWorldCommands.Add(worldCommand);
        }

        /// <summary>
        /// The server adds the player's unit to the world, an entity of it kept by the databases a
        /// player's save reads, and loads the character into it from the player data and character
        /// sheet given, as the world server does; its handle is returned.
        /// </summary>
        public EntityHandle JoinWorld(string playerId, string characterId, string displayName, PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet, AssetLibrary assetLibrary)
        {
            EntityHandle handle = worldState.GetEntityDB().AddEntity(EntityType.Unit);
            worldState.GetUnitCombatDB().AddPlayerUnit(handle, playerId, characterId, displayName);
            worldState.GetQuestDB().RegisterEntity(handle);
            worldState.GetCosmeticVaultDB().RegisterEntity(handle);
            worldState.GetFriendshipDB().RegisterEntity(handle);
            worldState.GetPlayerRecordDB().RegisterEntity(handle);
            worldState.GetSeasonDB().RegisterEntity(handle);
            worldState.GetCharacterClassDB().RegisterEntity(handle);
            LoadCharacterHelper.LoadCharacter(handle, playerData, characterSheet, SaveComponentHelper.saveComponentsNone, worldEngine, worldState, assetLibrary, new WorldStateChanges());
            return handle;
        }

        /// <summary>
        /// The server takes the player's unit out of the world the client leaves.
        /// </summary>
        public void LeaveWorld(EntityHandle handle)
        {
            EntityDBHelpers.RemoveEntity(worldState, handle);
        }

        /// <summary>
        /// The server's frames come at its 20 Hz: those due over the time in the world are received.
        /// </summary>
        public void ReceiveServerWorldStateFrames(float deltaTime)
        {
            timeInWorld += deltaTime;
            mostRecentServerWorldStateFrame = (int)(timeInWorld * SimUpdateRate.UpdateRateFixed + 0.001f);
        }

        public partial interface IReadonly
        {
            WorldState.IReadonly GetWorldStateRo();
            WorldState.IReadonly GetPredictedWorldStateRo();
        }
    }
}
