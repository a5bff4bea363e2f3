/*
 * Ranking picker for the gigantic raid boss that adds nothing to RankingPicker.
 */
using UnityEngine;

public class giganticRaidBossRankingPicker : RankingPicker 
{
}
