/*
 * Serializable debris record: an id, its current count and its accumulated count.
 */
using System;

[Serializable]
public class DebrisModel : ModelBase
{
    public string Id;
    public int Count;
    public int AccumulateCount;
}
