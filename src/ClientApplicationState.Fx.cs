namespace LansaLix
{
    /// <summary>
    /// The parts of the application state the effects, their viewers and the world's scene
    /// objects share.
    /// </summary>
    public sealed partial class ClientApplicationState
    {
        public VisualEffectsSystem.State VisualEffects { get; } = new VisualEffectsSystem.State();
        public AppViewersDB ViewersDb { get; } = new AppViewersDB();
        public CreateUnityEntitiesSystem.State Entities { get; } = new CreateUnityEntitiesSystem.State();
        public RunSimSystem.State RunSim { get; } = new RunSimSystem.State();
        public TargetingSystem.State Targeting { get; } = new TargetingSystem.State();
        public ResourceRegistrySystem.State ResourceRegistry { get; } = new ResourceRegistrySystem.State();
        public SceneSystem.State Scenes { get; } = new SceneSystem.State();
        public EventOrchestrationSystem.State EventOrchestration { get; } = new EventOrchestrationSystem.State();
    }
}
