/*
 * Lists the scenes that a data asset knows about, each with a name, a path and three flags marking
 * it as persistent, base or chunk. SceneDefinitionData owns the list and hands it out directly, so
 * every caller sees and can change the same list. A SceneDefinition can be built with all fields
 * at once, and its name and path can later be changed through EditorOnlySetter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace LansaLix.Ares
{
    [CreateAssetMenu(fileName = "SceneDefinitionData", menuName = "Artemis/SceneDefinitionData")]
    public sealed class SceneDefinitionData : BaseData
    {
        // Changing type?  Update EditorApi CreateSceneDefinitionData
        [SerializeField] private List<SceneDefinition> _sceneDefinitions = new List<SceneDefinition>();

        /// <summary>
        /// Returns the live serialized list, not a copy.
        /// </summary>
        public List<SceneDefinition> GetSceneDefinitions()
        {
            return _sceneDefinitions;
        }
    }

    // Disable these broken warnings
    #pragma warning disable 0169
    [Serializable]
    public sealed class SceneDefinition
    {
        // Changing type?  Update EditorApi CreateSceneDefinitionData
        [SerializeField] private string _sceneName = string.Empty;
        [SerializeField] private string _scenePath = string.Empty;
        [SerializeField] private bool _isPersistent;
        [SerializeField] private bool _isBaseScene;

        /// <summary>
        /// FormerlySerializedAs makes assets saved under the _isBlueprintScene field name load into
        /// this field.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_isBlueprintScene")]
        private bool _isChunkScene;

        public SceneDefinition()
        {
        }

        public SceneDefinition(string setSceneName, string setScenePath, bool setIsPersistent, bool setIsBaseScene,
            bool setIsChunkScene)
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

        /// <summary>
        /// Writes go through EditorOnlySetter instead of plain assignment; the flags have no
        /// setters and stay fixed after construction or deserialization.
        /// </summary>
        public void SetSceneName(string sceneName)
        {
            EditorOnlySetter.Set(ref _sceneName, sceneName);
        }

        public void SetScenePath(string scenePath)
        {
            EditorOnlySetter.Set(ref _scenePath, scenePath);
        }
    }
}
