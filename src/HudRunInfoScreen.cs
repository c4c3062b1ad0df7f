using LansaLix.EcsEventSystem;

namespace LansaLix
{
    /// <summary>
    /// The run's information on the HUD: the stage's mutators, the villain and the ranked tier.
    /// </summary>
    [ScreenName(ScreenName.HudRunInfo)]
    public sealed class HudRunInfoScreen : BaseScreen<HudRunInfoScreenVisual, HudRunInfoScreen.Components>
    {
        public new sealed class Components : BaseScreen<HudRunInfoScreenVisual, Components>.Components
        {
            public ClientAssetDB clientAssetDb;

            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
                clientAssetDb = appState.ClientAssetDB;
            }
        }

        protected override SystemId EventSystemId => SystemId.HudRunInfoScreen;

        public override ScreenName GetScreenName() => ScreenName.HudRunInfo;

        public override string GetVisualResourceName() => HudRunInfoScreenVisual.ResourceName;

        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
        }

        protected override void OnRegisterVisual(HudRunInfoScreenVisual visual, Components comps)
        {
            visual.Initialize(comps.clientAssetDb, comps.events.GetEventDB());
        }
    }
}
