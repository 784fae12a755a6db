/*
 * Serializable weighted debris entry: an id, a count and a weight.
 */
using System;

[Serializable]
public class GachaDebrisModel : ModelBase
{
    public string Id;
    public int Count;
    public int Weight;
}
