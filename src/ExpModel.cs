/*
 * Serializable growth table for one growth type: lists of required debris, required gold and
 * reward experience.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ExpModel : ModelBase
{
    public int GrowthType;
    public List<int> RequireDebrisList;
    public List<int> RequireGoldList;
    public List<int> RewardExpList;
}
