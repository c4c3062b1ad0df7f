/*
 * Keeps the local player's party membership, invites, ranked-difficulty override and matchmaking
 * state in step with a backend party service, and sends party notices through the messaging system
 * and local chat. The shared State object holds the party id, the member list, pending invite
 * methods and the matchmaking flags, and Components bundles it with the other system states this
 * code reads. Update runs each frame: in WorldTransitionIn it restores a candidate party or
 * creates a solo one, in World it polls server messages and timers, and then it dispatches the
 * subscribed events and invokes DeferredCallbacks. Most backend replies queue a closure on
 * DeferredCallbacks instead of changing state on the spot, so their results land inside a later
 * Update call. Most membership changes end in SetParty, which installs the new members and runs
 * the analytics, rank and chat follow-ups.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;
using LansaLix.AnalyticsTracking;
using LansaLix.EcsEventSystem;
using LansaLix.Loading;
using LansaLix.SharedDataLoader;
using LansaLix.Logging;
using LansaLix.ReplaySystem;
using SystemTime = LansaLix.ReplaySystem.SystemTime;
using LansaLix.Ares.WorldGen;
using static LansaLix.LogGroups;

namespace LansaLix
{
    /// <summary>
    /// Party subsystem that keeps the client's party membership, invites and matchmaking in sync with the backend.
    /// </summary>
    public sealed class PartySystem : EcsSystem<PartySystem.Components>
    {
        /// <summary>
        /// References this system reads while it runs. Init copies them from the application state.
        /// Deinit clears only the three world-state read views, so the remaining references stay
        /// set until Init runs again.
        /// </summary>
        public sealed class Components : EcsComponents
        {
            public IPlayerAccountSystemState playerAccount;
            public LansaLix.Ares.UnitCombatDB.IReadonly unitCombatDB;
            public LansaLix.Ares.WorldGenerationDB.IReadonly worldGenerationDB;
            public LansaLix.Ares.GlobalGameData globalGameData;
            public ClientConfig.IReadonly clientConfig;
            public LansaLix.Ares.WorldState.IReadonly worldState;
            public LansaLix.SharedDataLoader.AssetLibrary assetLibrary;
            public AnalyticsIdentity.IReadonly analyticsIdentity;
            public LocalizationSystem.State.IReadonly localizationRo;
            public PreferencesSystem.State preferencesSystem;
            public NetworkSystem.State network;
            public EventSystemState events;
            public State party;
            public GameFsmSystem.State gameFsm;
            public MessagingSystem.State messaging;
            public ScreenSystem.State screens;
            public LansaLix.Ares.WorldClient worldClient;

            public override void Init(ClientApplicationState appState, GameState gameState)
            {
                this.playerAccount = appState.PlayerAccount;
                // unitCombatDB and worldGenerationDB come from the predicted world state, while
                // worldState below is the non-predicted view. Handlers use whichever field they
                // name, so the two views are mixed in this class.
                this.unitCombatDB = appState.GetWorldClientRo().GetPredictedWorldStateRo().GetUnitCombatDBRo();
                this.worldGenerationDB = appState.WorldClient.GetPredictedWorldStateRo().GetWorldGenerationDBRo();
                // Loaded once here. The RankedDifficultyData tier tables used by all the
                // rank-override code are read through this reference.
                this.globalGameData = appState.AssetLibrary.GetOrLoadGlobalGameData();
                this.clientConfig = appState.GetClientConfigRo();
                this.worldState = appState.WorldClient.GetWorldStateRo();
                this.assetLibrary = appState.AssetLibrary;
                this.analyticsIdentity = appState.AnalyticsIdentity;
                this.localizationRo = appState.GetLocalizationRo();
                this.preferencesSystem = appState.Preferences;
                this.gameFsm = appState.GameFsm;
                this.network = appState.Network;
                this.events = appState.EventSystemState;
                // State is a class, so this field and the application's Party property share one
                // object. Other systems reading through IReadonly see changes made here at once.
                this.party = appState.Party;
                this.messaging = appState.Messaging;
                this.screens = appState.Screens;
                this.worldClient = appState.WorldClient;
            }

            public override void Deinit()
            {
                this.unitCombatDB = null;
                this.worldGenerationDB = null;
                this.worldState = null;
            }
        }

        /// <summary>
        /// Default for SetParty's partyMaxSize argument when a caller passes no size, for example
        /// on the solo-creation and candidate-restore paths.
        /// </summary>
        public const int PartyMaxSize = 4;

        /// <summary>
        /// Shared party state, changed by PartySystem and exposed to other systems through
        /// IReadonly. Strings start empty and Members starts as an empty array, so the queries
        /// below test with string.IsNullOrEmpty and Length.
        /// </summary>
        public class State : State.IReadonly
        {
            /// <summary>
            /// How a party came together. The value is stored per invited player id in
            /// pendingPartyInvites and reported once as a PartyFormedEvent when that player appears
            /// in a membership of more than one member.
            /// </summary>
            public enum PartyFormedMethod
            {
                None,
                SlashCommandInvite,
                ChatDisplayNameInvite,
                FriendInvite,
                Matchmaking
            }

            /// <summary>
            /// Bit flags, so a player can queue for several pools at once. Values start at bit 1,
            /// so Quick|Daily is 2|8 = 10 and bit 0 is not used. LastMatchmakingPool holds a single
            /// value, whose ToString is sent to the backend and to RequestPlacement.
            /// </summary>
            [Flags]
            public enum MatchmakingPool
            {
                Invalid = 0,
                Quick = 1 << 1,
                Deep = 1 << 2,
                Daily = 1 << 3
            }

            /// <summary>
            /// Same flag layout as MatchmakingPool. Accepting three- or four-player matches is
            /// Three|Four = 4|8 = 12, which is passed to the backend as it is.
            /// </summary>
            [Flags]
            public enum MatchmakingPartySize
            {
                Invalid = 0,
                Two = 1 << 1,
                Three = 1 << 2,
                Four = 1 << 3
            }

            /// <summary>
            /// IsRankedModeDifficultyLevelOverridden tests for inequality with this value, while
            /// SetParty's leader clamp tests for values greater than it.
            /// </summary>
            public const int RankedModeOverrideNotSet = -1;

            public const int DefaultTimeBetweenPartiesRefresh = 1;

            /// <summary>
            /// Seconds between matchmaking pings that Update sends while matchmaking is in progress
            /// and the ping timer is on.
            /// </summary>
            public const int MatchmakingPingTimerIntervalSeconds = 15;

            /// <summary>
            /// Service replies add closures here. Update hands the queue to InvokeAll after event
            /// handling, and each closure receives the Components current at that time.
            /// </summary>
            public DeferredCallbacks<Components> DeferredCallbacks { get; } = new DeferredCallbacks<Components>();

            /// <summary>
            /// Holds the subscriptions made in Initialize. Update calls HandleEvents on it and
            /// Deinitialize removes them all.
            /// </summary>
            public EventHandlers<Components> EventHandlers { get; } = new EventHandlers<Components>(SystemId.PartySystem, logSubsys: Engine);

            /// <summary>
            /// An empty string means no party. IsInParty, IsInSoloParty and IsPartyValid all depend
            /// on this value.
            /// </summary>
            public string PartyId { get; set; } = string.Empty;

            /// <summary>
            /// The party to restore during WorldTransitionIn. Update sends one GetParty request for
            /// it and then empties it, so the lookup is made once each time it is set.
            /// </summary>
            public string CandidatePartyId { get; set; } = string.Empty;

            /// <summary>
            /// Active run session of a restored party. It is cleared on the first World frame in
            /// which the network reports FullySynced.
            /// </summary>
            public string CandidateGameSessionId { get; set; } = string.Empty;

            public PartyMember[] Members { get; set; } = new PartyMember[0];

            public PlayerAppearanceCache PlayerAppearanceCache { get; } = new PlayerAppearanceCache();

            /// <summary>
            /// Holds a difficulty value, namely a tier's StartingThreshold as written by
            /// TrySetRankOverride, and not a tier index. DifficultyHelper.GetTierLevel maps it back
            /// to a tier.
            /// </summary>
            public int RankedModeDifficultyLevelOverride { get; set; } = RankedModeOverrideNotSet;

            /// <summary>
            /// Set on entering WorldTransitionIn and consumed on the next World frame of Update,
            /// which takes the join-run path instead if ShouldSendPartyJoinRunNotification is also
            /// set.
            /// </summary>
            public bool ShouldSendPartyRunStartNotification { get; set; }

            /// <summary>
            /// Read and cleared only inside the run-start branch of Update, so it has an effect
            /// only together with ShouldSendPartyRunStartNotification.
            /// </summary>
            public bool ShouldSendPartyJoinRunNotification { get; set; }

            /// <summary>
            /// True while a backend request for the candidate or solo party is outstanding. While
            /// it is true, Update does not start a solo party creation.
            /// </summary>
            public bool PartyInitializing { get; set; }

            /// <summary>
            /// Set when the accept/decline dialog opens. It is cleared when the player declines or
            /// when AcceptPartyInvite's party-change reply is handled, and while it is set, further
            /// incoming invites are rejected.
            /// </summary>
            public bool IsProcessingPartyInvite { get; set; }

            public bool IsRankedModeDifficultyLevelOverridden
            {
                get
                {
                    return RankedModeDifficultyLevelOverride != RankedModeOverrideNotSet;
                }
            }

            /// <summary>
            /// True between sending a rank override and handling its deferred reply. Rank set and
            /// reset events are refused with a busy message during that time.
            /// </summary>
            public bool RankedModeOverrideProcessing { get; set; }

            /// <summary>
            /// Maps a player id to the way that player was invited. A later invite to the same id
            /// overwrites the method, and reading the entry removes it.
            /// </summary>
            private Dictionary<string, PartyFormedMethod> pendingPartyInvites = new Dictionary<string, PartyFormedMethod>();

            public DateTime DateTimeLastReceivedPartyList { get; set; }

            public PartyWrapper[] PartyList { get; set; } = new PartyWrapper[0];

            public int CooldownDurationPartyListRefresh { get; set; } = DefaultTimeBetweenPartiesRefresh;

            public bool IsRefreshingJoinableList { get; set; }

            /// <summary>
            /// Set only in the reply to a successful AddToMatchmakingPools request, and cleared by
            /// MatchmakingLeave.
            /// </summary>
            public bool IsMatchmakingInProgress { get; set; }

            /// <summary>
            /// Match id and pool from the latest match-found event. MatchmakingLeave passes them
            /// back to the backend and then resets them.
            /// </summary>
            public string LastMatchId { get; set; } = string.Empty;

            /// <summary>
            /// Created switched off, so Update sends no pings until MatchmakingJoin starts the
            /// timer.
            /// </summary>
            public ExpirationTimer MatchmakingPingTimer { get; set; } = new ExpirationTimer(false, -1f);

            public MatchmakingPool LastMatchmakingPool { get; set; }

            /// <summary>
            /// True while the waiting-for-server dialog is shown after a confirmed match. Leaving
            /// the world closes that dialog and clears the flag, and MatchmakingJoin clears it too.
            /// </summary>
            public bool IsMatchmakingWaitingForServer { get; set; }

            /// <summary>
            /// Read-only view handed to other systems. It exposes the membership, leader, tier and
            /// matchmaking queries, but no setters and no invite bookkeeping.
            /// </summary>
            public interface IReadonly
            {
                string PartyId { get; }

                string CandidatePartyId { get; }

                bool IsInParty();

                bool IsInSoloParty();

                bool IsPartyValid();

                int GetNumPartyMembers();

                bool IsPartyLeader(string playerId, string characterId);

                bool IsPartyMember(EntityHandle handle, UnitCombatDB.IReadonly unitCombatDbRo);

                PartyMember GetPartyLeader();

                PartyMember[] Members { get; }

                string[] GetMemberPlayerIds();

                int RankedModeDifficultyLevelOverride { get; }

                bool IsRankedModeDifficultyLevelOverridden { get; }

                int GetPartyRankedModeTierLevel(GlobalGameData globalGameData, NetworkSystem.State.IReadonly networkRo,
                    UnitCombatDB.IReadonly unitCombatDbRo);

                PartyWrapper[] PartyList { get; }

                bool IsRefreshingJoinableList { get; }

                bool IsMatchmakingInProgress { get; }
            }

            public bool IsInParty()
            {
                return !string.IsNullOrEmpty(this.PartyId);
            }

            /// <summary>
            /// Requires a party id and exactly one member. Its negation is true both for a
            /// multi-member party and for having no party at all, which matters to callers that
            /// test !IsInSoloParty().
            /// </summary>
            public bool IsInSoloParty()
            {
                return IsInParty() && this.Members.Length == 1;
            }

            /// <summary>
            /// Resets only the id and the members. The rank override, pending invites and
            /// matchmaking fields keep their values.
            /// </summary>
            public void ClearParty()
            {
                PartyId = string.Empty;
                Members = new PartyMember[0];
            }

            /// <summary>
            /// Returns the first member flagged as leader, or null when no member is flagged or the
            /// list is empty.
            /// </summary>
            public PartyMember GetPartyLeader()
            {
                foreach (PartyMember pm in this.Members)
                {
                    if (pm.isLeader)
                    {
                        return pm;
                    }
                }
                return null;
            }

            /// <summary>
            /// Both the player id and the character id must match, ignoring case, so the same
            /// player on a different character is not treated as the leader.
            /// </summary>
            public bool IsPartyLeader(string playerId, string characterId)
            {
                PartyMember partyLeader = GetPartyLeader();
                return partyLeader != null &&
                       partyLeader.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase) &&
                       partyLeader.characterId.Equals(characterId, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Used in the asserts that follow membership changes. It differs from IsInParty only
            /// when an id is set but the member list is empty.
            /// </summary>
            public bool IsPartyValid()
            {
                return IsInParty() && this.Members.Length > 0;
            }

            public int GetNumPartyMembers()
            {
                return this.Members.Length;
            }

            /// <summary>
            /// Copies the ids into a new array in member order. An empty party gives an empty
            /// array.
            /// </summary>
            public string[] GetMemberPlayerIds()
            {
                string[] playerIds = new string[Members.Length];
                for (int i = 0; i < Members.Length; ++i)
                {
                    playerIds[i] = Members[i].playerId;
                }
                return playerIds;
            }

            public string[] GetMemberDisplayNames()
            {
                string[] displayNames = new string[Members.Length];
                for (int i = 0; i < Members.Length; ++i)
                {
                    displayNames[i] = Members[i].characterDisplayName;
                }
                return displayNames;
            }

            public void SetCandidatePartyId(string partyId)
            {
                CandidatePartyId = partyId;
            }

            /// <summary>
            /// Delegates matching an entity to a member to PartyMemberHelper, using the combat DB
            /// the caller supplies.
            /// </summary>
            public bool IsPartyMember(EntityHandle handle, UnitCombatDB.IReadonly unitCombatDbRo)
            {
                return PartyMemberHelper.Contains(Members, handle, unitCombatDbRo);
            }

            /// <summary>
            /// Uses indexer assignment, so a repeat invite to the same player replaces the earlier
            /// method instead of throwing.
            /// </summary>
            public void AddPendingPartyInvite(string playerId, PartyFormedMethod formedMethod)
            {
                this.pendingPartyInvites[playerId] = formedMethod;
            }

            /// <summary>
            /// Dictionary.Remove with an out value reads and deletes in one step, so each pending
            /// entry is reported at most once. An unknown id returns false and leaves formedMethod
            /// at its default, None.
            /// </summary>
            public bool TryGetPendingPartyInviteMethod(string playerId, out PartyFormedMethod formedMethod)
            {
                return this.pendingPartyInvites.Remove(playerId, out formedMethod);
            }

            /// <summary>
            /// An override takes priority and is converted from a difficulty value to a tier.
            /// Without one, the tier is the maximum allowed for the current members, computed from
            /// the local entity's combat stats.
            /// </summary>
            public int GetPartyRankedModeTierLevel(GlobalGameData globalGameData, NetworkSystem.State.IReadonly networkRo, UnitCombatDB.IReadonly unitCombatDbRo)
            {
                if (IsRankedModeDifficultyLevelOverridden)
                {
                    return DifficultyHelper.GetTierLevel(globalGameData, RankedModeDifficultyLevelOverride);
                }
                else
                {
                    return DifficultyHelper.GetMaxPartyTierLevel(networkRo.LocalEntityHandle, unitCombatDbRo, globalGameData, this.Members);
                }
            }
        }

        /// <summary>
        /// Every party event enters through these subscriptions, and the handlers are dispatched
        /// from Update's HandleEvents call. Events this system raises itself, such as
        /// EventPartyRefresh, EventPartyLeave, EventPartyRankSet and EventPartyMatchmakingEnd, come
        /// back through the same handlers.
        /// </summary>
        public override void Initialize(Components comps)
        {
            comps.party.EventHandlers.Subscribe<EventSlashCommand>(comps.events, HandleEventSlashCommand);
            comps.party.EventHandlers.Subscribe<EventPartyInviteSend>(comps.events, HandleEventPartyInviteSend);
            comps.party.EventHandlers.Subscribe<EventPartyInvite>(comps.events, HandleEventPartyInvite);
            comps.party.EventHandlers.Subscribe<EventPartyRefresh>(comps.events, HandleEventPartyRefresh);
            comps.party.EventHandlers.Subscribe<EventOnStageObjectivesComplete>(comps.events, HandleEventOnStageObjectivesComplete);
            comps.party.EventHandlers.Subscribe<EventPartyRunAbandon>(comps.events, HandleEventPartyRunAbandon);
            comps.party.EventHandlers.Subscribe<EventLogOut>(comps.events, HandleEventLogOut);
            comps.party.EventHandlers.Subscribe<EventPartyLeave>(comps.events, HandleEventPartyLeave);
            comps.party.EventHandlers.Subscribe<EventPartyRefreshed>(comps.events, HandleEventPartyRefreshed);
            comps.party.EventHandlers.Subscribe<EventOnStageChunkUnlocked>(comps.events, HandleEventOnStageChunkUnlocked);
            comps.party.EventHandlers.Subscribe<EventPartyMatchmakingMatchFound>(comps.events, HandleEventPartyMatchmakingMatchFound);
            comps.party.EventHandlers.Subscribe<EventPartyMatchmakingMatchConfirmed>(comps.events, HandleEventPartyMatchmakingMatchConfirmed);
            comps.party.EventHandlers.Subscribe<EventPartyMatchmakingMatchCanceled>(comps.events, HandleEventPartyMatchmakingMatchCanceled);
            comps.party.EventHandlers.Subscribe<EventPartyMatchmakingStart>(comps.events, HandleEventPartyMatchmakingStart);
            comps.party.EventHandlers.Subscribe<EventPartyMatchmakingEnd>(comps.events, HandleEventPartyMatchmakingEnd);
            comps.party.EventHandlers.Subscribe<EventPartyRankReset>(comps.events, HandleEventPartyRankReset);
            comps.party.EventHandlers.Subscribe<EventPartyRankSet>(comps.events, HandleEventPartyRankSet);
            comps.party.EventHandlers.Subscribe<EventCharacterRename>(comps.events, HandleEventCharacterRename);
            comps.party.EventHandlers.Subscribe<EventOnSinglePlayerRankModified>(comps.events, HandleEventOnSinglePlayerRankModified);
            comps.party.EventHandlers.Subscribe<EventOnPartyRankChanged>(comps.events, HandleEventOnPartyRankChanged);
        }

        /// <summary>
        /// Removes every subscription registered in Initialize from the shared event system.
        /// </summary>
        public override void Deinitialize(Components comps)
        {
            comps.party.EventHandlers.UnsubscribeAll(comps.events);
        }

        /// <summary>
        /// The loading wait holds the transition open until IsInParty is true, that is, until
        /// Update's candidate restore or solo creation has reached SetParty from its deferred
        /// callback.
        /// </summary>
        public override void OnEnterState_WorldTransitionIn(Components comps)
        {
            comps.gameFsm.prolongingGameStateTransition.AddWait(
                new WaitForPredicate("PlayerInParty", 
                    (LoadingWaitList.Components a) => a.appState.GetPartyRo().IsInParty(), 
                    null, LoadingScreen.DisplayStyle.FullScreen));
            // Picked up on the first World frame, where Update sends either the run-start or the
            // join-run notice.
            comps.party.ShouldSendPartyRunStartNotification = true;
        }

        public override void OnEnterState_World(Components comps)
        {
            // Tells the world server which party this client belongs to. SetParty sends the same
            // message whenever the membership changes later.
            if (!String.IsNullOrEmpty(comps.party.PartyId))
            {
                comps.worldClient.SendMessageToServer(new ClientMessageRefreshPartyMembership(comps.party.PartyId));
            }

            // Only in the hub: the local SubscriptionTierLevel stat is sent to the party metadata
            // as the ranked difficulty, and then a saved solo rank preference is reapplied if it
            // differs.
            if (WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDB))
            {
                int subscriptionTierLevel = comps.unitCombatDB.GetFunctionalStat(comps.network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevel);
                var requestData = new BackendPartyService.PartyRequestData()
                {
                    partyId = comps.party.PartyId,
                    playerId = comps.playerAccount.PlayerId,
                    rankedModeDifficultyLevel = subscriptionTierLevel
                };

                // Might want to make this a deferred call on the actual ModifyParty result being handled; however,
                // since we're essentially disconnected from party immediately after this single player response,
                // we may not want to wait for even singleplayer to send this custom party request above.

                comps.network.PartyService?.ModifyPartyMetadata(requestData);

                // if this is a single player party, apply the saved solo rank override
                SetSoloRankOverrideIfNecessary(comps);
            }
        }

        /// <summary>
        /// When the target state is EndRun, OnEnterState_EndRunTransitionOut sends the same
        /// change-world notice, so the party hears about the move either way.
        /// </summary>
        public override void OnEnterState_WorldTransitionOut(Components comps, bool transitionInFailed)
        {
            // Don't try to do party network stuff if we are heading to the menu
            if (comps.gameFsm.gameStateTarget.gameState != GameState.EndRun)
            {
                TrySendPartyChangeWorld(comps);
            }

            // A world transition ends the wait for the server, so the waiting dialog opened after
            // match confirmation is closed here.
            if (comps.party.IsMatchmakingWaitingForServer)
            {
                comps.party.IsMatchmakingWaitingForServer = false;
                comps.events.AddEvent(EventScreenClose.Create(ScreenName.PartyMatchmakingDialog));
            }
        }

        public override void OnEnterState_EndRunTransitionOut(Components comps, bool transitionInFailed)
        {
            TrySendPartyChangeWorld(comps);
        }

        /// <summary>
        /// Before shutdown, asks the backend to remove the player from the last matchmaking pool
        /// and resets the local matchmaking fields.
        /// </summary>
        public override void OnEnterState_ShutDownTransitionIn(Components comps)
        {
            if (comps.party.IsMatchmakingInProgress)
            {
                MatchmakingLeave(comps);
            }
        }

        /// <summary>
        /// Sends the change-world notice to the other members only when not in a solo party,
        /// because a one-member party has no one else to notify.
        /// </summary>
        private void TrySendPartyChangeWorld(Components comps)
        {
            if (!comps.party.IsInSoloParty())
            {
                comps.messaging.SendPartyChangeWorld(comps.party.PartyId, comps.party.Members);
            }
        }

        /// <summary>
        /// Nothing runs until the account has a player id, including event dispatch and deferred
        /// callbacks. The state-specific polling comes first, and the events it raises and the
        /// callbacks it queues are handled by the HandleEvents and InvokeAll calls at the end.
        /// </summary>
        public override void Update(Components comps, GameState gameState)
        {
            if(String.IsNullOrEmpty(comps.playerAccount.PlayerId))
            {
                return;
            }

            if (gameState == GameState.WorldTransitionIn)
            {
                // Restoring a candidate party takes priority over creating a solo party.
                if (!string.IsNullOrEmpty(comps.party.CandidatePartyId))
                {
                    // Set before the request so that the solo-creation branch below stays idle
                    // while the lookup is in flight. The deferred callback clears it on both
                    // outcomes, so a failed restore falls through to solo creation on a later
                    // frame.
                    comps.party.PartyInitializing = true;
                    Log.Info(Party, $"Player candidate partyId {comps.party.CandidatePartyId}");
                    // Captured as a local because the service callback runs later and queues its
                    // work on this State's DeferredCallbacks.
                    State party = comps.party;
                    comps.network.PartyService?.GetParty(new BackendPartyService.PartyRequestData() { partyId = comps.party.CandidatePartyId }, (result, partyWrapper) =>
                    {
                        party.DeferredCallbacks.AddCallback((a) =>
                        {
                            // A reply with zero members is treated as not found, so SetParty only
                            // receives a non-empty member list here.
                            if(result.Success && partyWrapper != null && partyWrapper.members.Length > 0)
                            {
                                SetParty(a, partyWrapper.partyId, partyWrapper.members, partyWrapper.rankedModeDifficultyLevelOverride);
                                a.party.CandidateGameSessionId = partyWrapper.activeRunGameSessionId;
                                Log.Info(Party, $"Player candidate partyId {partyWrapper.partyId} restored with {partyWrapper.members.Length} members and activeRunGameSessionId {partyWrapper.activeRunGameSessionId}");
                            }
                            else
                            {
                                Log.Info(Party, $"Player candidate partyId was not found or couldn't be loaded.");
                            }
                            a.party.PartyInitializing = false;
                        });
                    });
                    // Cleared right after the request is issued, so it is not sent again on the
                    // next frame.
                    comps.party.CandidatePartyId = string.Empty;
                }
                else if(!comps.party.PartyInitializing && !comps.party.IsInParty())
                {
                    Log.Info(Party, "Player not in a party - creating solo party");
                    // Reached only when there is no candidate, no request in flight and no party.
                    // CreateSoloParty sets PartyInitializing, which stops this branch from
                    // repeating.
                    CreateSoloParty(comps);
                }
            }
            else if(gameState == GameState.World)
            {
                // CandidateGameSessionId lasts only until the network is fully synced in the World
                // state.
                if (comps.network.FullySynced && !String.IsNullOrEmpty(comps.party.CandidateGameSessionId))
                {
                    comps.party.CandidateGameSessionId = String.Empty;
                }

                // One-shot flag, cleared before branching so the notice goes out once per world
                // entry.
                if (comps.party.ShouldSendPartyRunStartNotification)
                {
                    comps.party.ShouldSendPartyRunStartNotification = false;

                    Log.Info(Party, $"ShouldSendPartyRunStartNotification was true for partyId: {comps.party.PartyId}");

                    if (comps.party.ShouldSendPartyJoinRunNotification)
                    {
                        comps.party.ShouldSendPartyJoinRunNotification = false;
                        HandlePartyJoinRun(comps);
                    }
                    else
                    {
                        HandlePartyRunStart(comps);
                    }
                }

                // Ten seconds after the backend's next daily-challenge time has passed, the stored
                // time is reset and a party refresh is raised. For a time T, the refresh fires on
                // the first World frame after T+10s. Null and DateTime.MaxValue are treated as no
                // pending time.
                DateTime? newDailyChallengeDateTimeUtc = comps.network.HttpRequest?.Default.GetNewDailyChallengeAvailableDateTimeUtc();
                if (newDailyChallengeDateTimeUtc != null
                    && newDailyChallengeDateTimeUtc != DateTime.MaxValue
                    && newDailyChallengeDateTimeUtc.Value.AddSeconds(10f) < SystemTime.DateTime.UtcNow)
                {
                    comps.network.HttpRequest?.Default.ResetNewDailyChallengeAvailableDateTimeUtc();
                    comps.events.AddEvent(EventPartyRefresh.Create());
                }

                // When the timer is on and has expired, it is restarted for another interval
                // before the ping goes out. Pings therefore repeat every 15 seconds for as long as
                // matchmaking lasts.
                if (comps.party.IsMatchmakingInProgress && comps.party.MatchmakingPingTimer.IsTimerOn() && comps.party.MatchmakingPingTimer.IsTimerExpired())
                {
                    comps.party.MatchmakingPingTimer.StartTimer(State.MatchmakingPingTimerIntervalSeconds);
                    comps.network.PartyService?.PingMatchmaking(new BackendPartyService.PingMatchmakingRequestData()
                    {
                        playerId = comps.playerAccount.PlayerId
                    });
                }

                // Polls for a kick notice. If the kicked id is this player's (ignoring case), the
                // player leaves with isKick set, so no leave notice goes to the old party.
                // Otherwise another member was removed and the membership is refreshed.
                ServerMessageKickPartyMember serverMessageKickPartyMember = comps.network.NetworkManager?.CheckForServerMessage<ServerMessageKickPartyMember>(FbServerMessageType.FbServerMessageKickPartyMember);

                if (serverMessageKickPartyMember != null)
                {
                    if (serverMessageKickPartyMember.GetPlayerIdToKick().Equals(comps.playerAccount.PlayerId, StringComparison.OrdinalIgnoreCase))
                    {
                        LeaveCurrentParty(comps, isKick: true);
                    }
                    else
                    {
                        comps.events.AddEvent(EventPartyRefresh.Create());
                    }
                }

                // A server-requested refresh is turned into the same EventPartyRefresh that the
                // other paths use.
                ServerMessagePartyRefresh serverMessagePartyRefresh = comps.network.NetworkManager?.CheckForServerMessage<ServerMessagePartyRefresh>(FbServerMessageType.FbServerMessagePartyRefresh);

                if (serverMessagePartyRefresh != null)
                {
                    comps.events.AddEvent(EventPartyRefresh.Create());
                }

                // Rename from the server: the membership is refreshed so display names update, and
                // a world-state change is raised so HandleEventCharacterRename can update the
                // account name when the renamed unit is the local one.
                ServerMessageRenameCharacter serverMessageRenameCharacter = comps.network.NetworkManager?.CheckForServerMessage<ServerMessageRenameCharacter>(FbServerMessageType.FbServerMessageRenameCharacter);

                if (serverMessageRenameCharacter != null)
                {
                    comps.events.AddEvent(EventPartyRefresh.Create());
                    comps.events.AddEvent(EventWorldStateChange<WorldStateChangeCharacterRename, EventCharacterRename>.Create(new WorldStateChangeCharacterRename(comps.network.LocalEntityHandleInWorld, serverMessageRenameCharacter.GetNewName())));
                }
            }
            // Event dispatch runs in every game state once a player id exists, not only in World.
            comps.party.EventHandlers.HandleEvents(comps.events, comps, false);
            // Deferred callbacks run last, after the handlers have had a chance to queue more of
            // them.
            comps.party.DeferredCallbacks.InvokeAll(comps);
        }

        /// <summary>
        /// Invite and Leave need no role. Kick requires the leader of a multi-member party, and
        /// PartyName requires being in the hub and being the leader. Block, Unblock and Report are
        /// accepted here but do nothing.
        /// </summary>
        private void HandleEventSlashCommand(EventSlashCommand ev, bool wasQueued, Components comps)
        {
            switch (ev.Command)
            {
                case EventSlashCommand.SlashCommand.Invite:
                    SendPartyInviteToDisplayName(comps, ev.Argument);
                    break;
                case EventSlashCommand.SlashCommand.Kick:
                    // The leader check comes first, so a non-leader gets the leader-only message
                    // even while in a solo party.
                    if (!comps.party.IsPartyLeader(comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId))
                    {
                        comps.messaging.SendLocalGeneralMessage(MsgLocalizedText.Create(MsgLocKey.RemovingAPlayerOnlyByLeader), "");
                        break;
                    }

                    if (comps.party.IsInSoloParty())
                    {
                        comps.messaging.SendLocalGeneralMessage(MsgLocalizedText.Create(MsgLocKey.RemovingAPlayerOnlyInParty), "");
                        break;
                    }

                    HandlePartyKickForDisplayName(comps, ev.Argument);
                    break;
                case EventSlashCommand.SlashCommand.Leave:
                    LeaveCurrentParty(comps);
                    break;
                case EventSlashCommand.SlashCommand.PartyName:
                    if (!WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDB))
                    {
                        comps.messaging.SendLocalGeneralMessage(MsgLocalizedText.Create(MsgLocKey.PartyNameOnlySetInHub), "");

                        break;
                    }
                    else if (!comps.party.IsPartyLeader(comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId))
                    {
                        comps.messaging.SendLocalGeneralMessage(MsgLocalizedText.Create(MsgLocKey.PartyNameOnlySetByLeader), "");

                        break;
                    }
                    SetPartyName(ev.Argument, comps);
                    break;
                case EventSlashCommand.SlashCommand.Block:
                case EventSlashCommand.SlashCommand.Unblock:
                case EventSlashCommand.SlashCommand.Report:
                default:
                    break;
            }
        }

        /// <summary>
        /// Local chat warning used by the rank set and reset handlers when the player is not the
        /// leader.
        /// </summary>
        private void WarnRankedModeOverridePartyLeaderOnly(Components comps)
        {
            comps.messaging.SendLocalGeneralMessage(MsgLocalizedText.Create(MsgLocKey.TierOnlyAdjustedByLeader), "");
        }

        /// <summary>
        /// Local chat warning used when a rank change is requested while an earlier one is still
        /// being processed.
        /// </summary>
        private void WarnRankedModeOverrideBusy(Components comps)
        {
            comps.messaging.SendLocalGeneralMessage(MsgLocalizedText.Create(MsgLocKey.TierCantBeSet), "");
        }

        /// <summary>
        /// Sends an override, either a difficulty value or RankedModeOverrideNotSet, to the
        /// backend. In the deferred reply it reports success to doneCallback, clears the busy flag,
        /// starts a refresh and buffers a rank-change command for each member's entity. The member
        /// list used is the one held when the reply is handled, because RefreshParty's own reply
        /// arrives later.
        /// </summary>
        private void ModifyRankedModeDifficultyLevelOverride(int rankedModeDifficultyLevel, Components comps, Action<bool> doneCallback = null)
        {
            // Set before the request. HandleEventPartyRankSet and HandleEventPartyRankReset refuse
            // new requests while it is true.
            comps.party.RankedModeOverrideProcessing = true;

            var requestData = new BackendPartyService.PartyDifficultyLevelOverrideRequestData()
            {
                partyId = comps.party.PartyId,
                rankedModeDifficultyLevelOverride = rankedModeDifficultyLevel
            };

            State party = comps.party;
            comps.network.PartyService?.ModifyRankedModeDifficultyLevelOverride(requestData, result =>
            {
                party.DeferredCallbacks.AddCallback(a =>
                {
                    // doneCallback runs first, before the busy flag is cleared and before the
                    // refresh request is sent.
                    doneCallback?.Invoke(result.Success);

                    party.RankedModeOverrideProcessing = false;
                    RefreshParty(a);
                    foreach (var member in party.Members)
                    {
                        var eh = a.unitCombatDB.GetEntityHandleByPlayerIdCharacterId(member.playerId, member.characterId);
                        a.worldClient.BufferWorldCommand(new WorldCommandNotifyPartyRankChange(eh));
                    }
                });
            });
        }

        /// <summary>
        /// On a Local server the messaging system's mock path is used, and otherwise the notice
        /// goes through the real send. Both receive the current party id and members, plus an
        /// optional action string such as "partyrefresh".
        /// </summary>
        private void SendPartyNotification(Components comps, MsgLocalizedText partyNotification, string additionalAction = "")
        {
            if (comps.clientConfig.GetServerType() == ServerConfig.ServerType.Local)
            {
                comps.messaging.MockSendPartyNotification(comps.party.PartyId, comps.party.Members, partyNotification, ServerConfig.ServerType.Local, additionalAction);
            }
            else
            {
                comps.messaging.SendPartyNotification(comps.party.PartyId, comps.party.Members, partyNotification, additionalAction);
            }
        }

        /// <summary>
        /// Checks a requested tier and turns it into an override value. A tier above the party
        /// maximum is ignored, a tier below difficultyTierZero produces a chat message, the current
        /// tier changes nothing, the maximum clears the override, and any other tier stores that
        /// tier's StartingThreshold. For example, with max 5 and no override (so current is 5), a
        /// request for 5 does nothing, 6 logs a warning and 3 sends tier 3's threshold.
        /// </summary>
        private void TrySetRankOverride(Components comps, int newTier)
        {
            // Looks up the tier of the NeedlessDifficultyLevelData guid, which serves as the
            // lowest tier that can be set. If the lookup fails the request is dropped with an
            // error log.
            if (!DifficultyHelper.TryGetTierLevelByGuid(comps.globalGameData, DifficultyHelper.NeedlessDifficultyLevelData, out int difficultyTierZero))
            {
                Log.Error(GameData, $"Attempt to get tier data using guid {DifficultyHelper.NeedlessDifficultyLevelData} failed");
                return;
            }
            int maxDifficultyTier = DifficultyHelper.GetMaxPartyTierLevel(comps.network.LocalEntityHandle, comps.unitCombatDB, comps.globalGameData, comps.party.Members);
            // The current tier comes from the override when one is set. Without an override the
            // party is at its maximum tier.
            int currentRankedTierLevel = comps.party.RankedModeDifficultyLevelOverride != State.RankedModeOverrideNotSet ? DifficultyHelper.GetTierLevel(comps.globalGameData, comps.party.RankedModeDifficultyLevelOverride) : maxDifficultyTier;

            if (newTier > maxDifficultyTier)
            {
                Log.Warning(Gameflow, "Attempting to set a difficulty tier higher than the maximum allowed.");
                return;
            }

            // The message names the lowest settable tier by that tier's NameKey.
            if (newTier < difficultyTierZero)
            {
                DifficultyTierData difficulty = comps.globalGameData.RankedDifficultyData.DifficultyLevelData[difficultyTierZero];
                var message = MsgLocalizedText.Create(MsgLocKey.TierOnlyWhenAbove,
                    MsgLocalizedTextArg.CreateArg(
                        MsgLocArg.DifficultyName, MsgLocalizedText.Create(difficulty.NameKey))
                );
                comps.messaging.SendLocalGeneralMessage(message);
                return;
            }

            DifficultyTierData currentDifficultyLevelData = comps.globalGameData.RankedDifficultyData.DifficultyLevelData[currentRankedTierLevel];

            DifficultyTierData newDifficultyLevelData = comps.globalGameData.RankedDifficultyData.DifficultyLevelData[newTier];

            // At this point newTier is already between difficultyTierZero and maxDifficultyTier.
            if (newTier == currentRankedTierLevel)
            {
                return;
            }

            int newRankedModeDifficultyLevelOverride;

            // Choosing the maximum clears the override instead of fixing it, so
            // GetPartyRankedModeTierLevel follows the party maximum if the members change.
            if (newTier == maxDifficultyTier)
            {
                newRankedModeDifficultyLevelOverride = State.RankedModeOverrideNotSet;
            }
            else
            {
                newRankedModeDifficultyLevelOverride = newDifficultyLevelData.StartingThreshold;
            }

            State party = comps.party;
            // On success in a solo party, the chosen tier number is also saved as the solo
            // preference, capped at SubscriptionTierLevelMax, for SetSoloRankOverrideIfNecessary
            // to reapply later. For example, TierNumber 7 with a max of 5 saves 5.
            ModifyRankedModeDifficultyLevelOverride(newRankedModeDifficultyLevelOverride, comps, b =>
            {
                party.DeferredCallbacks.AddCallback(a =>
                    {
                        if (b && party.IsInSoloParty())
                        {
                            // The preference is not written when the local entity handle is
                            // invalid or absent from the combat DB.
                            if(a.network.LocalEntityHandle.IsValid && a.unitCombatDB.GetHasEntity(a.network.LocalEntityHandle))
                            {
                                int maxSubscriptionTierLevel = a.unitCombatDB.GetFunctionalStat(a.network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevelMax);
                                int newTierIndex = Math.Min(newDifficultyLevelData.TierNumber, maxSubscriptionTierLevel);
                                a.preferencesSystem.SoloRankOverride = newTierIndex;
                            }
                        }
                    }
                );
            });
        }

        /// <summary>
        /// Allowed only in the hub, checked here again even though the slash command checks it too.
        /// On success a rename notice with the "partyrefresh" action goes to the whole party. On
        /// failure only the local player is told.
        /// </summary>
        private void SetPartyName(string partyName, Components comps)
        {
            if (!WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDB))
            {
                return;
            }
            var requestData = new BackendPartyService.PartyNameRequestData()
            {
                partyId = comps.party.PartyId,
                name = partyName
            };

            State party = comps.party;
            comps.network.PartyService?.SetPartyName(requestData, (result) =>
            {
                party.DeferredCallbacks.AddCallback((a) =>
                {
                    if (result.Success)
                    {
                        MsgLocalizedText partyNameChange = MsgLocalizedText.Create(MsgLocKey.PartyRenamed, MsgLocArg.PartyName, partyName);
                        SendPartyNotification(a, partyNameChange, "partyrefresh");
                    }
                    else
                    {
                        a.messaging.SendLocalGeneralMessage(MsgLocalizedText.Create(MsgLocKey.PartyRenameFailed), "");
                    }
                });
            });
        }

        /// <summary>
        /// Sending an invite first ends any matchmaking in progress. The formed method is recorded
        /// before the invite is sent, so SetParty can credit the join when that player appears in
        /// the membership.
        /// </summary>
        private void HandleEventPartyInviteSend(EventPartyInviteSend ev, bool wasQueued, Components comps)
        {
            if (comps.party.IsMatchmakingInProgress)
            {
                comps.events.AddEvent(EventPartyMatchmakingEnd.Create());
            }

            comps.party.AddPendingPartyInvite(ev.PlayerId, ev.FormedMethod);
            SendPartyInviteToPlayerId(comps, ev.PlayerId);
        }

        /// <summary>
        /// Chain of checks for an incoming invite. Each refusal is sent back to the sender's
        /// connection with a reason: not in a world (no in-world handle, or a game state other than
        /// World), not solo (which also covers having no party), another invite already pending,
        /// not in the hub, or an invite without a game session. An invite that passes all of them
        /// is checked with the backend before the dialog opens.
        /// </summary>
        private void HandleEventPartyInvite(EventPartyInvite ev, bool wasQueued, Components comps)
        {
            var partyInvite = ev.GetPartyInvite();
            Log.Info(Party, $"Received party invite from partyId {partyInvite.partyId}");

            // Checked before the game state, and both not-in-world cases send the same
            // NotLoggedIntoAWorld text.
            if (comps.network.LocalEntityHandleInWorld.IsInvalid)
            {

                Log.Info(Party, $"Player doesn't have valid LocalEntityHandleInWorld - not added from invite to partyId: {partyInvite.partyId}");
                MsgLocalizedText notLoggedInMessage = MsgLocalizedText.Create(MsgLocKey.NotLoggedIntoAWorld, MsgLocArg.PlayerName, comps.playerAccount.PlayerDisplayName);
                comps.messaging.SendPartyInviteReject(partyInvite.partyId, partyInvite.fromConnectionId, notLoggedInMessage);
                return;
            }

            if (comps.gameFsm.GetGameStateCur().gameState != GameState.World)
            {
                Log.Info(Party, $"Player not in a world - not added from invite to partyId: {partyInvite.partyId}");
                MsgLocalizedText notLoggedInMessage = MsgLocalizedText.Create(MsgLocKey.NotLoggedIntoAWorld, MsgLocArg.PlayerName, comps.playerAccount.PlayerDisplayName);
                comps.messaging.SendPartyInviteReject(partyInvite.partyId, partyInvite.fromConnectionId, notLoggedInMessage);
                return;
            }

            if (!comps.party.IsInSoloParty())
            {
                Log.Info(Party, $"Player already in another party - not added from invite to partyId: {partyInvite.partyId}");
                MsgLocalizedText alreadyHasPartyMessage = MsgLocalizedText.Create(MsgLocKey.AlreadyInAnotherParty, MsgLocArg.PlayerName, comps.playerAccount.CurrentCharacterDisplayName);
                comps.messaging.SendPartyInviteReject(partyInvite.partyId, partyInvite.fromConnectionId, alreadyHasPartyMessage);
                return;
            }

            if (comps.party.IsProcessingPartyInvite)
            {
                Log.Info(Party, $"Player currently processing an invite - not added from invite to partyId: {partyInvite.partyId}");
                MsgLocalizedText alreadyHasPartyMessage = MsgLocalizedText.Create(MsgLocKey.AlreadyBeenInvited, MsgLocArg.PlayerName, comps.playerAccount.CurrentCharacterDisplayName);
                comps.messaging.SendPartyInviteReject(partyInvite.partyId, partyInvite.fromConnectionId, alreadyHasPartyMessage);
                return;
            }

            if (!WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDB))
            {
                Log.Info(Party, $"Player in a run - not added from invite to partyId: {partyInvite.partyId}");
                MsgLocalizedText alreadyHasPartyMessage = MsgLocalizedText.Create(MsgLocKey.IsInARun, MsgLocArg.PlayerName, comps.playerAccount.CurrentCharacterDisplayName);
                comps.messaging.SendPartyInviteReject(partyInvite.partyId, partyInvite.fromConnectionId, alreadyHasPartyMessage);
                return;
            }

            if (String.IsNullOrEmpty(partyInvite.gameSessionId))
            {
                MsgLocalizedText alreadyHasPartyMessage = MsgLocalizedText.Create(MsgLocKey.CannotJoinYourAtheneum, MsgLocArg.PlayerName, comps.playerAccount.CurrentCharacterDisplayName);
                comps.messaging.SendPartyInviteReject(partyInvite.partyId, partyInvite.fromConnectionId, alreadyHasPartyMessage);
                return;
            }

            // Checks the invitee's own current party, not the sender's. That party must have no
            // active run and must not be full.
            CheckIfPartyCanSendOrReceiveInvite(comps, comps.party.PartyId, (canReceiveInvite, comps) =>
            {
                // See if they can receive an invite from anyone first
                if (!canReceiveInvite)
                {
                    MsgLocalizedText message = MsgLocalizedText.Create(MsgLocKey.CannotAcceptInvite, MsgLocArg.PlayerName, comps.playerAccount.CurrentCharacterDisplayName);
                    comps.messaging.SendPartyInviteReject(partyInvite.partyId, partyInvite.fromConnectionId, message);
                    return;
                }

                var party = comps.party;
                // Set only when the dialog is about to open, so invites refused above do not block
                // later ones.
                party.IsProcessingPartyInvite = true;

                // Button 1 accepts, while button 2 and Escape decline. Both callbacks put their
                // work on DeferredCallbacks, so it runs inside Update with the Components current
                // at that time.
                var partyInviteParams = new SimpleDialogScreenVisual.OpenParams
                {
                    titleDialogType = DialogType.Party_PlayerInviteReceived,
                    stringParam = ("playerName", partyInvite.fromDisplayName),
                    button1Callback = () =>
                    {
                        party.DeferredCallbacks.AddCallback((a) =>
                        {
                            AcceptPartyInvite(a, partyInvite);
                        });
                    },
                    button2Callback = () =>
                    {
                        party.DeferredCallbacks.AddCallback((a) =>
                        {
                            MsgLocalizedText message = MsgLocalizedText.Create(MsgLocKey.DidntAcceptInvite, MsgLocArg.PlayerName, a.playerAccount.CurrentCharacterDisplayName);
                            a.messaging.SendPartyInviteReject(partyInvite.partyId, partyInvite.fromConnectionId, message);
                            // Declining clears the processing flag here, and accepting clears it
                            // in AcceptPartyInvite's reply.
                            a.party.IsProcessingPartyInvite = false;
                        });
                    },
                    escapeHotkeyAction = SimpleDialogScreenVisual.EscapeHotkeyAction.Button2
                };
                comps.events.AddEvent(EventScreenOpen.Create(ScreenName.GeneralDialog, partyInviteParams));
            });
        }

        private void HandleEventPartyRefresh(EventPartyRefresh ev, bool wasQueued, Components comps)
        {
            Log.Info(Party, $"Refreshing party membership");
            // Same refresh that the server-message and daily-challenge polling in Update trigger
            // through EventPartyRefresh.
            RefreshParty(comps);
        }

        /// <summary>
        /// The work is deferred. Solo parties return early, and multi-member parties only log the
        /// run end.
        /// </summary>
        private void HandleEventOnStageObjectivesComplete(EventOnStageObjectivesComplete ev, bool wasQueued, Components comps)
        {
            DeferredCallbacks<Components> deferredCallbacks = comps.party.DeferredCallbacks;

            Log.Info(Party, $"Handling stage objectives complete");

            deferredCallbacks.AddCallback((Components a) =>
            {
                if (a.party.IsInSoloParty())
                {
                    return;
                }

                Log.Info(Party, $"Party run end triggered for partyId: {a.party.PartyId}");
            });
        }

        private void HandleEventPartyRunAbandon(EventPartyRunAbandon ev, bool wasQueued, Components comps)
        {
            LeaveCurrentParty(comps);
        }

        private void HandleEventLogOut(EventLogOut ev, bool wasQueued, Components comps)
        {
            // isLogOut lets even a solo player give up membership, and a multi-member leave with
            // it set skips the return to the hub.
            LeaveCurrentParty(comps, true);
        }

        private void HandleEventPartyLeave(EventPartyLeave ev, bool wasQueued, Components comps)
        {
            LeaveCurrentParty(comps);
        }

        /// <summary>
        /// Raised by SetParty. Drops cached appearances for players no longer in Members.
        /// </summary>
        private void HandleEventPartyRefreshed(EventPartyRefreshed ev, bool wasQueued, Components comps)
        {
            comps.party.PlayerAppearanceCache.PruneEntries(comps.party.Members);
        }

        /// <summary>
        /// Applies only to a daily challenge whose absolute layer counter is exactly one above
        /// ABSOLUTE_LAYER_COUNTER_STARTING_VALUE. Every member is then marked as having played the
        /// challenge and submitted a score.
        /// </summary>
        private void SetPreviouslySubmittedDailyChallengeScoreIfNecessary(Components comps)
        {
            if (!comps.worldGenerationDB.GetIsDailyChallenge())
                return;

            if (comps.worldGenerationDB.GetAbsoluteLayerCounter() != WorldGenerationHelper.ABSOLUTE_LAYER_COUNTER_STARTING_VALUE + 1)
                return;
            
            foreach (PartyMember partyMember in comps.party.Members)
            {
                // Changes the PartyMember objects held in Members in place; no request is sent
                // from this method.
                partyMember.hasPreviouslySubmittedDailyChallengeScore = true;
                partyMember.hasPreviouslyPlayedDailyChallenge = true;
            }
        }

        private void HandleEventOnStageChunkUnlocked(EventOnStageChunkUnlocked ev, bool wasQueued, Components comps)
        {
            SetPreviouslySubmittedDailyChallengeScoreIfNecessary(comps);
        }

        private void HandleEventPartyMatchmakingStart(EventPartyMatchmakingStart ev, bool wasQueued, Components comps)
        {
            MatchmakingJoin(comps, ev.MatchmakingPools, ev.MatchmakingPartySizes);
        }

        private void HandleEventPartyMatchmakingEnd(EventPartyMatchmakingEnd ev, bool wasQueued, Components comps)
        {
            MatchmakingLeave(comps);
        }

        /// <summary>
        /// Checks run in this order: busy, then hub (ignored without a message elsewhere), then
        /// leader. On success the local override is cleared in a deferred callback, in addition to
        /// the refresh that ModifyRankedModeDifficultyLevelOverride starts.
        /// </summary>
        private void HandleEventPartyRankReset(EventPartyRankReset ev, bool wasQueued, Components comps)
        {
            if (comps.party.RankedModeOverrideProcessing)
            {
                WarnRankedModeOverrideBusy(comps);
                return;
            }

            if (!WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDB))
            {
                return;
            }

            if (!comps.party.IsPartyLeader(comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId))
            {
                WarnRankedModeOverridePartyLeaderOnly(comps);
                return;
            }

            State party = comps.party;
            ModifyRankedModeDifficultyLevelOverride(State.RankedModeOverrideNotSet, comps, b =>
            {
                party.DeferredCallbacks.AddCallback((a) =>
                    {
                        if (b)
                        {
                            a.party.RankedModeDifficultyLevelOverride = State.RankedModeOverrideNotSet;
                        }
                    }
                );
            });
        }

        /// <summary>
        /// Same checks and order as the reset handler. The range checks on the requested tier
        /// happen in TrySetRankOverride.
        /// </summary>
        private void HandleEventPartyRankSet(EventPartyRankSet ev, bool wasQueued, Components comps)
        {
            if (comps.party.RankedModeOverrideProcessing)
            {
                WarnRankedModeOverrideBusy(comps);
                return;
            }

            if (!WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDB))
            {
                return;
            }

            if (!comps.party.IsPartyLeader(comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId))
            {
                WarnRankedModeOverridePartyLeaderOnly(comps);
                return;
            }

            TrySetRankOverride(comps, ev.RankToSet);
        }

        /// <summary>
        /// Shows a 10-second match prompt. Accept, decline and timeout all answer through
        /// RespondToMatchmakingMatchFound, and accept also replaces the prompt with a
        /// waiting-for-others spinner. The prompt opens only after any open general or matchmaking
        /// dialog has closed.
        /// </summary>
        private void HandleEventPartyMatchmakingMatchFound(EventPartyMatchmakingMatchFound ev, bool wasQueued, Components comps)
        {
            // Captured so the dialog callbacks can queue work after this handler has returned.
            DeferredCallbacks<Components> deferredCallbacks = comps.party.DeferredCallbacks;
            var partyFoundParams = new SimpleDialogScreenVisual.OpenParams
            {
                titleDialogType = DialogType.Party_PartyFoundForPool,
                stringParam = ("poolDisplayName", comps.localizationRo.Localize(LocalizationHelper.ToRunTypeLocTableEntryKey(ev.Pool))),
                timerSeconds = 10,
                showTimer = true,
                button1Callback = () =>
                {
                    deferredCallbacks.AddCallback((a) =>
                    {
                        a.events.AddEvent(EventScreenClose.Create(ScreenName.PartyMatchmakingDialog,
                            () =>
                            {
                                a.events.AddEvent(EventScreenOpen.Create(ScreenName.PartyMatchmakingDialog, new SimpleDialogScreenVisual.OpenParams
                                {
                                    titleDialogType = DialogType.Party_WaitingForOthers,
                                    timerSeconds = 15,
                                    showTimer = false,
                                    showSpinner = true
                                }));
                            }));

                        RespondToMatchmakingMatchFound(a, true, ev.MatchId, ev.Pool, ev.PartyId);
                    });
                },
                button2Callback = () =>
                {
                    deferredCallbacks.AddCallback((b) =>
                    {
                        RespondToMatchmakingMatchFound(b, false, ev.MatchId, ev.Pool, ev.PartyId);
                    });
                },
                timerExpiredCallback = () =>
                {
                    deferredCallbacks.AddCallback((c) =>
                    {
                        RespondToMatchmakingMatchFound(c, false, ev.MatchId, ev.Pool, ev.PartyId);
                    });
                },
                escapeHotkeyAction = SimpleDialogScreenVisual.EscapeHotkeyAction.Button2
            };
            // Stored so that MatchmakingLeave can name this match and pool when removing the
            // player from the pools.
            comps.party.LastMatchId = ev.MatchId;
            comps.party.LastMatchmakingPool = ev.Pool;
            comps.events.AddEvent(EventScreensClose.Create(new ScreenName[] { ScreenName.GeneralDialog, ScreenName.PartyMatchmakingDialog }, () =>
            {
                comps.events.AddEvent(EventScreenOpen.Create(ScreenName.PartyMatchmakingDialog, partyFoundParams));
            }));
        }

        private void HandleEventPartyMatchmakingMatchConfirmed(EventPartyMatchmakingMatchConfirmed ev, bool wasQueued, Components comps)
        {
            // References are copied into locals because the refresh callback below runs later and
            // uses them from its closure.
            var playerAccount = comps.playerAccount;
            var party = comps.party;
            var globalGameData = comps.globalGameData;
            var worldEngineRo = comps.worldClient.GetWorldEngineRo();
            var worldStateRo = comps.worldState;
            var assetLibrary = comps.assetLibrary;
            var events = comps.events;

            // A confirmed match ends matchmaking; the EventPartyMatchmakingEnd handler calls
            // MatchmakingLeave.
            if (comps.party.IsMatchmakingInProgress)
            {
                comps.events.AddEvent(EventPartyMatchmakingEnd.Create());
            }

            // The refresh reply runs deferred. On success the waiting-for-server dialog appears,
            // and on failure an error dialog opens.
            RefreshParty(comps, success =>
            {
                if (success)
                {
                    events.AddEvent(EventScreenClose.Create(ScreenName.PartyMatchmakingDialog,
                    () =>
                    {
                        events.AddEvent(EventScreenOpen.Create(ScreenName.PartyMatchmakingDialog, new SimpleDialogScreenVisual.OpenParams
                        {
                            titleDialogType = DialogType.Party_WaitingForServer,
                            timerSeconds = 10,
                            showTimer = false,
                            showSpinner = true
                        }));

                        // Set inside the close callback, that is, once the old dialog has closed
                        // and the waiting dialog has been requested.
                        party.IsMatchmakingWaitingForServer = true;
                    }));

                    // Only the leader of a multi-member party requests run placement from here,
                    // using the freshly refreshed members.
                    if (!party.IsInSoloParty() && party.IsPartyLeader(playerAccount.PlayerId, playerAccount.CurrentCharacterId))
                    {
                        RequestPlacement(ev.Pool.ToString(), comps.party, globalGameData, events, worldEngineRo, worldStateRo, assetLibrary);
                    }
                }
                else
                {
                    comps.events.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Party_ProblemGettingPartyInfo)));
                }
            });
        }

        /// <summary>
        /// Someone declined the match. A multi-member party is left silently, with no leave notice
        /// and no cannot-leave message, and the matchmaking dialog is replaced with the declined
        /// notice.
        /// </summary>
        private void HandleEventPartyMatchmakingMatchCanceled(EventPartyMatchmakingMatchCanceled ev, bool wasQueued, Components comps)
        {
            var events = comps.events;
            if (!comps.party.IsInSoloParty())
            {
                LeaveCurrentParty(comps, false, false, true);
            }

            comps.events.AddEvent(EventScreenClose.Create(ScreenName.PartyMatchmakingDialog,
                () =>
                {
                    events.AddEvent(EventScreenOpen.Create(ScreenName.PartyMatchmakingDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Party_SomeoneDeclinedRunJoin)));
                }));
        }

        /// <summary>
        /// Only a rename of the local unit updates the account's character display name.
        /// </summary>
        private void HandleEventCharacterRename(EventCharacterRename ev, bool wasQueued, Components comps)
        {
            if (ev.WorldStateChange.unitEntityHandle == comps.network.LocalEntityHandleInWorld)
            {
                comps.playerAccount.SetCurrentCharacterDisplayName(ev.WorldStateChange.newName);
            }
        }

        private void HandleEventOnPartyRankChanged(EventOnPartyRankChanged ev, bool wasQueued, Components comps)
        {
            RefreshParty(comps);
        }

        /// <summary>
        /// Converts the stat to a display tier by dividing by UnitStatNumberForDisplayDivisor (3 ×
        /// divisor gives 3), caps it at SubscriptionTierLevelMax and saves it as the solo
        /// preference. In a solo party it is then applied through TrySetRankOverride.
        /// </summary>
        private void HandleEventOnSinglePlayerRankModified(EventOnSinglePlayerRankModified ev, bool wasQueued, Components comps)
        {
            if (ev.WorldStateChange.UnitEntityHandle == comps.network.LocalEntityHandleInWorld)
            {
                // Division is to convert coppersingles to display value
                int subscriptionTierLevel = ev.WorldStateChange.NewValue / UnitStatsHelpers.UnitStatNumberForDisplayDivisor; 
                int maxSubscriptionTierLevel = comps.unitCombatDB.GetFunctionalStat(comps.network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevelMax);
                subscriptionTierLevel = Math.Min(subscriptionTierLevel, maxSubscriptionTierLevel);
                comps.preferencesSystem.SoloRankOverride = subscriptionTierLevel;

                if (comps.party.IsInSoloParty())
                {
                    TrySetRankOverride(comps, subscriptionTierLevel);
                }
            }
        }

        /// <summary>
        /// The rank sent is the local SubscriptionTierLevel stat divided down to its display value,
        /// so a stat of 3 × UnitStatNumberForDisplayDivisor sends rank 3. IsMatchmakingInProgress
        /// and the ping timer are set only in the reply to a successful request, while the
        /// waiting-for-server flag is cleared right away.
        /// </summary>
        private void MatchmakingJoin(Components comps, State.MatchmakingPool matchmakingPools, State.MatchmakingPartySize matchmakingPartySizes)
        {
            int difficultyValue = comps.worldState.GetUnitCombatDBRo().GetFunctionalStat(comps.network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevel) / UnitStatsHelpers.UnitStatNumberForDisplayDivisor;

            var requestData = new BackendPartyService.AddToMatchmakingPoolsRequestData()
            {
                matchmakingCriteria = new BackendPartyService.MatchmakingCriteria()
                {
                    playerId = comps.playerAccount.PlayerId,
                    matchmakingPools = matchmakingPools,
                    matchmakingPartySizes = matchmakingPartySizes,
                    multiplayerRank = difficultyValue
                }
            };

            State party = comps.party;

            comps.network.PartyService?.AddToMatchmakingPools(requestData, result =>
            {
                if (result.Success)
                {
                    party.IsMatchmakingInProgress = true;
                    party.MatchmakingPingTimer.StartTimer(State.MatchmakingPingTimerIntervalSeconds);
                }
            });

            comps.party.IsMatchmakingWaitingForServer = false;
        }

        /// <summary>
        /// Asks the backend to remove the player from the last pool and match, then resets the
        /// local matchmaking state without waiting for a reply. If no match was found yet,
        /// LastMatchmakingPool is Invalid (0), whose ToString is "Invalid".
        /// </summary>
        private void MatchmakingLeave(Components comps)
        {
            State party = comps.party;
            comps.network.PartyService?.DeleteFromMatchmakingPools(comps.playerAccount.PlayerId,
                comps.party.LastMatchmakingPool.ToString(), comps.party.LastMatchId);
            party.IsMatchmakingInProgress = false;
            party.MatchmakingPingTimer.StopTimer();
            comps.party.LastMatchId = string.Empty;
            comps.party.LastMatchmakingPool = State.MatchmakingPool.Invalid;
        }

        /// <summary>
        /// Fetches the membership for PartyId and installs it with SetParty in a deferred callback,
        /// including the backend's maxSize. onRefresh is invoked on both outcomes with
        /// result.Success.
        /// </summary>
        private void RefreshParty(Components comps, Action<bool> onRefresh = null)
        {
            State party = comps.party;
            // Not sure how these deferred callbacks should work with services...
            // Might need a helper function for that?
            DeferredCallbacks<Components> deferredCallbacks = comps.party.DeferredCallbacks;

            // With a null PartyService no request is made, so onRefresh is not called at all.
            comps.network.PartyService?.GetParty(new BackendPartyService.PartyRequestData() { partyId = party.PartyId }, (result, response) =>
            {
                deferredCallbacks.AddCallback((a) =>
                {
                    // A successful reply without a body does not reach SetParty. Failures are
                    // logged as warnings only when not playing a replay client simulation.
                    if (result.Success && response != null)
                    {
                        Log.Info(Party, $"Party membership refreshed for partyId: {party.PartyId}");
                        SetParty(a, response.partyId, response.members, response.rankedModeDifficultyLevelOverride, response.maxSize);
                    }
                    else if (!ReplayHelper.Replay.IsPlayingClientSimulation())
                    {
                        // Seems to happen if player is idle while connected to the world server
                        // Or player is "is still in an active world but visibly disconnected" (invisible)
                        // Tabbing out did not seem to produce the error
                        // Note that afterwards the player is not a part of a party shown on the login screen
                        Log.Warning(Party, $"Party membership could not be refreshed for partyId: {party.PartyId}");
                    }
                    onRefresh?.Invoke(result.Success);
                });
            });
        }

        /// <summary>
        /// Maps the pool name to run flags and an initial stage. Daily gives a daily run from the
        /// daily configuration, Deep gives a ranked run from the ranked configuration, and any
        /// other name gives a standard run. The comparisons ignore case.
        /// </summary>
        private void RequestPlacement(string pool, State party, GlobalGameData globalGameData,  EventSystemState events, WorldEngine.IReadonly worldEngineRo, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            // pool to bool
            bool isRankedRun = false;
            bool isDailyRun = false;
            // The standard configuration's initial stage is the default, replaced for Daily and
            // Deep.
            Stage initialStage = globalGameData.GetStandardRunConfigurationData().InitialStage;
            if (pool.Equals(MatchmakingPoolNames.Daily, StringComparison.OrdinalIgnoreCase))
            {
                isDailyRun = true;
                initialStage = globalGameData.GetDailyChallengeRunConfigurationData().InitialStage;
            }
            else if (pool.Equals(MatchmakingPoolNames.Deep, StringComparison.OrdinalIgnoreCase))
            {
                isRankedRun = true;
                initialStage = globalGameData.GetRankedRunConfigurationData().InitialStage;
            }

            LoadWorldSystemHelper.RequestRunPlacement(party.Members, party.PartyId, isRankedRun, isDailyRun, initialStage, worldEngineRo, worldStateRo, events, assetLibrary);
        }

        /// <summary>
        /// Accepting with a target party id first moves the player into that party and sends the
        /// response only after the move succeeds. Declining, or accepting without a party id, sends
        /// the response at once. A failed move shows an error, and no response is sent from this
        /// path.
        /// </summary>
        private void RespondToMatchmakingMatchFound(Components comps, bool isPlayerJoining, string matchId, State.MatchmakingPool pool, string partyId)
        {
            var playerAccount = comps.playerAccount;
            var party = comps.party;
            var network = comps.network;
            if (isPlayerJoining && !String.IsNullOrEmpty(partyId))
            {
                ChangeParty(party, network, party.PartyId, partyId, playerAccount.PlayerId, playerAccount.CurrentCharacterId, playerAccount.CurrentCharacterDisplayName, String.Empty, (a, success, response) =>
                {
                    if (success && response != null)
                    {
                        Log.Info(Party, $"Player joined new party for matchmaking match - changed parties - from partyId: {a.party.PartyId} to partyId: {response.partyId}");
                        SetParty(a, response.partyId, response.members, response.rankedModeDifficultyLevelOverride, response.maxSize);
                        // The response is sent only after SetParty has installed the new party.
                        SendMatchmakingMatchFoundResponse(a, matchId, partyId, pool, isPlayerJoining);
                    }
                    else
                    {
                        a.events.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Party_UnableToJoin)));
                        Log.Warning(Party, $"Player failed to join partyId: {partyId}");
                    }
                    Log.Assert(Party, party.IsPartyValid(), "Party is invalid!");
                });
            }
            else
            {
                SendMatchmakingMatchFoundResponse(comps, matchId, partyId, pool, isPlayerJoining);
            }
        }

        /// <summary>
        /// The reply is queued on the network system's DeferredCallbacks, so the closure receives
        /// NetworkSystem.Components. When a join fails, the dialog is replaced by an error (party
        /// not found, or a generic failure), and the player leaves the party and matchmaking.
        /// </summary>
        private void SendMatchmakingMatchFoundResponse(Components comps, string matchId, string partyId, State.MatchmakingPool pool, bool isPlayerJoining)
        {
            var requestData = new BackendPartyService.MatchmakingResponseRequestData()
            {
                playerId = comps.playerAccount.PlayerId,
                matchId = matchId,
                partyId = partyId,
                matchmakingPool = pool,
                isJoining = isPlayerJoining
            };

            DeferredCallbacks<NetworkSystem.Components> deferredCallbacks = comps.network.DeferredCallbacks;
            comps.network.PartyService?.RespondToMatchmakingMatchFound(requestData, (result) =>
            {
                deferredCallbacks.AddCallback((a) =>
                {
                    if (isPlayerJoining && !result.Success)
                    {
                        EventSystemState events = a.events;
                        events.AddEvent(EventScreenClose.Create(ScreenName.PartyMatchmakingDialog,
                            () =>
                            {
                                // DATA_NOT_FOUND gets its own dialog, and every other error key
                                // gets the generic join failure.
                                if (result.Error.ErrorKey == TransactionErrorCode.DATA_NOT_FOUND)
                                {
                                    events.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Party_UnableToFindParty)));
                                }
                                else
                                {
                                    events.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Party_UnableToJoin)));
                                }
                            }));

                        // Raised as events instead of direct calls, so the leave and the
                        // matchmaking end go through this system's own handlers.
                        events.AddEvent(EventPartyLeave.Create());
                        events.AddEvent(EventPartyMatchmakingEnd.Create());
                    }
                });
            });

            // Declining ends matchmaking at once without waiting for the backend. Joining records
            // a PartyFormedEvent with the Matchmaking method.
            if (!isPlayerJoining)
            {
                comps.events.AddEvent(EventPartyMatchmakingEnd.Create());
            }
            else
            {
                Analytics.Track(new AnalyticsEvent.PartyFormedEvent { selectedOption = State.PartyFormedMethod.Matchmaking.ToString() }, comps.analyticsIdentity, AnalyticsEvent.ProducerType.Client);
            }
        }

        /// <summary>
        /// Skipped when already in a party. Replay simulations get a fixed one-member party without
        /// a backend call. Otherwise PartyInitializing stays true until the reply; success installs
        /// the party and failure sends the app to the error state.
        /// </summary>
        private void CreateSoloParty(Components comps)
        {
            if (comps.party.IsInParty())
            {
                return;
            }

            if (ReplayHelper.Replay.IsPlayingClientSimulation())
            {
                PartyMember member = new PartyMember()
                {
                    characterDisplayName = AnalyticsIdentityId.replayCharId,
                    characterId = AnalyticsIdentityId.replayCharId,
                    playerId = AnalyticsIdentityId.replayPlayerId
                };

                // The replay party uses the fixed ids from AnalyticsIdentityId and no override.
                SetParty(comps, AnalyticsIdentityId.replayPartyId, new PartyMember[] { member }, State.RankedModeOverrideNotSet);
                return;
            }

            Log.Info(Party, $"Creating solo party for playerId: {comps.playerAccount.PlayerId}");
            comps.party.PartyInitializing = true;
            DeferredCallbacks<Components> deferredCallbacks = comps.party.DeferredCallbacks;

            var requestData = new BackendPartyService.PartyRequestData()
            {
                playerId = comps.playerAccount.PlayerId,
                characterId = comps.playerAccount.CurrentCharacterId,
                characterDisplayName = comps.playerAccount.CurrentCharacterDisplayName
            };
            comps.network.PartyService?.CreateParty(requestData, (result, partyWrapper) =>
            {
                deferredCallbacks.AddCallback((a) =>
                {
                    if (result.Success && partyWrapper != null)
                    {
                        Log.Info(Party, $"Create solo party success - partyId {partyWrapper.partyId}");
                        SetParty(a, partyWrapper.partyId, partyWrapper.members, State.RankedModeOverrideNotSet);
                        a.party.PartyInitializing = false;
                    }
                    else
                    {
                        Log.Error(Party, $"Failed to create solo party: {result.Error}");
                        // On failure PartyInitializing stays set, so Update does not try solo
                        // creation again; the app moves to the error state instead.
                        ErrorUtil.GoToErrorState(a.events.GetEventDB(), DialogType.Party_UnableToCreate);
                    }

                    Log.Assert(Party, a.party.IsPartyValid(), "Party is invalid!");
                });
            });
        }

        /// <summary>
        /// Sends the join-and-join-run notice to the current members with this character's display
        /// name.
        /// </summary>
        private void HandlePartyJoinRun(Components comps)
        {
            Log.Info(Party, $"Party join run triggered");
            comps.messaging.SendPartyJoinAndJoinRun(comps.party.PartyId, comps.party.Members, comps.playerAccount.CurrentCharacterDisplayName);
        }

        /// <summary>
        /// Does nothing in the hub. Outside the hub it only logs whether the party is solo.
        /// </summary>
        private void HandlePartyRunStart(Components comps)
        {
            if (IsCurrentWorldHub(comps))
            {
                return;
            }

            Log.Info(Party, $"Party run start triggered - solo party: {comps.party.IsInSoloParty()}");
        }

        /// <summary>
        /// Allowed only in the hub. The sender's own party is checked with the backend first, and
        /// if it has an active run or is full, a message is shown and the friends list is
        /// requested. An empty target id is only logged. The invite carries the current game
        /// session id, because the receiving side rejects invites without one.
        /// </summary>
        private void SendPartyInviteToPlayerId(Components comps, string invitePlayerId)
        {
            if (!WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDB))
            {
                SendLocalChatMessage(comps.party.DeferredCallbacks, comps.localizationRo.Localize(MsgLocKey.InvitesOnlyAllowedInHub.GetKey()));
                return;
            }

            CheckIfPartyCanSendOrReceiveInvite(comps, comps.party.PartyId, (canSendInvite, comps) =>
            {
                if (!canSendInvite)
                {
                    SendLocalChatMessage(comps.party.DeferredCallbacks, comps.localizationRo.Localize(MsgLocKey.InvitesNotAllowed.GetKey()));
                    comps.events.AddEvent(EventRequestFriendsList.Create());
                    return;
                }

                if (!String.IsNullOrEmpty(invitePlayerId))
                {
                    Log.Info(Party, $"Sending party invite to playerId: {invitePlayerId}");
                    comps.messaging.SendPartyInvite(comps.party.PartyId, invitePlayerId, comps.playerAccount.CurrentCharacterDisplayName, comps.network.CurrentGameSessionId);
                    SendLocalChatMessage(comps.party.DeferredCallbacks, comps.localizationRo.Localize(MsgLocKey.InviteSent.GetKey()));
                }
                else
                {
                    Log.Info(Party, $"Cannot send party invite - invalid playerId");
                }
            });
        }

        /// <summary>
        /// Resolves the display name through unitCombatDB. An unknown name produces a localized
        /// PlayerNotFound chat message, and no invite is recorded.
        /// </summary>
        private void SendPartyInviteToDisplayName(Components comps, string inviteDisplayName)
        {
            string invitePlayerId = comps.unitCombatDB.GetPlayerIdByDisplayName(inviteDisplayName);

            if (String.IsNullOrEmpty(invitePlayerId))
            {
                Log.Info(Party, $"Cannot send party invite - could not find playerId for {inviteDisplayName}");
                SendLocalChatMessage(comps.party.DeferredCallbacks, comps.localizationRo.Localize(MsgLocKey.PlayerNotFound.GetKey(), (MsgLocArg.PlayerName.GetArgName(), inviteDisplayName)));
                return;
            }

            comps.party.AddPendingPartyInvite(invitePlayerId, State.PartyFormedMethod.SlashCommandInvite);
            SendPartyInviteToPlayerId(comps, invitePlayerId);
        }

        /// <summary>
        /// Finds the first member whose character display name matches, ignoring case; no match
        /// produces a not-in-party message. The kick request goes to the world server, and a notice
        /// naming both players goes to the party.
        /// </summary>
        private void HandlePartyKickForDisplayName(Components comps, string kickDisplayName)
        {
            PartyMember kickMember = null;
            foreach (PartyMember member in comps.party.Members)
            {
                if (member.characterDisplayName.Equals(kickDisplayName, StringComparison.OrdinalIgnoreCase))
                {
                    kickMember = member;
                    break;
                }
            }

            if (kickMember == null)
            {
                MsgLocalizedText kickFailedMessage = MsgLocalizedText.Create(MsgLocKey.PlayerNotInParty, MsgLocArg.PlayerName, kickDisplayName);
                comps.messaging.SendLocalGeneralMessage(kickFailedMessage);
                return;
            }

            comps.worldClient.SendMessageToServer(new ClientMessageKickPartyMember(comps.party.PartyId, comps.playerAccount.PlayerId, kickMember.playerId, kickMember.characterId));

            MsgLocalizedText kickedPlayerMessage = MsgLocalizedText.Create(MsgLocKey.KickedPlayerFromParty, 
                                                             MsgLocalizedTextArg.CreateArg(MsgLocArg.PlayerName, comps.playerAccount.CurrentCharacterDisplayName),
                                                             MsgLocalizedTextArg.CreateArg(MsgLocArg.OtherPlayerName, kickDisplayName));
            SendPartyNotification(comps, kickedPlayerMessage);
        }

        /// <summary>
        /// isLogOut lets a solo player give up membership and skips the return to the hub; isKick
        /// and isSilentLeave both suppress the leave notice; isSilentLeave also hides the
        /// cannot-leave message for a solo player.
        /// </summary>
        private void LeaveCurrentParty(Components comps, bool isLogOut = false, bool isKick = false, bool isSilentLeave = false)
        {
            // Read before any change, so it reflects where the player was when the leave started.
            bool isInHub = IsCurrentWorldHub(comps);

            // If the party state is solo, you can't really leave... unless you're logging out
            if (comps.party.IsInSoloParty() || !comps.party.IsInParty())
            {
                if (!isLogOut)
                {
                    // In solo parties, you should be able leave when you're in the intro stage, to enable you to redo some things. (e.g. Choose starting focus again)
                    bool isIntroStage = WorldGenerationHelper.IsCurrentWorldIntroStage(comps.worldState.GetWorldGenerationDBRo(), comps.assetLibrary.GetOrLoadGlobalGameData());

                    // Outside the hub and the intro stage, a solo leave means quitting the run, so
                    // the player is sent back to the hub instead.
                    if (!isInHub && !isIntroStage)
                    {
                        ReturnToHub(comps);
                    }
                    else
                    {
                        if (!isSilentLeave)
                        {
                            SendLocalChatMessage(comps.party.DeferredCallbacks, comps.localizationRo.Localize(MsgLocKey.YouCannotLeaveParty.GetKey()));
                        }
                    }
                    return;
                }
                else
                {
                    // Solo players do not currently have to keep party membership 
                    RemovePartyMember(comps, comps.party.PartyId, comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId);
                    // Local state is cleared right after the removal request, without waiting for
                    // its reply.
                    comps.party.ClearParty();
                }
                return;
            }

            // Remove from current party and join new empty solo party
            string currentPartyId = comps.party.PartyId;
            // Id and members are captured before ChangeParty, so the leave notice and the
            // chat-channel exit still target the old party after SetParty has replaced them.
            PartyMember[] currentPartyMembers = comps.party.Members;
            State party = comps.party;
            NetworkSystem.State network = comps.network;
            ChangeParty(party, network, currentPartyId, string.Empty, comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId, comps.playerAccount.CurrentCharacterDisplayName, string.Empty, (a, success, response) =>
            {
                if (success && response != null)
                {
                    Log.Info(Party, $"Player changed parties - from partyId: {currentPartyId} to partyId: {response.partyId}");

                    // Don't send to the party that you left if this was a kick, as the hub will remove you. (Intentionally removed from the party)
                    if (!isKick && !isSilentLeave)
                    {
                        a.messaging.SendPartyLeave(currentPartyId, currentPartyMembers, a.playerAccount.CurrentCharacterDisplayName);
                    }

                    // Clear the party info for display in the UI elements and so you don't recognise yourself as being in that chat channel
                    // Note this wont clear the chat for others, once the server processes this message, they wont receive anymore messages from this players id
                    a.messaging.LeaveChatChannel(currentPartyId, MessagingSystem.ChatLogBufferType.Party);
                    // The new solo party starts without an override.
                    SetParty(a, response.partyId, response.members, State.RankedModeOverrideNotSet);

                    // If not in the hub, return back (Server will handle if it's during a run)
                    if (!isInHub && !isLogOut)
                    {
                        Log.Info(Party, $"Player left the party mid-run - sending back to the hub");
                        // Uses the hub flag captured before the change.
                        ReturnToHub(a);
                    }
                }
                else
                {
                    Log.Warning(Party, $"Failed to leave partyId: {currentPartyId}");
                    a.events.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Party_CannotRemoveFromCurrentParty)));
                }

                Log.Assert(Party, a.party.IsPartyValid(), "Party is invalid!");
            });
        }

        /// <summary>
        /// Queued instead of run at once, so placement is requested from inside Update. The
        /// Local-server branch also asks to delete the party's active run and ignores the reply;
        /// both branches then request placement with World set to "hub".
        /// </summary>
        private void ReturnToHub(Components comps)
        {
            comps.party.DeferredCallbacks.AddCallback((a) =>
            {
                if (a.clientConfig.GetServerType() == ServerConfig.ServerType.Local)
                {
                    // The local environment doesn't actually handle this, so let's emulate the cloud logic
                    a.network.PartyService?.DeletePartyActiveRun(new BackendPartyService.PartyRequestData() { partyId = a.party.PartyId }, 1, result =>
                    {

                    });
                }

                // The cloud handles this place in code, so don't worry about cloud
                a.events.AddEvent(EventRequestGamePlacement.Create(new GameParameters(new GameParameter[] { new GameParameter(GameParameterKey.World, "hub") })));
            });
        }

        /// <summary>
        /// Posts the member display names, joined with ", ", as a local chat message; members A and
        /// B give "A, B".
        /// </summary>
        private void DisplayCurrentPartyMembers(Components comps)
        {
            string partyNames = string.Join(", ", comps.party.GetMemberDisplayNames());
            SendLocalChatMessage(comps.party.DeferredCallbacks, partyNames);
        }

        /// <summary>
        /// Failure is only logged, and the reply never changes State.
        /// </summary>
        private void RemovePartyMember(Components comps, string partyId, string playerId, string characterId)
        {
            var requestData = new BackendPartyService.PartyRequestData()
            {
                partyId = partyId,
                characterId = characterId,
                playerId = playerId
            };

            Log.Info(Party, $"Removing playerId {playerId}, characterId {characterId} from partyId {partyId}");
            comps.network.PartyService?.RemovePartyMember(requestData, (result, partyWrapper) =>
            {
                if (!result.Success)
                {
                    Log.Warning(Party, $"Failed to remove {playerId} from partyId {partyId}");
                }
            });
        }

        /// <summary>
        /// Moves the player from currentPartyId to newPartyId, where an empty target gives a fresh
        /// solo party (see LeaveCurrentParty). gameSessionIdCapacityCheck carries the invite's game
        /// session id when an accept also changes session, and is empty otherwise. The reply is
        /// queued again on the party's DeferredCallbacks, so onChange receives Components and runs
        /// inside Update.
        /// </summary>
        private void ChangeParty(State party, NetworkSystem.State network, string currentPartyId, string newPartyId, string playerId, string characterId, string characterDisplayName, string gameSessionIdCapacityCheck, Action<Components, bool, PartyWrapper> onChange = null)
        {
            DeferredCallbacks<Components> deferredCallbacks = party.DeferredCallbacks;
            var requestData = new BackendPartyService.PartyRequestData()
            {
                partyId = currentPartyId,
                newPartyId = newPartyId,
                characterId = characterId,
                characterDisplayName = characterDisplayName,
                playerId = playerId,
                gameSessionIdCapacityCheck = gameSessionIdCapacityCheck
            };

            Log.Info(Party, $"Changing party for playerId {playerId}, characterId {characterId} - from partyId: {currentPartyId} to partyId: {newPartyId}");
            network.PartyService?.ChangeParty(requestData, (result, partyWrapper) =>
            {
                // onChange receives the Components that InvokeAll supplies when this closure runs,
                // not the caller's.
                deferredCallbacks.AddCallback((comps) =>
                {
                    onChange?.Invoke(comps, result.Success, partyWrapper);
                });
            });
        }

        private bool IsCurrentWorldHub(Components comps)
        {
            return WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDB);
        }

        /// <summary>
        /// Deferred, so the chat event is added during InvokeAll; it uses Local mode and the
        /// AlwaysOn filter.
        /// </summary>
        private void SendLocalChatMessage(DeferredCallbacks<Components> deferredCallbacks, string message)
        {
            deferredCallbacks.AddCallback((comps) => {
                comps.events.GetEventDB().AddEvent(EventReceiveLocalChatMessage.Create(new WebSocketMessage.ChatMessageIncoming() { mode = WebSocketMessage.ChatMode.Local.ToString(), message = message }, ChatSystemFilterType.AlwaysOn));
            });
        }

        /// <summary>
        /// Installs a membership and runs the follow-ups: analytics for invitees who have now
        /// joined, solo rank handling, joining the party chat channel, a refreshed event, a
        /// world-server membership refresh and, for the leader, clamping an override that is above
        /// the party's maximum tier.
        /// </summary>
        private void SetParty(Components comps, string partyId, PartyMember[] members, int difficultyLevelOverride = State.RankedModeOverrideNotSet, int partyMaxSize = PartyMaxSize)
        {
            Log.Assert(Party, members != null && members.Length > 0, "Setting invalid party membership!");

            // Growing from solo to a multi-member party drops both the stored and the incoming
            // override, so a solo rank is not carried into the group.
            if (comps.party.IsInSoloParty() && members != null && members.Length > 1)
            {
                comps.party.RankedModeDifficultyLevelOverride = State.RankedModeOverrideNotSet;
                difficultyLevelOverride = State.RankedModeOverrideNotSet;
            }

            comps.party.PartyId = partyId;
            // A null member list is stored as an empty array so later Length reads work; the
            // assert above still reports the case.
            comps.party.Members = members ?? new PartyMember[0];
            comps.party.RankedModeDifficultyLevelOverride = difficultyLevelOverride;

            if (comps.party.Members.Length > 1)
            {
                // Track stats and partyformedevent
                foreach (PartyMember partyMember in comps.party.Members)
                {
                    // Each other member with a pending invite entry produces one PartyFormedEvent.
                    // The entry is removed when read, so a later refresh of the same party does
                    // not report it again.
                    if (!partyMember.playerId.Equals(comps.playerAccount.PlayerId, StringComparison.OrdinalIgnoreCase)
                        && comps.party.TryGetPendingPartyInviteMethod(partyMember.playerId, out State.PartyFormedMethod formedMethod)
                        && formedMethod != State.PartyFormedMethod.None)
                    {
                        Analytics.Track(new AnalyticsEvent.PartyFormedEvent { selectedOption = formedMethod.ToString() }, comps.analyticsIdentity, AnalyticsEvent.ProducerType.Client);
                    }
                }
            }
            else
            {
                // If this is a solo party, support solo player subscription rank settings if we exist.
                int newTierIndex = comps.preferencesSystem.SoloRankOverride;
                if (newTierIndex == PreferencesSystem.State.SOLO_RANK_OVERRIDE_NOT_SET)
                {
                    // The default is computed only when the local entity exists in the combat DB;
                    // otherwise the preference stays unset and is checked again on the next
                    // SetParty.
                    if (comps.network.LocalEntityHandle.IsValid && comps.unitCombatDB.GetHasEntity(comps.network.LocalEntityHandle))
                    {
                        // Apply max subscription tier as default for solo party
                        newTierIndex = comps.unitCombatDB.GetFunctionalStat(comps.network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevelMax) / UnitStatsHelpers.UnitStatNumberForDisplayDivisor;
                        comps.preferencesSystem.SoloRankOverride = newTierIndex;
                        // EventPartyRankSet goes through HandleEventPartyRankSet, so the busy, hub
                        // and leader checks apply before TrySetRankOverride.
                        comps.events.AddEvent(EventPartyRankSet.Create(newTierIndex));
                    }
                }
                else
                {
                    // In some cases, such as singleplayer (which never receives a network call for this value), we want
                    // to notify the server of the loaded solo party rank override setting.
                    SetSoloRankOverrideIfNecessary(comps);
                }
            }

            // Joins the party chat channel on every SetParty, including refreshes of the same
            // party.
            comps.messaging.JoinChatChannel(partyId, MessagingSystem.ChatLogBufferType.Party);

            Log.Info(Party, $"Membership set for partyId: {partyId} - members: {string.Join(", ", comps.party.GetMemberDisplayNames())}");

            comps.events.AddEvent(EventPartyRefreshed.Create());
            // Sent on every SetParty, so the world server learns of membership from refreshes,
            // joins and leaves alike.
            comps.worldClient.SendMessageToServer(new ClientMessageRefreshPartyMembership(partyId));

            // Range of values ensures that the RankedModeDifficultyLevelOverride actually was a set value
            if (comps.party.IsPartyLeader(comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId) && difficultyLevelOverride > State.RankedModeOverrideNotSet)
            {
                // Example: the override lies above the StartingThreshold of the party's max tier
                // 3, so TrySetRankOverride is asked for tier 3, which clears the override when the
                // override's tier differs from 3.
                int maxPartyDifficultyTier = DifficultyHelper.GetMaxPartyTierLevel(comps.network.LocalEntityHandle, comps.unitCombatDB, comps.globalGameData, comps.party.Members);
                DifficultyTierData data = comps.globalGameData.RankedDifficultyData.DifficultyLevelData[maxPartyDifficultyTier];
                if (difficultyLevelOverride > data.StartingThreshold)
                {
                    TrySetRankOverride(comps, maxPartyDifficultyTier);
                }
            }
        }

        /// <summary>
        /// If the player is in a solo party and has a saved solo rank override that differs
        /// from the party's current tier, request that rank.
        /// </summary>
        /// <param name="comps"></param>
        private void SetSoloRankOverrideIfNecessary(Components comps)
        {
            // The override is converted to a tier for the comparison, and with no override the
            // value compared is -1. A preference of 2 with an override in tier 2 does nothing,
            // while a preference of 2 with no override raises EventPartyRankSet(2).
            int currentRankedTierLevel = comps.party.RankedModeDifficultyLevelOverride != State.RankedModeOverrideNotSet ? DifficultyHelper.GetTierLevel(comps.globalGameData, comps.party.RankedModeDifficultyLevelOverride) : State.RankedModeOverrideNotSet;
            if (comps.party.IsInSoloParty() &&
                comps.preferencesSystem.SoloRankOverride != PreferencesSystem.State.SOLO_RANK_OVERRIDE_NOT_SET &&
                currentRankedTierLevel != comps.preferencesSystem.SoloRankOverride)
            {
                comps.events.AddEvent(EventPartyRankSet.Create(comps.preferencesSystem.SoloRankOverride));
            }
        }

        /// <summary>
        /// Looks up the given party and decides in the deferred reply. The party is refused when it
        /// has an active run or when its member count equals maxSize; for example, maxSize 4 with 4
        /// members gives false. onComplete receives the Components current when the reply is
        /// handled.
        /// </summary>
        private void CheckIfPartyCanSendOrReceiveInvite(Components comps, string partyId, Action<bool, Components> onComplete)
        {
            State party = comps.party;
            comps.network.PartyService?.GetParty(new BackendPartyService.PartyRequestData() { partyId = partyId }, (result, partyWrapper) =>
            {
                party.DeferredCallbacks.AddCallback((a) =>
                {
                    // If there is no data from the backend, refuse in cloud,
                    // but otherwise proceed normally in other environments just in case.
                    if (!result.Success || partyWrapper == null || string.IsNullOrEmpty(partyWrapper.state))
                    {
                        if (a.clientConfig.GetServerType() == ServerConfig.ServerType.Cloud)
                        {
                            Log.Info(Party, $"Failed to retrieve party during invite or no data was returned: {result.Error}");
                            onComplete.Invoke(false, a);
                        }
                        else
                        {
                            onComplete.Invoke(true, a);
                        }

                        return;
                    }

                    bool canSendOrReceiveInvite = true;

                    if (PartyHasActiveRun(partyWrapper))
                    {
                        canSendOrReceiveInvite = false;
                        Log.Info(Party, $"Player has an active run - no invite allowed - activeRunGameSessionId: {partyWrapper.activeRunGameSessionId}, state: {partyWrapper.state}");
                    }

                    // Both checks run, so both reasons are logged when they apply together.
                    if (partyWrapper.maxSize == partyWrapper.members.Length)
                    {
                        canSendOrReceiveInvite = false;
                        Log.Info(Party, $"Player has a full party - no invite allowed - maxSize: {partyWrapper.maxSize}");
                    }

                    onComplete.Invoke(canSendOrReceiveInvite, a);
                });
            });
        }

        /// <summary>
        /// Accepts an invite by moving the player into the inviting party. On success it sends the
        /// accept notice and, if the invite is for another game session, requests placement there.
        /// On failure it rejects back to the sender and shows an error.
        /// </summary>
        private void AcceptPartyInvite(Components comps, WebSocketMessage.PartyInviteIncoming partyInvite)
        {
            // A current party that is not valid is refused before any network call.
            if (!comps.party.IsPartyValid())
            {
                comps.events.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Party_UnableToJoin)));
                return;
            }

            comps.party.DeferredCallbacks.AddCallback((a) =>
            {
                // Replays the invite's own chat text into local chat with AlwaysOn filtering,
                // queued before the party change.
                a.events.AddEvent(EventReceiveChatMessage.Create(new WebSocketMessage.ChatMessageIncoming() { mode = WebSocketMessage.ChatMode.Local.ToString(), channel = partyInvite.channel, message = partyInvite.message, locMessage = partyInvite.locMessage }, ChatSystemFilterType.AlwaysOn));
            });

            // A session change happens when the invite names a session that differs, ignoring
            // case, from the current one. "abc" against "ABC" counts as the same session, so no
            // capacity-check id is sent.
            bool isChangingGameSession = !String.IsNullOrEmpty(partyInvite.gameSessionId) && !partyInvite.gameSessionId.Equals(comps.network.CurrentGameSessionId, StringComparison.OrdinalIgnoreCase); 
            string gameSessionIdCapacityCheck = isChangingGameSession ? partyInvite.gameSessionId : String.Empty;

            if (comps.party.IsMatchmakingInProgress)
            {
                // Accepting an invite ends matchmaking through the event handler.
                comps.events.AddEvent(EventPartyMatchmakingEnd.Create());
            }

            State party = comps.party;
            NetworkSystem.State network = comps.network;
            ChangeParty(party, network, party.PartyId, partyInvite.partyId, comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId, comps.playerAccount.CurrentCharacterDisplayName, gameSessionIdCapacityCheck, (a, success, response) =>
            {
                if (success && response != null)
                {
                    Log.Info(Party, $"Player added from invite - changed parties - from partyId: {a.party.PartyId} to partyId: {response.partyId}");
                    // Installed before the active-run check, so LeaveCurrentParty below leaves the
                    // new party.
                    SetParty(a, response.partyId, response.members, response.rankedModeDifficultyLevelOverride);

                    if (IsCurrentWorldHub(a) && PartyHasActiveRun(response))
                    {
                        Log.Info(Party, $"Player has changed party, but the new party has an active run already and the player is in a hub. This should never happen, so leave party immediately - activeRunGameSessionId: {response.activeRunGameSessionId}, state: {response.state}");
                        LeaveCurrentParty(a);
                    }
                    else
                    {
                        // The accept notice goes to the new party's members.
                        a.messaging.SendPartyInviteAccept(a.party.PartyId, a.party.Members, a.playerAccount.CurrentCharacterDisplayName);

                        // The backend can skip the session move through
                        // shouldSkipChangePartyGameSessionPlacement; otherwise placement goes to
                        // the invite's session.
                        if (isChangingGameSession && !response.shouldSkipChangePartyGameSessionPlacement)
                        {
                            a.events.AddEvent(EventRequestGamePlacementGameSessionId.Create(partyInvite.gameSessionId, true));
                        }
                    }
                }
                else
                {
                    Log.Warning(Party, $"Player was not added from invite to partyId: {partyInvite.partyId}");
                    MsgLocalizedText alreadyHasPartyMessage = MsgLocalizedText.Create(MsgLocKey.DidntJoinParty, MsgLocArg.PlayerName, a.playerAccount.CurrentCharacterDisplayName);
                    a.messaging.SendPartyInviteReject(partyInvite.partyId, partyInvite.fromConnectionId, alreadyHasPartyMessage);

                    // If the move needed a session change, the failure also raises a party leave
                    // after the error dialog.
                    if (isChangingGameSession)
                    {
                        a.events.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Party_CannotChangeGameSession)));
                        a.events.AddEvent(EventPartyLeave.Create());
                    }
                    else
                    {
                        a.events.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Party_CannotJoinParty)));
                    }
                }

                // Cleared on both outcomes, so the player can receive new invites again.
                a.party.IsProcessingPartyInvite = false;

                Log.Assert(Party, a.party.IsPartyValid(), "Party is invalid!");
            });
        }

        /// <summary>
        /// Either sign counts: a non-empty active run session id, or a state of RunPending or
        /// RunActive compared by name, ignoring case.
        /// </summary>
        private bool PartyHasActiveRun(PartyWrapper partyWrapper)
        {
            bool hasActiveGameSession = !String.IsNullOrEmpty(partyWrapper.activeRunGameSessionId);
            bool hasActiveRunSessionState = partyWrapper.state.Equals(PartyWrapper.PartyState.RunPending.ToString(), StringComparison.OrdinalIgnoreCase) || partyWrapper.state.Equals(PartyWrapper.PartyState.RunActive.ToString(), StringComparison.OrdinalIgnoreCase);
            return hasActiveGameSession || hasActiveRunSessionState;
        }
    }
}
