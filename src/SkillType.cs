/*
 * Serializable skill categories: attack, defence, and heal.
 */
using System;
using UnityEngine;

[Serializable]
public enum SkillType
{
    ATTACK,
    DEFENCE,
    HEAL
}
