/*
 * Controls the party invite screen: it reacts to open, close and friend-list request events, turns
 * visual callbacks into events, and keeps the parties and friends tabs current. Callbacks from the
 * visual and from the backend are deferred through AddCallback, so they run with the screen's
 * Components. Opening refreshes both tabs and shows the Parties tab, and each update re-checks
 * party size through a hash. A friend refresh asks the platform for friends and the backend for
 * their activity. It then merges and sorts the results, pushes them to the visual and hides the
 * spinner.
 */
using LansaLix.EcsEventSystem;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;
using XNode;

namespace LansaLix
{
    [ScreenName(ScreenName.PartyInvite)]
    public sealed class PartyInviteScreen : BaseScreen<PartyInviteScreenVisual, PartyInviteScreen.Components>
    {
        public new sealed class Components : BaseScreen<PartyInviteScreenVisual, Components>.Components
        {
            public IPlatformSystemState platform;
            public IPlayerAccountSystemState playerAccount;
            public UnitCombatDB.IReadonly unitCombatDbRo;
            public MessagingSystem.State messaging;
            public PartySystem.State party;
            public GlobalGameData globalGameData;
            public NetworkSystem.State network;
            public WorldGenerationDB.IReadonly worldGenerationDbRo;

            /// <summary>
            /// Pulls each system state and read-only database from the application state when the
            /// components are bound.
            /// </summary>
            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
                platform = appState.Platform;
                playerAccount = appState.PlayerAccount;
                unitCombatDbRo = appState.GetWorldClientRo().GetPredictedWorldStateRo().GetUnitCombatDBRo();
                messaging = appState.Messaging;
                party = appState.Party;
                globalGameData = appState.AssetLibrary.GetOrLoadGlobalGameData();
                network = appState.Network;
                worldGenerationDbRo = appState.WorldClient.GetWorldStateRo().GetWorldGenerationDBRo();
            }

            /// <summary>
            /// Only the two database references are cleared; the other fields keep their values.
            /// </summary>
            public override void DeinitInternal()
            {
                unitCombatDbRo = null;
                worldGenerationDbRo = null;
            }
        }

        /// <summary>
        /// This list is reused across refreshes rather than recreated.
        /// </summary>
        private readonly List<PlatformFriend> friendsWithActivity = new List<PlatformFriend>();
        /// <summary>
        /// Holds the last party hash pushed to the visual; RefreshPartyTab compares each new hash
        /// against it.
        /// </summary>
        private int lastPartyHash = -1;

        protected override SystemId EventSystemId => SystemId.PartyInviteScreen;

        public override ScreenName GetScreenName()
        {
            return ScreenName.PartyInvite;
        }

        public override string GetVisualResourceName() => PartyInviteScreenVisual.ResourceName;

        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
            EventHandlers.Subscribe<EventOpenPartyInviteScreen>(comps.events, HandleEventOpenPartyInviteScreen);
            EventHandlers.Subscribe<EventClosePartyInviteScreen>(comps.events, HandleEventClosePartyInviteScreen);
            EventHandlers.Subscribe<EventRequestFriendsList>(comps.events, HandleEventRequestFriendList);

            // Note: this screen will always close when the willBeClosed = true but not visible.
            screenStateHelper.SetMustClose();
        }

        protected override void OnRegisterVisual(PartyInviteScreenVisual visual, Components comps)
        {
            // Raises a sound event only when a sound was given, then closes the screen.
            visual.OnXButtonPressed = (audioRef) =>
            {
                AddCallback((Components c) =>
                {
                    if (audioRef.HasValue)
                    {
                        c.events.AddEvent(EventPlaySound.Create(audioRef.Value));
                    }

                    c.events.AddEvent(EventClosePartyInviteScreen.Create());
                });
            };

            // The matchmaking start and the close are queued in that order within the same
            // callback.
            visual.Party_OnStartMatchmaking = (poolsToJoin, partySizes) =>
            {
                AddCallback((Components c) =>
                {
                    c.events.AddEvent(EventPartyMatchmakingStart.Create(poolsToJoin, partySizes));
                    c.events.AddEvent(EventClosePartyInviteScreen.Create());
                });
            };

            visual.Friends_OnInviteButtonPressed = (platformFriend) =>
            {
                AddCallback(c =>
                {
                    // Invites are always sent with the FriendInvite formation method.
                    c.events.AddEvent(EventPartyInviteSend.Create(platformFriend.playerId,
                        PartySystem.State.PartyFormedMethod.FriendInvite));
                });
            };

            visual.Friends_OnRequestFriendListsRefresh = () =>
            {
                AddCallback(c =>
                {
                    // The spinner is shown before the request goes out and hidden once the backend
                    // reply has been applied.
                    visual.SetFriendsSpinnerVisible(true);
                    RefreshFriendsTab(visual, c);
                });
            };

            // The delegates must be assigned before this call, because Initialize copies their
            // current values into the inner areas. Assigning them later would leave the inner
            // areas holding the earlier, null delegates.
            visual.Initialize();
        }

        protected override void UpdateInternalWithVisual(PartyInviteScreenVisual visual, Components comps)
        {
            if (!StandardUpdateWithVisual(visual, comps))
            {
                return;
            }

            // This runs on every update that the standard update allows, but the party hash limits
            // visual changes to when the member count changes.
            RefreshPartyTab(visual, comps);
        }

        private void HandleEventOpenPartyInviteScreen(
            EventOpenPartyInviteScreen ev, bool wasQueued,
            Components comps)
        {
            // Registers a gamepad UI layer, which the close handler removes again.
            comps.events.AddEvent(EventGamepadUILayerAdded.Create(GetScreenName()));

            PartyInviteScreenVisual visual = GetVisualSpecific();
            if (visual != null)
            {
                RefreshPartyTab(visual, comps);
                RefreshFriendsTab(visual, comps);
                // SetTab skips its work when Parties is already the last tab.
                visual.SetTab(PartyInviteScreenVisual.Tab.Parties);
                visual.SetVisible(true);
            }
        }

        private void RefreshPartyTab(PartyInviteScreenVisual visual, Components comps, bool isForceUpdate = false)
        {
            int numPartyMembers = comps.party.GetNumPartyMembers();
            // The hash is advanced with the member count only, so parties that differ in anything
            // else produce the same hash.
            VerifyHash verifyHash = new VerifyHash(null, null);
            verifyHash.Advance(numPartyMembers);
            int hash = verifyHash.hash;
            if (lastPartyHash != hash || isForceUpdate)
            {
                lastPartyHash = hash;
                // Matchmaking is allowed only for a party of exactly one member.
                visual.SetPartiesArea(numPartyMembers == 1);
            }
        }

        private void RefreshFriendsTab(PartyInviteScreenVisual visual, Components comps)
        {
            // Friend ids are collected in platform order and sent together with the player's own
            // id.
            var platformFriends = comps.platform.GetFriends();

            var friendData = new BackendPlayerService.FriendsActivityRequestData()
            {
                playerId = comps.playerAccount.PlayerId,
                friendPlayerIds = GetFriendPlayerIds(platformFriends)
            };

            // When PlayerService is null, no request is made and the visual is left as it was,
            // including the spinner.
            comps.network.PlayerService?.GetDefault(comps.network)
                .GetFriendActivityData(friendData,
                    (result, friendsActivitiesWrapper) =>
                    {
                        AddCallback((Components c) =>
                        {
                            // The list is rebuilt only on success. On failure, the code below
                            // still sorts and shows whatever the list already holds.
                            if (result.Success && friendsActivitiesWrapper != null)
                            {
                                friendsWithActivity.Clear();

                                foreach (var friend in platformFriends)
                                {
                                    // Each platform friend becomes a new object with isFriend set,
                                    // so the platform list itself is not modified.
                                    PlatformFriend friendWithActivity = new PlatformFriend()
                                    {
                                        playerId = friend.playerId,
                                        displayName = friend.displayName,
                                        isOnline = friend.isOnline,
                                        rankedModeDifficultyLevel = friend.rankedModeDifficultyLevel,
                                        isFriend = true
                                    };

                                    // Matching ignores case. A friend found in the activity list
                                    // is marked online and in the game, and takes its hub, rank
                                    // and party data from the backend rather than the platform.
                                    int index = IEnumerableUtility.IndexOf(friendsActivitiesWrapper.friendsActivities,
                                        f => f.playerId.Equals(friend.playerId, System.StringComparison.OrdinalIgnoreCase));
                                    if (index >= 0)
                                    {
                                        var friendActivity = friendsActivitiesWrapper.friendsActivities[index];
                                        friendWithActivity.isOnline = true;
                                        friendWithActivity.isPlayingArtemis = true;
                                        friendWithActivity.isInHub = friendActivity.isInHub;
                                        friendWithActivity.activeHubGameSessionId = friendActivity.activeHubGameSessionId;
                                        friendWithActivity.rankedModeDifficultyLevel = friendActivity.rankedModeDifficultyLevel;
                                        friendWithActivity.partyId = friendActivity.partyId;
                                        friendWithActivity.party = friendActivity.party;
                                    }

                                    friendsWithActivity.Add(friendWithActivity);
                                }
                            }

                            SortPlatformFriends(friendsWithActivity);

                            // Invites are allowed while the party has fewer than 4 members, so at
                            // 4 members isPlayerAllowedToUseInvite is false.
                            bool isPlayerAllowedToUseInvite = c.party.GetNumPartyMembers() < 4;
                            visual.SetFriendsArea(friendsWithActivity, isPlayerAllowedToUseInvite,
                                c.party.PartyId);
                            // Here the solo-party check decides matchmaking, whereas
                            // RefreshPartyTab counts members.
                            visual.SetPartiesArea(c.party.IsInSoloParty());
                            visual.SetFriendsSpinnerVisible(false);
                        });
                    });
        }

        private void HandleEventClosePartyInviteScreen(
            EventClosePartyInviteScreen ev, bool wasQueued,
            Components comps)
        {
            // Removes the layer the open handler added, then hides the visual if one exists.
            comps.events.AddEvent(EventGamepadUILayerRemoved.Create());

            PartyInviteScreenVisual visual = GetVisualSpecific();
            if (visual != null)
            {
                visual.SetVisible(false);
            }
        }

        private void HandleEventRequestFriendList(
            EventRequestFriendsList ev, bool wasQueued,
            Components comps)
        {
            PartyInviteScreenVisual visual = GetVisualSpecific();
            if (visual != null)
            {
                // Only the friends tab is refreshed, and the spinner is not shown for refreshes
                // driven by this event.
                RefreshFriendsTab(visual, comps);
            }
        }

        private void SortPlatformFriends(List<PlatformFriend> friends)
        {
            // Sorts online friends first, then those in the game, then by name ignoring case.
            // Online Zed (not in the game), online amy (in the game) and offline Bob sort as amy,
            // Zed, Bob.
            friends.Sort((a, b) =>
            {
                int weightA = a.isOnline ? 0 : 1;
                int weightB = b.isOnline ? 0 : 1;
                if (weightA != weightB)
                {
                    return weightA.CompareTo(weightB);
                }

                weightA = a.isPlayingArtemis ? 0 : 1;
                weightB = b.isPlayingArtemis ? 0 : 1;
                if (weightA != weightB)
                {
                    return weightA.CompareTo(weightB);
                }

                return string.Compare(a.displayName, b.displayName,
                    System.StringComparison.InvariantCultureIgnoreCase);
            });
        }

        private string[] GetFriendPlayerIds(IReadOnlyList<PlatformFriend> friends)
        {
            // The array keeps the list's order and is empty for an empty list.
            string[] friendPlayerIds = new string[friends.Count];
            for (int i = 0; i < friends.Count; i++)
            {
                friendPlayerIds[i] = friends[i].playerId;
            }

            return friendPlayerIds;
        }
    }
}
