/*
 * Stores a list of StatusEffectData GUIDs and exposes it read-only and unresolved, so callers look
 * each entry up themselves.
 */
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class StatusEffectListData : BaseData
    {
        public IReadOnlyCollection<string> Items => items;
        [SerializeField, ScriptableObjectToGuidList("Items", typeof(StatusEffectData))]
        List<string> items = new List<string>();
    }
}
