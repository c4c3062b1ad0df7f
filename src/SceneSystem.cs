using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// The Unity scenes loaded into the game, by name.
    /// </summary>
    public static partial class SceneSystem
    {
        public sealed partial class State
        {
            public readonly HashSet<string> loadedScenes = new HashSet<string>();

            public bool IsSceneLoaded(string sceneName) => loadedScenes.Contains(sceneName);
        }
    }
}
