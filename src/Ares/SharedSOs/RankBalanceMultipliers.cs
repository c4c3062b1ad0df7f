/*
 * Asset data wrapping one DifficultyBalanceMultipliers object. The field is set to a new instance
 * rather than null, so a fresh asset returns a usable object.
 */
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

public sealed class RankBalanceMultipliers : BaseData {
    public DifficultyBalanceMultipliers DifficultyBalanceMultipliers => difficultyBalanceMultipliers;

    [SerializeField]
    private DifficultyBalanceMultipliers difficultyBalanceMultipliers = new DifficultyBalanceMultipliers();
}
}
