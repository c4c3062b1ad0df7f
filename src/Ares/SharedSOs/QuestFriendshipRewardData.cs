/*
 * Asset data that pairs an NPC with a number of friendship points given as a quest reward; the NPC
 * reference is marked as required.
 */
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

public sealed class QuestFriendshipRewardData : BaseData {
    public NpcData NpcData => npcData;
    public int FriendshipPoints => friendshipPoints;

    [AssertNotNull]
    [SerializeField]
    private NpcData npcData;
    /// <summary>
    /// Defaults to zero when not set in the asset.
    /// </summary>
    [SerializeField]
    private int friendshipPoints;
}
}
