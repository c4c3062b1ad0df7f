/*
 * Serializable asset holding a list of scene entries. Each entry stores a scene name and path plus
 * three independent flags: persistent, base and chunk. The entries are read through getter
 * methods. Only name and path have setters, and those route through EditorOnlySetter rather than
 * assigning the field directly.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [CreateAssetMenu(fileName="SceneDefinitionData", menuName="Artemis/SceneDefinitionData")]
    public sealed class SceneDefinitionData : BaseData
    {
        [SerializeField]
        private List<SceneDefinition> _sceneDefinitions = new List<SceneDefinition>();

        /// <summary>
        /// Returns the backing list itself, not a copy. Adding or removing entries through the
        /// result changes this asset's data.
        /// </summary>
        public List<SceneDefinition> GetSceneDefinitions()
        {
            return _sceneDefinitions;
        }
    }

    [System.Serializable]
    public sealed class SceneDefinition
    {
        [SerializeField]
        private string _sceneName = string.Empty;
        
        [SerializeField]
        private string _scenePath = string.Empty;

        [SerializeField]
        private bool _isPersistent = false;

        [SerializeField]
        private bool _isBaseScene = false;

        /// <summary>
        /// Assets saved under the field name _isBlueprintScene still load their value into this
        /// field.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_isBlueprintScene")]
        private bool _isChunkScene = false;

        /// <summary>
        /// Declaring the five-argument constructor removes the implicit parameterless one. This
        /// empty constructor keeps new SceneDefinition() available.
        /// </summary>
        public SceneDefinition() {}
        
        public SceneDefinition(string setSceneName, string setScenePath, bool setIsPersistent, bool setIsBaseScene, bool setIsChunkScene)
        {
            _sceneName = setSceneName;
            _scenePath = setScenePath;
            _isPersistent = setIsPersistent;
            _isBaseScene = setIsBaseScene;
            _isChunkScene = setIsChunkScene;
        }

        public string GetSceneName()
        {
            return _sceneName;
        }

        public string GetScenePath()
        {
            return _scenePath;
        }

        public bool IsPersistent()
        {
            return _isPersistent;
        }

        public bool IsBaseScene()
        {
            return _isBaseScene;
        }

        public bool IsChunkScene()
        {
            return _isChunkScene;
        }

        public void SetSceneName(string sceneName)
        {
            // The field is passed by ref, so any write happens inside EditorOnlySetter.Set rather
            // than here.
            EditorOnlySetter.Set(ref _sceneName, sceneName);
        }

        public void SetScenePath(string scenePath)
        {
            EditorOnlySetter.Set(ref _scenePath, scenePath);
        }
    }
}
