using System.Collections.Generic;
using LansaLix.EcsEventSystem;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The Unity scenes loaded into the game, by name. Entering the world loads the World scene, as
    /// the engine's scene loading would: its root, the WorldController, is made from the shipped
    /// resource of that name and registered under it. Leaving the world unloads it.
    /// </summary>
    public sealed partial class SceneSystem : EcsSystem<SceneSystem.Components>
    {
        private const string WorldSceneName = "World";
        private const string WorldControllerResourceName = "WorldController";

        public sealed class Components : EcsComponents
        {
            public State scenes;
            public ResourceRegistrySystem.State resourceRegistry;

            public override void Init(ClientApplicationState appState, GameState gameState)
            {
                scenes = appState.Scenes;
                resourceRegistry = appState.ResourceRegistry;
            }
        }

        public sealed partial class State
        {
            public readonly HashSet<string> loadedScenes = new HashSet<string>();
            internal WorldController worldController;

            public bool IsSceneLoaded(string sceneName) => loadedScenes.Contains(sceneName);
        }

        public override void OnEnterState_WorldTransitionIn(Components comps)
        {
            comps.scenes.worldController = comps.resourceRegistry.RegisterResourceInstance<WorldController>(WorldControllerResourceName);
            comps.scenes.loadedScenes.Add(WorldSceneName);
        }

        public override void OnEnterState_WorldTransitionOut(Components comps, bool transitionInFailed) => UnloadWorld(comps);

        public override void OnEnterState_EndRunTransitionOut(Components comps, bool transitionInFailed) => UnloadWorld(comps);

        private static void UnloadWorld(Components comps)
        {
            comps.scenes.loadedScenes.Remove(WorldSceneName);
            Object.Destroy(comps.scenes.worldController?.gameObject);
        }
    }
}
