/*
 * Inspector-set data: weapons, active skills, forbidden passive skill names and a move speed
 * defaulting to 7.
 */
using System.Collections.Generic;
using UnityEngine;

public class Loadout : MonoBehaviour
{
	public List<Weapon> weaponList;

	public List<Skill> activeSkillList;

	public List<string> forbiddenPassiveSkill;

	public float moveSpeed = 7f;
}
