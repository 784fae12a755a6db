/*
 * Serializable gacha result: a list of picked debris plus gem and gold amounts.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GachaRewardModel : ModelBase
{
    public List<PickedCharacterDebris> PickedCharacterDebrisList;
    public int Gem;
    public int Gold;
}
