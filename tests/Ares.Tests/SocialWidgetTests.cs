/*
 * Drives the social and party user interface through its public inputs and setters, then reads the
 * resulting widget state. The fields are read back through UiKit by name. The first test starts
 * two clients on a ClientTestHost and opens the party invite screen through an event. It runs
 * frames so the screen builds and the invite event is raised. The other tests build single widgets
 * with UiKit, hook their callbacks to local variables and feed them clicks as InputSignal values.
 * The last cases check plain data behaviour: a party member's verify hash and lookup by appearance
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using Xunit;

namespace Ares.Tests
{
    /// <summary>
    /// Sharing an xUnit collection keeps these tests from running in parallel with the simulation
    /// tests in the same collection.
    /// </summary>
    [Collection("ReplayHelper")]
    public class SocialWidgetTests
    {
        /// <summary>
        /// Only active pooled instances count as listed friends; instances the pool keeps inactive
        /// are skipped.
        /// </summary>
        private static List<FriendEntryUI> FriendEntries(PartyInviteScreenVisual visual)
        {
            FriendsInnerAreaUI friendsArea = UiKit.Get<FriendsInnerAreaUI>(visual, "friendsInnerAreaUI");
            return UiKit.Get<PrefabPoolingHelper<FriendEntryUI>>(friendsArea, "prefabPoolingHelper").GetInstances().Where(entry => entry.gameObject.activeSelf).ToList();
        }

        private static string Name(FriendEntryUI entry) => UiKit.Get<TextMeshProUGUI>(entry, "displayNameLabel").text;

        [Fact]
        public void TheFriendsListMergesPlatformFriendsWithTheBackendsActivity()
        {
            using var host = new ClientTestHost();
            ClientApplication client = host.StartClient("fr-a");
            ClientApplication friend = host.StartClient("fr-b");
            // This platform id matches the second running client's id except for case; the two
            // other friends have no running client.
            client.AppState.Platform.friends.Add(new PlatformFriend { playerId = "FR-B", displayName = "Bea", isOnline = false });
            client.AppState.Platform.friends.Add(new PlatformFriend { playerId = "fr-c", displayName = "Cal", isOnline = true });
            client.AppState.Platform.friends.Add(new PlatformFriend { playerId = "fr-d", displayName = "Abe", isOnline = false });

            // The screen opens through an event, so frames must run before its visual and entries
            // exist.
            client.AppState.EventSystemState.AddEvent(EventOpenPartyInviteScreen.Create());
            ClientTestHost.RunFrames(3);
            PartyInviteScreenVisual visual = ((PartyInviteScreen)client.AppState.Screens.FindScreen(ScreenName.PartyInvite)).GetVisualSpecific();
            List<FriendEntryUI> entries = FriendEntries(visual);

            Assert.True(visual.IsVisible());
            // Entries keep the platform's order: neither online state nor display name reorders
            // them.
            Assert.Equal(new[] { "Bea", "Cal", "Abe" }, entries.Select(Name));
            // The first friend is reported offline by the platform yet gets an active, enabled
            // invite button.
            Assert.True(entries[0].InviteButton.gameObject.activeSelf);
            Assert.Equal(GameUIButton.StateType.Enabled, entries[0].InviteButton.State);
            // The fallback button is hidden only for the friend with a running client and shown
            // for the two without one.
            Assert.Equal(new[] { false, true, true }, entries.Select(entry => entry.FallbackButton.gameObject.activeSelf));

            // The click on the invite button is refused until an RBGeneric input has been applied.
            Assert.False(client.AppState.Screens.ApplyScreenInput(new InputSignal(GameInputName.PointerClick, entries[0].InviteButton)));
            Assert.True(client.AppState.Screens.ApplyScreenInput(new InputSignal(GameInputName.RBGeneric)));
            Assert.True(client.AppState.Screens.ApplyScreenInput(new InputSignal(GameInputName.PointerClick, entries[0].InviteButton)));
            // One more frame lets the send event be raised; it carries the platform id as given,
            // upper case included, and marks the party as formed by friend invite.
            ClientTestHost.RunFrames(1);
            EventPartyInviteSend invite = ClientTestHost.FindEvent<EventPartyInviteSend>(client, ev => true);
            Assert.Equal(("FR-B", PartySystem.State.PartyFormedMethod.FriendInvite), (invite.PlayerId, invite.FormedMethod));
        }

        [Fact]
        public void APartyEntryShowsItsSizeTheLastLeaderListedAndTheRankItsOverrideOrLeaderGives()
        {
            using var host = new ClientTestHost();
            using var ui = new UiKit();
            var assetLibrary = new AssetLibrary(System.IO.Path.Combine(System.AppContext.BaseDirectory, "data"));
            PartyEntryUI entry = ui.Build<PartyEntryUI>();
            PartyRankIconUI rankIcon = UiKit.Get<PartyRankIconUI>(entry, "partyRankIcon");
            DifficultyTierVisualData tierVisuals = assetLibrary.Get<DifficultyTierVisualData>("tierVis1");
            // Each tier entry gets its own new sprite, so Assert.Same on the icon shows exactly
            // which tier was chosen.
            foreach (DifficultyTierVisualEntry tierEntry in UiKit.Get<List<DifficultyTierVisualEntry>>(tierVisuals, "entries"))
            {
                tierEntry.partyIconSprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            }
            UiKit.Set(rankIcon, "difficultyTierVisualData", tierVisuals);
            // Both later members are flagged leader with level 150; the first member, not a
            // leader, has 250.
            var party = new PartyWrapper
            {
                partyId = "party-1",
                maxSize = 4,
                members = new[]
                {
                    new PartyMember { characterDisplayName = "Mo", rankedModeDifficultyLevel = 250 },
                    new PartyMember { characterDisplayName = "Lee", isLeader = true, rankedModeDifficultyLevel = 150 },
                    new PartyMember { characterDisplayName = "Ray", isLeader = true, rankedModeDifficultyLevel = 150 },
                },
            };

            entry.Set(party, assetLibrary.GetOrLoadGlobalGameData());
            Assert.Equal("party-1", entry.PartyId);
            // The size label reports three members of four.
            Assert.EndsWith("partySize=3 maxSize=4", UiKit.Text(UiKit.Get<LocalizeStringEvent>(entry, "partySizeLabelLocEvent")));
            // With two members flagged leader, the label shows the later one.
            Assert.Equal("Ray", UiKit.Get<TextMeshProUGUI>(entry, "partyLeaderLabel").text);
            tierVisuals.TryGetEntryForDifficultyTier("dfcTier1", out DifficultyTierVisualEntry tier1);
            // The icon shows tier 1, from the leader's 150, not tier 2 from the non-leader's 250.
            Assert.Same(tier1.partyIconSprite, UiKit.Get<Image>(rankIcon, "icon").sprite);

            // An override of 260 takes precedence over the leader's level and moves the icon to
            // tier 2.
            party.rankedModeDifficultyLevelOverride = 260;
            entry.Set(party, assetLibrary.GetOrLoadGlobalGameData());
            tierVisuals.TryGetEntryForDifficultyTier("dfcTier2", out DifficultyTierVisualEntry tier2);
            Assert.Same(tier2.partyIconSprite, UiKit.Get<Image>(rankIcon, "icon").sprite);

            // With no member flagged leader, the label is emptied and the rank icon hidden.
            party.members = new[] { new PartyMember { characterDisplayName = "Member" } };
            entry.Set(party, assetLibrary.GetOrLoadGlobalGameData());
            Assert.Equal(string.Empty, UiKit.Get<TextMeshProUGUI>(entry, "partyLeaderLabel").text);
            Assert.False(rankIcon.gameObject.activeSelf);
        }
    
        [Fact]
        public void AboveAHundredFriendsOfflineOnesAreLeftOutAndARefreshRightAfterAListIsRefused()
        {
            using var ui = new UiKit();
            FriendsInnerAreaUI friendsArea = ui.Build<FriendsInnerAreaUI>();
            // Each entry is 50 high, which the positions and content height asserted below are
            // built from.
            UiKit.Get<RectTransform>(UiKit.Get<FriendEntryUI>(friendsArea, "friendEntryPrefab"), "rt").sizeDelta = new Vector2(300, 50);
            bool refreshRequested = false;
            friendsArea.OnRequestFriendListsRefresh = () => refreshRequested = true;
            friendsArea.Initialize();
            // 101 friends puts the list above a hundred; only the first two are online.
            var friends = Enumerable.Range(0, 101).Select(i => new PlatformFriend { playerId = $"f{i}", displayName = $"F{i}", isOnline = i < 2 }).ToList();

            friendsArea.Set(friends, true, "party-1");

            var entries = UiKit.Get<PrefabPoolingHelper<FriendEntryUI>>(friendsArea, "prefabPoolingHelper").GetInstances();
            Assert.Equal(new[] { "F0", "F1" }, entries.Select(entry => UiKit.Get<TextMeshProUGUI>(entry, "displayNameLabel").text));
            // The first entry sits 6 down and each next one 56 further: 50 of height plus a 6 gap.
            Assert.Equal(new[] { -6f, -62f }, entries.Select(entry => entry.RectTransform.anchoredPosition.y));
            // Content height is 118: two entries of 50 plus three gaps of 6.
            Assert.Equal(118f, UiKit.Get<RectTransform>(friendsArea, "viewportContentRt").sizeDelta.y);

            // A refresh click straight after the list was set is refused and never reaches the
            // callback.
            Assert.False(friendsArea.ApplyScreenInput(new InputSignal(GameInputName.PointerClick, UiKit.Get<ArtemisTextButton>(friendsArea, "refreshButton"))));
            Assert.False(refreshRequested);
        }

        [Fact]
        public void TheSearchStartsMatchmakingForTheCheckedTypesAndSizesAndNeedsOneOfEach()
        {
            using var ui = new UiKit();
            PartiesInnerAreaUI partiesArea = ui.Build<PartiesInnerAreaUI>();
            var requests = new List<(PartySystem.State.MatchmakingPool, PartySystem.State.MatchmakingPartySize)>();
            partiesArea.OnStartMatchmaking = (pools, sizes) => requests.Add((pools, sizes));
            partiesArea.Initialize();
            // Fields named party are checkboxes on the area itself; any other name is a
            // matchmaking frame whose inner field is read as checkbox. Each call clicks that
            // checkbox's button.
            bool Click(string field) => partiesArea.ApplyScreenInput(new InputSignal(GameInputName.PointerClick, UiKit.Get<CheckboxUI>(field.StartsWith("party") ? partiesArea : UiKit.Get<MatchmakingFrameUI>(partiesArea, field), field.StartsWith("party") ? field : "checkbox").Button));
            ArtemisTextButton search = UiKit.Get<ArtemisTextButton>(partiesArea, "searchButton");

            Assert.True(Click("matchmakingUnranked"));
            Assert.True(Click("matchmakingDaily"));
            Assert.True(Click("partyControl3P"));
            Assert.True(partiesArea.ApplyScreenInput(new InputSignal(GameInputName.PointerClick, search)));
            // After the three toggles the single request carries only the Deep pool and the sizes
            // Two and Four.
            Assert.Equal((PartySystem.State.MatchmakingPool.Deep, PartySystem.State.MatchmakingPartySize.Two | PartySystem.State.MatchmakingPartySize.Four), requests.Single());

            // Toggling 2P and 4P as well leaves no size checked, so search is disabled and a
            // further click records no request.
            Click("partyControl2P");
            Click("partyControl4P");
            Assert.Equal(GameUIButton.StateType.Disabled, search.State);
            Assert.False(partiesArea.ApplyScreenInput(new InputSignal(GameInputName.PointerClick, search)));
            Assert.Single(requests);
        }

        [Fact]
        public void ALeaderboardEntryListsNamesAndDropsDaysFromItsTime()
        {
            using var ui = new UiKit();
            LeaderboardEntryUI entry = ui.Build<LeaderboardEntryUI>();

            // 90061 seconds is one day plus 3661, which gives 1 hour, 1 minute and 1 second once
            // the day is dropped.
            entry.Set(3, new[] { "Ann", "Bo" }, 1200, 90061, isLastEntryInUI: true, isPlayerEntry: false);

            // Names are joined with the platform newline.
            Assert.Equal("Ann" + System.Environment.NewLine + "Bo", UiKit.Get<TextMeshProUGUI>(entry, "playerNameLabel").text);
            Assert.EndsWith("hours=1 minutes=1 seconds=1", UiKit.Text(UiKit.Get<LocalizeStringEvent>(entry, "timeLabel")));
            // The last entry in the list hides its horizontal rule.
            Assert.False(UiKit.Get<Image>(entry, "horizontalRule").gameObject.activeSelf);
        }

        [Fact]
        public void APartyMembersHashIgnoresTheCaseOfTheNameAndAMemberIsFoundByAppearance()
        {
            var member = new PartyMemberVisualData { characterName = "Ada", currentMana = 2 };
            int hash = member.GetVerifyHash(new VerifyHash());
            member.characterName = "ADA";
            // Changing only the case of the name keeps the hash, while a change in mana alters it.
            Assert.Equal(hash, member.GetVerifyHash(new VerifyHash()));
            member.currentMana = 3;
            Assert.NotEqual(hash, member.GetVerifyHash(new VerifyHash()));

            var list = new List<PartyMemberVisualData> { member };
            // The member's appearance id is left at its default, so finding by the default id
            // returns it and id 7 finds nothing.
            Assert.Same(member, list.Find(default(PlayerAppearanceId)));
            Assert.Null(list.Find(new PlayerAppearanceId(7)));
        }

        [Fact]
        public void ThePlayerPanelInvitesOnlyInTheHubAndWithoutAPlayerOnlyCloses()
        {
            using var ui = new UiKit();
            PlayerInteractScreenVisual panel = ui.Build<PlayerInteractScreenVisual>();
            var invited = new List<string>();
            bool closed = false;
            panel.OnInviteButtonSelected = invited.Add;
            panel.OnXButtonSelected = () => closed = true;
            var invite = new InputSignal(GameInputName.PointerClick, UiKit.Get<ArtemisTextButton>(panel, "inviteButton"));

            // With the first argument false, the block button is the first gamepad selectable and
            // an invite click is refused.
            panel.Set(false, "Zed", "p-zed", false);
            Assert.Same(UiKit.Get<ArtemisTextButton>(panel, "blockButton").GetSelectable(), panel.FirstGamepadSelectable);
            Assert.False(panel.ApplyScreenInput(invite, null));
            panel.Set(true, "Zed", "p-zed", false);
            // With the first argument true, the invite is accepted and the callback receives the
            // player id.
            Assert.True(panel.ApplyScreenInput(invite, null));
            Assert.Equal(new[] { "p-zed" }, invited);

            // With an empty name and id, invite is refused even with the first argument true;
            // BGeneric still closes the panel.
            panel.Set(true, string.Empty, string.Empty, false);
            Assert.False(panel.ApplyScreenInput(invite, null));
            Assert.True(panel.ApplyScreenInput(new InputSignal(GameInputName.BGeneric), null));
            Assert.True(closed);
        }
    }
}
