/*
 * Serializable quest progress holding its type, current and goal values, and a GachaBoxModel
 * reward.
 */
using System;

[Serializable]
public class QuestModel : ModelBase
{
	public QuestType Type;
	public int CurrentValue;
	public int GoalValue;
	public GachaBoxModel Reward;
}
