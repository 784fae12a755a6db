/*
 * Tracks a character's in-match experience and turns it into a star rank measured against the
 * balance goal list. TryAddExp adds scaled exp, then EvaluateExp recomputes the star and the goals
 * around it. When the star rises, HP is refilled except in team deathmatch. For characterIndex 0,
 * a pending upgrade is queued and the player is shown up to three random skills to pick from.
 * Other characters get one random skill at once. Every path that changes state returns early
 * unless this PhotonView is owned locally.
 */
using QuickPool;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using Sirenix.OdinInspector;

public class CharacterExp : MonoBehaviour
{
    int star;
    int previousStar;
    [SerializeField]
    private AudioSource starUpSound;
    [SerializeField]
    private GameObject starUpEffectPrefab;
    [SerializeField]
    private int leftUpgrades;
    [TitleAttribute("Goals For Star Up", null, TitleAlignments.Left, true, true)]
    private int previousGoal;
    [SerializeField]
    [ReadOnlyAttribute()]
    private int nextGoal;
    [TitleAttribute("Skills As Reward", null, TitleAlignments.Left, true, true)]
    [ReadOnlyAttribute()]
    [SerializeField]
    private List<Skill> threeSkillList;

    public int Star { get { return star; } }
    public int PreviousGoal { get { return previousGoal; } }
    public int NextGoal { get { return nextGoal; } }

    private CharacterState characterState;
    private CharacterInventory characterInventory;
    private CharacterScore characterScore;
    private CharacterHealth characterHealth;
    private PhotonView photonView;

    private UIViewFeed uiViewFeedHUD;
    private UIViewSkillSelection uIViewSkillSetHUD;
    private IngameController ingameController;

    private void Awake()
    {
        characterState = GetComponent<CharacterState>();
        characterInventory = GetComponent<CharacterInventory>();
        characterScore = GetComponent<CharacterScore>();
        characterHealth = GetComponent<CharacterHealth>();
        photonView = GetComponent<PhotonView>();

        uIViewSkillSetHUD = UIViewSkillSelection.Instance;
        uiViewFeedHUD = UIViewFeed.Instance;
        ingameController = IngameController.Instance;
    }

    private void Start()
    {
        nextGoal = ServerNetworkManager.Instance.BalanceInfo.IngameExpGoalList[0];        
    }

    public void TryAddExp(float amount = 1)
    {
        if (!PhotonNetwork.connected || !photonView.isMine) return;

        if (characterState.CurrentState == CharacterStateType.ALIVE)
        {
            // Gain is amount × BonusExp × (1 + bonus for the user level), with the bonus list read
            // at Level − 1, so Level must be at least 1. For example, amount 1, BonusExp 2 and
            // bonus 0.5 give 3 exp. Score only gains the truncated amount.
            characterScore.Exp += amount * ingameController.BonusExp * (1 + ServerNetworkManager.Instance.BalanceInfo.UserLevelBonusList[ServerNetworkManager.Instance.UserInfo.Level - 1]);
            characterScore.Score += (int)amount;
            EvaluateExp();
        }
    }

    public void EvaluateExp()
    {
        nextGoal = ServerNetworkManager.Instance.BalanceInfo.IngameExpGoalList[0];
        previousGoal = 0;
        star = 0;

        // Goals are scanned from the highest down, and the first one met sets the star. For
        // example, with goals [10,30,60] and exp 35.7, the floor is 35, i=1 matches, star is 2,
        // previousGoal is 30 and nextGoal is 60. With exp 70, star is 3 and nextGoal is clamped to
        // 60. Below 10, the defaults stay: star 0, previousGoal 0, nextGoal 10.
        for (int i = ServerNetworkManager.Instance.BalanceInfo.IngameExpGoalList.Count - 1; i >= 0; i--)
        {            
            if (Mathf.FloorToInt(characterScore.Exp) >= ServerNetworkManager.Instance.BalanceInfo.IngameExpGoalList[i])
            {
                star = i + 1;
                nextGoal = ServerNetworkManager.Instance.BalanceInfo.IngameExpGoalList[Mathf.Min(i + 1, ServerNetworkManager.Instance.BalanceInfo.IngameExpGoalList.Count - 1)];                
                previousGoal = ServerNetworkManager.Instance.BalanceInfo.IngameExpGoalList[i];
                break;
            }
        }

        // This compares against the star from the last evaluation, so a jump of several stars in
        // one call still grants one upgrade and one random skill.
        if (previousStar < star)
        {
            if (RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
            {
                characterHealth.ChargeHP(characterHealth.MaxHP);
                characterHealth.ChargeAdditionalHP(characterHealth.MaxAdditionalHP);

            }

            if (characterState.characterIndex == 0)
            {
                leftUpgrades++;
                // The selection UI opens only for the first pending upgrade. Further upgrades wait
                // until OnSkillSelection uses one up.
                if (leftUpgrades == 1)
                    PrepareThreeUpgradableSkills();


                PoolsManager.Spawn(starUpEffectPrefab, transform.position + new Vector3(0, 0.1F, 0), Quaternion.Euler(-90, 0, 0)).transform.SetParent(transform);
                if (starUpSound != null)starUpSound.Play();

                uiViewFeedHUD.AddAnnounce(1);
            }
            else
            {
                List<Skill> canBeAdded = characterInventory.skillsCanBeAddedWhenStarUp.Where(n => n.Level <= 14).ToList();
                // Nothing is added when no skill at level 14 or below remains.
                if (canBeAdded.Count > 0)
                    OnSkillSelection(canBeAdded[Random.Range(0, canBeAdded.Count)]);
            }
        }

        characterScore.Star = star;
        // Remembered so that later calls react only to a rise in star.
        previousStar = star;
    }

    void PrepareThreeUpgradableSkills()
    {
        if (!photonView.isMine)
            return;

        if (characterState.characterIndex == 0)
        {
            // Skills are ordered by a random key and up to three are taken, so fewer appear when
            // fewer skills qualify.
            threeSkillList = characterInventory.skillsCanBeAddedWhenStarUp.Where(n => n.Level <= 14).OrderBy(x => Random.Range(0, 100)).Take(3).ToList();
            uIViewSkillSetHUD.ShowSkillSelection(threeSkillList);
        }
    }

    public void CancelChoosingSkillSelection()
    {
        if (!photonView.isMine)
            return;

        if (characterState.characterIndex == 0)
        {
            uIViewSkillSetHUD.OnAbortShowingSelection();
            // Aborting drops every pending upgrade, not just the one on screen.
            leftUpgrades = 0;
        }
    }

    public void OnSkillSelection(int index)
    {
        if (!photonView.isMine)
            return;

        // The index refers to the list built by the most recent PrepareThreeUpgradableSkills call.
        OnSkillSelection(threeSkillList[index]);
    }

    void OnSkillSelection(Skill skill)
    {
        if (!photonView.isMine)
            return;
         
        characterInventory.AddSkillOrLevelup(skill);

        if (characterState.characterIndex == 0)
        {
            float extraPower = 0;
            foreach (Skill n in characterInventory.passiveSkillList)
            {
                // Appending "-" makes sure a hyphen exists, so the match is the text before the
                // first hyphen. For example, "fire-2" gives "fire". Passives whose prefix equals
                // the chosen skill id, excluding the skill itself, add their power.
                if (n.SkillId != skill.SkillId && Regex.Match(n.SkillId + "-", ".+?(?=-)").Value == skill.SkillId)
                    extraPower += n.Power;
            }
            uIViewSkillSetHUD.ShowSkillDescriptionHUD(skill, extraPower);

            // Once one upgrade is used, a fresh set of three is offered while any remain.
            leftUpgrades--;
            if (leftUpgrades != 0)
                PrepareThreeUpgradableSkills();
        }

    }

	 
}
