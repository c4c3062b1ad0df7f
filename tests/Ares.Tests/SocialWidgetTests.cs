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
    [Collection("ReplayHelper")]
    public class SocialWidgetTests
    {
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
            using var ui = new UiKit();
            ClientApplication client = host.StartClient("fr-a");
            ClientApplication friend = host.StartClient("fr-b");
            client.AppState.Platform.friends.Add(new PlatformFriend { playerId = "FR-B", displayName = "Bea", isOnline = false });
            client.AppState.Platform.friends.Add(new PlatformFriend { playerId = "fr-c", displayName = "Cal", isOnline = true });
            client.AppState.Platform.friends.Add(new PlatformFriend { playerId = "fr-d", displayName = "Abe", isOnline = false });
            ui.BuildScreenPrefab<PartyInviteScreenVisual>(PartyInviteScreenVisual.ResourceName);

            client.AppState.EventSystemState.AddEvent(EventScreenOpen.Create(ScreenName.PartyInvite, null));
            client.AppState.EventSystemState.AddEvent(EventOpenPartyInviteScreen.Create());
            ClientTestHost.RunFrames(3);
            PartyInviteScreenVisual visual = ((PartyInviteScreen)client.AppState.Screens.FindScreen(ScreenName.PartyInvite)).GetVisualSpecific();
            List<FriendEntryUI> entries = FriendEntries(visual);

            Assert.True(visual.IsVisible());
            Assert.Equal(new[] { "Bea", "Cal", "Abe" }, entries.Select(Name));
            Assert.True(entries[0].InviteButton.gameObject.activeSelf);
            Assert.Equal(GameUIButton.StateType.Enabled, entries[0].InviteButton.State);
            Assert.Equal(new[] { false, true, true }, entries.Select(entry => entry.FallbackButton.gameObject.activeSelf));

            Assert.False(client.AppState.Screens.ApplyScreenInput(new InputSignal(GameInputName.PointerClick, entries[0].InviteButton)));
            Assert.True(client.AppState.Screens.ApplyScreenInput(new InputSignal(GameInputName.RBGeneric)));
            Assert.True(client.AppState.Screens.ApplyScreenInput(new InputSignal(GameInputName.PointerClick, entries[0].InviteButton)));
            ClientTestHost.RunFrames(1);
            EventPartyInviteSend invite = ClientTestHost.FindEvent<EventPartyInviteSend>(client, ev => true);
            Assert.Equal(("FR-B", PartySystem.State.PartyFormedMethod.FriendInvite), (invite.PlayerId, invite.FormedMethod));
        }

        [Fact]
        public void APartyEntryShowsItsSizeLeaderAndRank()
        {
            using var host = new ClientTestHost();
            using var ui = new UiKit();
            var assetLibrary = new AssetLibrary(ScreenTestData.Write(host.Folder));
            PartyEntryUI entry = ui.Build<PartyEntryUI>();
            PartyRankIconUI rankIcon = UiKit.Get<PartyRankIconUI>(entry, "partyRankIcon");
            DifficultyTierVisualData tierVisuals = UiKit.TierVisuals(assetLibrary);
            UiKit.Set(rankIcon, "difficultyTierVisualData", tierVisuals);
            var party = new PartyWrapper
            {
                partyId = "party-1",
                maxSize = 4,
                members = new[]
                {
                    new PartyMember { characterDisplayName = "Mo", rankedModeDifficultyLevel = 250 },
                    new PartyMember { characterDisplayName = "Lee", isLeader = true, rankedModeDifficultyLevel = 150 },
                },
            };

            entry.Set(party, assetLibrary.GetOrLoadGlobalGameData());

            Assert.Equal("party-1", entry.PartyId);
            Assert.EndsWith("partySize=2 maxSize=4", UiKit.Text(UiKit.Get<LocalizeStringEvent>(entry, "partySizeLabelLocEvent")));
            Assert.Equal("Lee", UiKit.Get<TextMeshProUGUI>(entry, "partyLeaderLabel").text);
            tierVisuals.TryGetEntryForDifficultyTier("tier1", out DifficultyTierVisualEntry tier1);
            Assert.Same(tier1.partyIconSprite, UiKit.Get<Image>(rankIcon, "icon").sprite);
        }
    }
}
