/*
 * Asset data holding quest completion rewards: an XP amount stored as an int, and three gold
 * amounts stored as longs, one general, one for the run and one for trinkets.
 */
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

public sealed class QuestXPGoldRewardData : BaseData {
    public int CompletionXPReward => completionXPReward;
    public long CompletionGoldReward => completionGoldReward;
    public long CompletionRunGoldReward => completionRunGoldReward;
    public long CompletionTrinketGoldReward => completionTrinketGoldReward;

    /// <summary>
    /// Every reward defaults to zero when left unset in the asset.
    /// </summary>
    [SerializeField]
    private int completionXPReward;
    [SerializeField]
    private long completionGoldReward;
    [SerializeField]
    private long completionRunGoldReward;
    [SerializeField]
    private long completionTrinketGoldReward;
}
}
