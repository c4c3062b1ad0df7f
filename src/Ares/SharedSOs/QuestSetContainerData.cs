/*
 * Asset data that groups quest sets under one localized title and one icon. The sets are kept in
 * the serialized list and exposed read-only through QuestSetDatas.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

public sealed class QuestSetContainerData : BaseData, INameable, IAssetAddressIcon {
    public string NameKey => title;

    [LocalizeAttribute(false)]
    [SerializeField]
    private string title = string.Empty;
    [SerializeField]
    [AssertNotNull]
    private AssetReferenceSprite assetAddressIcon;
    /// <summary>
    /// Reads RuntimeKey without a null check and relies on the field being assigned, as
    /// AssertNotNull requires; a non-string key gives an empty string.
    /// </summary>
    public string AssetAddressIcon => assetAddressIcon.RuntimeKey as string ?? string.Empty;

    [SerializeField]
    private List<QuestSetData> questSetDatas = new List<QuestSetData>();
    public IReadOnlyList<QuestSetData> QuestSetDatas => questSetDatas;
}
}
