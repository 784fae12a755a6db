using Sirenix.OdinInspector;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// 스킬 클래스의 베이스 클래스.
/// </summary>
public class Skill : MonoBehaviour
{
    /// <summary>
    /// 스킬에 대한 아이디.
    /// </summary>
    [SerializeField, Title("Identification", null, TitleAlignments.Left, true, true)]
    private string skillId = default;

    /// <summary>
    /// 스킬이 능동스킬인지 여부.
    /// </summary>
    [SerializeField]
    protected bool isActiveSkill = true;

    /// <summary>
    /// 스킬에 의해 기인한 변화가 적용되었는지 여부.
    /// </summary>
    [SerializeField, ReadOnly, Title("Common Values for Skill", null, TitleAlignments.Left, true, true)]
    protected bool isApplied = default;

    /// <summary>
    /// 스킬의 레벨.
    /// </summary>
    [SerializeField, ReadOnly]
    protected int level = 1;

    /// <summary>
    /// 스킬의 레벨에 따른 마력.
    /// </summary>
    [SerializeField, ReadOnly]
    protected float power = default;

    /// <summary>
    /// 스킬의 레벨에 따른 마력 증가치.
    /// </summary>
    [SerializeField, ReadOnly]
    private float powerIncrease = default;

    /// <summary>
    /// 레벨업 시 마력을 갱신해주지 않을지 여부.
    /// </summary>
    [SerializeField, ReadOnly]
    protected bool ignoreWhenStarUp = default;

    /// <summary>
    /// 스킬의 쿨다운.
    /// 능동 스킬일 때에만 유효한 값이다.
    /// </summary>
    [SerializeField, ReadOnly, Title("Values For Active Skill", null, TitleAlignments.Left, true, true)]
    protected float coolTime = default;

    /// <summary>
    /// 레벨에 따른 쿨다운 감소치.
    /// </summary>
    [SerializeField, ReadOnly]
    protected float coolTimeDecrease = default;

    /// <summary>
    /// 직전에 쿨다운한 시간(직전에 스킬을 실행시킨 시간).
    /// </summary>
    protected float coolPassed = -1f;

    /// <summary>
    /// 스킬의 실행시간.
    /// </summary>
    [SerializeField, ReadOnly]
    protected float onTime = default;

    /// <summary>
    /// 레벨에 따른 실행시간 증가치.
    /// </summary>
    [SerializeField, ReadOnly]
    private float onTimeIncrease = default;

    /// <summary>
    /// 스킬 실행 시, 프라이머리 공격을 봉인하지 않을지 여부.
    /// </summary>
    [SerializeField, Title("For Active Skill", null, TitleAlignments.Left, true, true)]
    protected bool dontBlockPrimaryAttack = default;

    /// <summary>
    /// 공중에선 스킬을 발동하지 못하도록 하는 여부.
    /// </summary>
    [SerializeField]
    protected bool onlyEnableOnGround = default;

    /// <summary>
    /// 스킬 사용 이펙트.
    /// </summary>
    [SerializeField]
    private Transform effectPrefab = default;

    /// <summary>
    /// 스킬 애니메이션과 함께 재생되는 스킬 사운드.
    /// </summary>
    [SerializeField]
    private AudioSource effectSound = default;

    /// <summary>
    /// 스킬 사용 시, 다른 애니메이션을 재생하고 싶은 경우 기술해줘야 함.
    /// </summary>
    [SerializeField]
    private string overrideAnimationName = default;

    /// <summary>
    /// 능동 스킬 적용 여부.
    /// </summary>
    protected bool isApplyingActiveSkill = false;

    /// <summary>
    /// 인공지능용 공격 실행 조건.
    /// </summary>
    [Title("AI", null, TitleAlignments.Left, true, true)]
    public SkillAIConditionType aiConditionTarget;

    /// <summary>
    /// 킬링머신 버프로 인한 추가 마력.
    /// </summary>
    [SerializeField, ReadOnly]
    protected float killingMachinePower = default;
    
    /// <summary>
    /// 런타임시 능동스킬을 실행하는 주체에 대한 참조값.
    /// </summary>
    protected CharacterInventory ownerInventory = default;

    /// <summary>
    /// 런타임시 능동스킬을 실행하는 CharacterHealth.
    /// </summary>
    protected CharacterHealth ownerHealth = default;

    /// <summary>
    /// 런타임시 능동스킬을 실행하는 CharacterState.
    /// </summary>
    protected CharacterState ownerState = default;

    /// <summary>
    /// 런타임시 능동스킬을 실행하는 CharacterMovement.
    /// </summary>
    protected CharacterMovement ownerMovement = default;

    /// <summary>
    /// 런타임시 능동스킬을 실행하는 CharacterAnimation.
    /// </summary>
    protected CharacterAnimation ownerAnimation = default;

    /// <summary>
    /// 런타임 시 팀 정보를 명시하는 CharacterTeam.
    /// </summary>
    protected CharacterTeam ownerTeam = default;

    /// <summary>
    /// 런타임 시 CC 부여 등을 담당하는 CharacterCC.
    /// </summary>
    protected CharacterCC ownerCC = default;

    /// <summary>
    /// 스킬 아이디.
    /// </summary>
    public string SkillId => skillId;

    /// <summary>
    /// 스킬이 능동스킬인지 여부.
    /// </summary>
    public bool IsActiveSkill { get => isActiveSkill; set => isActiveSkill = value; }

    /// <summary>
    /// 스킬에 의한 변화가 적용되었는지 여부.
    /// </summary>
    public bool IsApplied => isApplied;

    /// <summary>
    /// 스킬의 레벨.
    /// </summary>
    public int Level => level;

    /// <summary>
    /// 스킬의 레벨에 따른 마력.
    /// </summary>
    public float Power => power;

    /// <summary>
    /// 레벨업 시 마력을 갱신해주지 않을지 여부.
    /// </summary>
    public bool IgnoreWhenStarUp => ignoreWhenStarUp;

    /// <summary>
    /// 스킬의 쿨다운.
    /// 능동 스킬일 때에만 유효한 값이다.
    /// </summary>
    public float CoolTime => coolTime;

    /// <summary>
    /// 직전에 쿨다운한 시간(직전에 스킬을 실행시킨 시간).
    /// 음수면 쿨다운 도는 중이 아님.
    /// </summary>
    public float CoolPassed => coolPassed;

    /// <summary>
    /// 스킬의 실행시간.
    /// </summary>
    public float OnTime => onTime;

    /// <summary>
    /// 스킬 실행 시, 프라이머리 공격을 봉인하지 않을지 여부.
    /// </summary>
    public bool DontBlockPrimaryAttack => dontBlockPrimaryAttack;

    /// <summary>
    /// 공중에선 스킬을 발동하지 못하도록 하는 여부.
    /// </summary>
    public bool OnlyEnableOnGround => onlyEnableOnGround;

    /// <summary>
    /// 스킬 사용 시, 다른 애니메이션을 재생하고 싶은 경우 기술해줘야 함.
    /// </summary>
    public string OverrideAnimationName => overrideAnimationName;

    /// <summary>
    /// Guards Init so the balance values are copied at most once, even when Init is called again
    /// after Awake.
    /// </summary>
    private bool isInited = false;

    /// <summary>
    /// 초기화 함수.
    /// 서버네트워크매니저의 정보와 자체 정보를 동기화한다.
    /// </summary>
    public void Init()
    {
        // The flag is set before the lookup, so a skill whose id is absent from the balance list
        // stays on its inspector values and is never looked up again.
        if (isInited) return;
        else isInited = true;

        // Matches on the exact id string; the first entry with that id wins if the list holds
        // duplicates.
        SkillModel modelRef = ServerNetworkManager.Instance.BalanceInfo.SkillList.FirstOrDefault(n => n.Id == skillId);

        // No balance entry means every level-dependent value keeps its serialized default.
        if (modelRef == null) return;

        // These are the level 1 values; SetLevel adds the per-level increments on top of them.
        ignoreWhenStarUp = modelRef.IgnoreWhenStarUp;
        power = modelRef.Power;
        powerIncrease = modelRef.PowerIncrease;
        coolTime = modelRef.CoolTime;
        coolTimeDecrease = modelRef.CoolTimeDecrease;
        onTime = modelRef.OnTime;
        onTimeIncrease = modelRef.OnTimeIncrease;
    }

    /// <summary>
    /// Runs Init before any subclass Awake work, so subclasses can rely on the balance values being
    /// loaded.
    /// </summary>
    protected virtual void Awake()
    {
        Init();
    }

    /// <summary>
    /// 스킬을 사용하는 함수.
    /// </summary>
    /// <returns>스킬 성공 여부를 담은 튜플.</returns>
    public virtual (bool, Vector3, Vector3) TryUseSkill()
    {
        // Only the owning client spends cooldown and runs the skill; remote copies always report
        // failure.
        if (!ownerState.photonView.isMine)
        {
            return (false, Vector3.zero, Vector3.zero);
        }

        // 쿨타임이 돌지 않고 있고, 능동스킬일 때 발동.
        if ((coolPassed == -1 || !isActiveSkill) && !isApplied)
        {
            // 발동 순간에 지상에 있거나 공중에서 발동가능일 때 발동.
            if (ownerMovement.IsOnGround || !onlyEnableOnGround)
            {
                // 발동 비용을 지불하고, 실제로 스킬 발동에 성공했을 때
                var tup = UseSkill();

                // A non-negative onTime starts cooldown after the skill has run for onTime
                // seconds; a negative onTime leaves the skill with no cooldown.
                if (tup.Item1 && onTime >= 0)
                {
                    // The cooldown starts only when UseSkill reported success, so a failed attempt
                    // does not spend the cooldown.
                    StartCoroutine(CoolingCoroutine(onTime));
                }
                else if (tup.Item1)
                {
                    coolPassed = -1f;
                }

                // Item1 tells whether the skill fired; Item2 and Item3 are passed on as the
                // position and direction for the effect.
                return (tup.Item1, tup.Item2, tup.Item3);
            }
        }

        return (false, Vector3.zero, Vector3.zero);
    }

    /// <summary>
    /// 실제 스킬을 수행하는 가상 함수.
    /// </summary>
    /// <returns>스킬 성공 여부를 담은 튜플.</returns>
    protected virtual (bool, Vector3, Vector3) UseSkill()
    {
        // The default success result that subclasses return after doing their own work.
        return (true, Vector3.zero, Vector3.zero);
    }

    /// <summary>
    /// 스킬 쿨타임을 도는 코루틴.
    /// </summary>
    /// <param name="after">실행시간이 끝난 후 쿨다운을 시작.</param>
    /// <returns></returns>
    protected IEnumerator CoolingCoroutine(float after)
    {
        // A negative coolTime means no cooldown, so the skill can be used again at once.
        if (coolTime < 0)
        {
            coolPassed = -1f;
            yield break;
        }

        // Setting 0 marks the skill as cooling right away, so TryUseSkill rejects it during the
        // onTime wait as well.
        coolPassed = 0f;

        yield return new WaitForSeconds(after);

        // Counts up in frame time; for example, coolTime 8 with onTime 3 frees the skill about 11
        // seconds after use.
        while (coolPassed < coolTime)
        {
            coolPassed += Time.deltaTime;
            yield return null;
        }

        // -1 is the "ready" marker that TryUseSkill and StartKillingMachine compare against.
        coolPassed = -1f;
    }

    /// <summary>
    /// 스킬이 실행될 때 이펙트와 애니메이션을 보여주는 함수.
    /// </summary>
    /// <param name="position">스킬이 위치해야 하는 절대좌표.</param>
    /// <param name="direction">스킬이 진행해야 하는 정면 방향.</param>
    public virtual void ShowSkillAnimationEffect(Vector3 position, Vector3 direction)
    {
        if (effectPrefab != null)
        {
            // Spawns at this skill's own position, not at the position argument, rotated -90
            // degrees about X.
            QuickPool.PoolsManager.Spawn(effectPrefab.gameObject, this.transform.position, Quaternion.Euler(-90, 0, 0));
        }

        if (effectSound != null)
        {
            effectSound.Play();
        }

        // An empty name means the default animation is used and no trigger is set.
        if (OverrideAnimationName != "")
        {
            ownerAnimation.SetTrigger(overrideAnimationName);
        }
    }
    
    /// <summary>
    /// 스킬 로직 실행 시, 인벤토리 체크용.
    /// </summary>
    /// <param name="owner">스킬의 사용자.</param>
    public virtual void AssignOwnerInventory(CharacterInventory owner)
    {
        // AssignOwnerInventory must run before TryUseSkill or any effect, because they use these
        // owner references without null checks.
        ownerInventory = owner;
        ownerHealth = owner.GetComponent<CharacterHealth>();
        ownerState = owner.GetComponent<CharacterState>();
        ownerMovement = owner.GetComponent<CharacterMovement>();
        ownerAnimation = owner.GetComponent<CharacterAnimation>();
        ownerTeam = owner.GetComponent<CharacterTeam>();
        ownerCC = owner.GetComponent<CharacterCC>();
    }

    /// <summary>
    /// 스킬의 LV을 설정하는 함수. 내부의 레벨에 따른 스킬 수치 또한 갱신됨.
    /// </summary>
    /// <param name="newLevel">새로운 LV</param>
    public void SetLevel(int newLevel)
    {
        // Takes off the bonus of the current level and then adds the bonus of the new level, so
        // calling it again does not stack. For example, power 10, increase 2, level 3 to 5: 10 - 4
        // + 8 = 14.
        power -= (level - 1) * powerIncrease;
        // Cooldown falls as the level rises, so it is added back first to undo the old level.
        coolTime += (level - 1) * coolTimeDecrease;
        onTime -= (level - 1) * onTimeIncrease;

        power += (newLevel - 1) * powerIncrease;
        coolTime -= (newLevel - 1) * coolTimeDecrease;
        onTime += (newLevel - 1) * onTimeIncrease;
        level = newLevel;
    }

    /// <summary>
    /// 적용 중인 스킬을 강제로 해제하는 함수(키보드 탈착을 가정).
    /// </summary>
    public void RemoveEffectOfSkillIfApplied()
    {
        // Forced removal only acts on the owning client and only while an effect is applied.
        if (ownerState.photonView.isMine)
        {
            if (isApplied)
            {
                if (isActiveSkill)
                {
                    // Stops the effect timer and the cooldown coroutines together, so neither can
                    // later undo or reset state a second time.
                    StopAllCoroutines();
                }
                coolPassed = -1f;
                UnApplySkillEffect();
            }
        }
    }

    protected virtual void ApplySkillEffect()
    {
        isApplied = true;
    }

    protected virtual void UnApplySkillEffect()
    {
        isApplied = false;
    }

    public void OnPerkKillingMachine(float power)
    {
        killingMachinePower += power;
    }

    /// <summary>
    /// Clamps the value back to 0 once it drops to about 0 or below.
    /// </summary>
    public void OffPerkKillingMachine(float power)
    {
        killingMachinePower -= power;
        if (killingMachinePower <= 0.0001f) killingMachinePower = 0f;
    }

    /// <summary>
    /// 패시브 스킬 죽이기 기계 가동시 사용. 하드 코딩 주의.
    /// </summary>
    public void StartKillingMachine()
    {
        // A bonus of 0 or less never shortens the cooldown.
        if (killingMachinePower <= 0f) return;
        // Only a skill that is currently cooling is shortened.
        if (coolPassed == -1f) return;

        // Adds the bonus straight into the elapsed cooldown seconds.
        coolPassed += killingMachinePower;

        if (coolPassed >= coolTime)
        {
            // Stops just short of coolTime, so CoolingCoroutine's own loop is what ends the
            // cooldown and sets -1.
            coolPassed = coolTime - 0.0001f;
        }
    }
}
