/*
 * Holds one instance of each system's state and of the shared services; every member but the asset
 * library is built by its property initializer when the state is constructed. The Ro getters
 * return the same members typed as their read-only interfaces, so a component given one of them
 * can read but not change that part.
 */
using LansaLix.AnalyticsTracking;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;

namespace LansaLix
{
    /// <summary>
    /// Everything the client's systems share, created once by the client's start. Each system's
    /// components take the parts they use from here.
    /// </summary>
    public sealed partial class ClientApplicationState
    {
        /// <summary>
        /// The only member supplied from outside: the constructor sets it once, and no setter
        /// exists to replace it.
        /// </summary>
        public AssetLibrary AssetLibrary { get; }
        /// <summary>
        /// Starts as Local server, mock backend on and forced offline off, until something writes
        /// the public fields.
        /// </summary>
        public ClientConfig ClientConfig { get; } = new ClientConfig();
        public EnvironmentConfig EnvironmentConfig { get; } = new EnvironmentConfig();
        public EventSystemState EventSystemState { get; } = new EventSystemState();
        public GameFsmSystem.State GameFsm { get; } = new GameFsmSystem.State();
        public PlayerAccountSystem.State PlayerAccount { get; } = new PlayerAccountSystem.State();
        public PartySystem.State Party { get; } = new PartySystem.State();
        public OfflineModeSystem.State OfflineMode { get; } = new OfflineModeSystem.State();
        public NetworkSystem.State Network { get; } = new NetworkSystem.State();
        public WorldClient WorldClient { get; } = new WorldClient();
        public MessagingSystem.State Messaging { get; } = new MessagingSystem.State();
        public ScreenSystem.State Screens { get; } = new ScreenSystem.State();
        public InputSystem.State Input { get; } = new InputSystem.State();
        public ClientAssetDB ClientAssetDB { get; } = new ClientAssetDB();
        public PreferencesSystem.State Preferences { get; } = new PreferencesSystem.State();
        public LocalizationSystem.State Localization { get; } = new LocalizationSystem.State();
        public AnalyticsIdentity AnalyticsIdentity { get; } = new AnalyticsIdentity();
        public PlatformSystem.State Platform { get; } = new PlatformSystem.State();
        /// <summary>
        /// Typed as the ISaveDataFileSystem interface, so users see only that interface's members.
        /// </summary>
        public ISaveDataFileSystem SaveDataFileSystemUtility { get; } = new SaveDataFileSystem();

        public ClientApplicationState(AssetLibrary assetLibrary)
        {
            AssetLibrary = assetLibrary;
        }

        /// <summary>
        /// Each getter returns its property as the read-only interface; for ClientConfig that
        /// interface exposes GetServerType alone.
        /// </summary>
        public ClientConfig.IReadonly GetClientConfigRo() => ClientConfig;
        public EnvironmentConfig.IReadonly GetEnvironmentConfigRo() => EnvironmentConfig;
        public IPlayerAccountSystemStateReadonly GetPlayerAccountRo() => PlayerAccount;
        public PartySystem.State.IReadonly GetPartyRo() => Party;
        public WorldClient.IReadonly GetWorldClientRo() => WorldClient;
        public LocalizationSystem.State.IReadonly GetLocalizationRo() => Localization;
    }
}
