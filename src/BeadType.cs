/*
 * Bead kinds: three plain ones, EXP, HP and ARMOR, plus six LARGE_ variants.
 */
using UnityEngine;


public enum BeadType
{
    EXP,
    HP,
    ARMOR,
    LARGE_ARMOR,
    LARGE_HP,
    LARGE_DEBRIS,
    LARGE_EXP,
    LARGE_GOLD,
    LARGE_EVENT
}
