/*
 * Drives the in-game heads-up display for the local player. Update polls the local character's
 * components each frame and rewrites a text, sprite or size only when a cached "previous" value
 * differs. Those components are found through the Photon player's TagObject and cached lazily. The
 * result depends on call order: the weapon methods fill targetInventory before the crosshair size
 * step uses it, and the crosshair type step runs before the color step so that a new crosshair is
 * recolored. Start picks between the star panel and the team scoreboard by gameplay mode, and
 * public methods react to hits, damage and the back button.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System;
using Sirenix.OdinInspector;

public class UIViewFixedHUD : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake; with several HUDs in a scene, the last one to wake wins.
    /// </summary>
    public static UIViewFixedHUD Instance;

    [TitleAttribute("Cross Hair")]
    [SerializeField]
    private List<CrossHairColor> crosshairList;

    /// <summary>
    /// Index of the active crosshair in crosshairList, taken from the weapon's crossHairType. It
    /// starts at -1 so the first UpdateCrossHairType call always gets past its early return.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private int previousCrossHairIndex = -1;
    /// <summary>
    /// Indexed by the same crossHairType value as crosshairList, so both lists must keep the same
    /// order.
    /// </summary>
    [SerializeField]
    private List<RectTransform> crosshairToExpandList;
    [SerializeField]
    private RectTransform hitCrosshairToExpand;

    /// <summary>
    /// Last targeting state whose color was applied. UpdateCrossHairType also flips it to force a
    /// recolor.
    /// </summary>
    private bool previousAimingState;
    [SerializeField]
    private RectTransform sniperCrossHair;

    [SerializeField]
    private Text outOfRangeWarning;

    [SerializeField]
    private Text outOfRangeWarningDistance;

    [SerializeField]
    private Text reflectInfo;
    private bool previousRangeWarningState;

    [SerializeField]
    [TitleAttribute("UI References")]
    private Transform starInfo;

    [SerializeField]
    private Transform levelBonus;

    [SerializeField]
    private Text levelBonusText;

    [SerializeField]
    private Text levelBonusValueText;

    private float previousLevelBonus;

    [SerializeField]
    private Transform respawnBonus;

    [SerializeField]
    private Text respawnBonusText;

    [SerializeField]
    private Text respawnBonusValueText;

    private float previousRespawnBonus;

    [SerializeField]
    private Transform teamScoreBoard;

    [SerializeField]
    private Text allyScoreText;

    [SerializeField]
    private Text enemyScoreText;

    [SerializeField]
    private Text goalScoreText;

    [SerializeField]
    private List<Color> teamInfotextColorList;

    [SerializeField]
    private Text teamInfotext;

    [SerializeField]
    private Text shieldInfoText;

    private int previousShield;
    private int previousMaxShield;

    [SerializeField]
    private Text hpInfoText;

    private int previousHP;
    private int previousMaxHP;

    [SerializeField]
    private List<Sprite> weaponIconList;

    [SerializeField]
    private Image weaponIcon;

    private Weapon previousWeapon;

    [SerializeField]
    private Text ammoText;

    /// <summary>
    /// The -1 and int.MinValue starting values differ from any real ammo count, so the first frame
    /// with a weapon always writes the ammo text.
    /// </summary>
    private int previousLoadedAmmo = -1;
    private int previousMaxAmmo = int.MinValue;

    private int previousTargetDistance = -1;

    [SerializeField]
    private Text starCountText;

    [SerializeField]
    private Text expCountText;

    [SerializeField]
    private Slider expSlider;

    [SerializeField]
    private Text skillCoolTimeText;

    private int previousCoolTime;
    [SerializeField]
    private List<Color> skillIconColorSet;
    [SerializeField]
    private List<Color> skillBackgroundColorSet;

    [SerializeField]
    private List<Sprite> skillImageList;
    [SerializeField]
    private Image skill1Image;
    [SerializeField]
    private Color skill1ImageCoolTimeColor;
    [SerializeField]
    private Color skill1ImageNormalColor;
    [SerializeField]
    private Image skill1BackgroundImage;
    [SerializeField]
    private Image skillButtonBackgroundImage;

    /// <summary>
    /// Id of the first active skill whose icon is shown. It starts null, so the first skill seen
    /// sets the icon.
    /// </summary>
    private string previousString;

    private CameraModeType previouseCameraModeType;

    [SerializeField]
    private RectTransform jumpButton;
    [SerializeField]
    private RectTransform skillButton;

    /// <summary>
    /// The -1 starting values make CheckScoreChange call UpdateExp on the first frame it gets past
    /// its guards.
    /// </summary>
    private float previousExp = -1f;
    private int previoudExpGoal = -1;

    [TitleAttribute("Refs")]
    private IngameController ingameController;
    private TeamController teamController;

    private CharacterInventory targetInventory;
    private CharacterExp targetExp;
    private CharacterScore targetScore;
    private CharacterHealth targetHealth;
    private CharacterAim targetAim;
    private CharacterState targetState;

    [SerializeField]
    [TitleAttribute("Utility")]
    private AutoFireController autoFire;

    [SerializeField]
    private CameraModeSelector cameraModeSelector;

    // Score Board
    private int previousAllyScore;
    /// <summary>
    /// Together with previousAllyScore, this holds the scores already shown, seen from the local
    /// player's side.
    /// </summary>
    private int previouEnemyScore;

    /// <summary>
    /// One-shot flags, so each halfway and three-quarter warning is shown at most once per HUD
    /// instance.
    /// </summary>
    private bool didShowEndWarning50;
    private bool didShowEndWarning75;

    private CharacterTeam local0thCharacterTeam;

    private void Awake()
    {
        // IngameController.Instance must already be set when this runs, because the reference is
        // copied only here.
        ingameController = IngameController.Instance;
        Instance = this;

        AdjustButtons();
    }

    private void Update()
    {
        // Order matters. UpdateWeaponAmmo fills targetInventory before UpdateCrossHairSize reads
        // it, and UpdateCrossHairType runs before UpdateCrossHairColor so its forced state flip is
        // seen in the same frame.
        UpdateRespawnBonus();
        UpdateWeaponAmmo();
        UpdateHeroStat();
        UpdateWeaponIcon();
        UpdateCrossHairType();

        UpdateCrossHairColor();

        UpdateCrossHairSize();
        UpdateCrossHairRangeWarning();

        UpdateSkillCooldown();

        CheckScoreChange();
        UpdateTeamScoreboard();
    }

    /// <summary>
    /// Every panel is hidden first. Then only the panel for the current mode is shown, and the
    /// bonus badges are shown where a bonus applies.
    /// </summary>
    private void Start()
    {
        starInfo.gameObject.SetActive(false);
        levelBonus.gameObject.SetActive(false);
        respawnBonus.gameObject.SetActive(false);

        teamScoreBoard.gameObject.SetActive(false);

        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            allyScoreText.text = string.Format("{0}", 0);
            enemyScoreText.text = string.Format("{0}", 0);
            goalScoreText.text = string.Format("{0}", ServerNetworkManager.Instance.BalanceInfo.TeamModeGoalValue);

            teamInfotext.text = "";
            teamInfotext.color = Color.white;

            teamScoreBoard.gameObject.SetActive(true);
        } else
        {
            starInfo.gameObject.SetActive(true);
        }

        // UserLevelBonusList is indexed by level minus one, so level 1 reads entry 0. A stored
        // fraction such as 0.1 is shown as 10 through the exp_bonus format.
        if (ServerNetworkManager.Instance.BalanceInfo.UserLevelBonusList[ServerNetworkManager.Instance.UserInfo.Level - 1] > 0)
        {
            levelBonus.gameObject.SetActive(true);
            levelBonusText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.exp_bonus_player_level_title");
            levelBonusValueText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.exp_bonus"), ServerNetworkManager.Instance.BalanceInfo.UserLevelBonusList[ServerNetworkManager.Instance.UserInfo.Level - 1] * 100);
        }
        else
        {
            // With no level bonus, the respawn badge moves into the level badge's slot so no gap
            // is left.
            respawnBonus.gameObject.transform.position = levelBonus.gameObject.transform.position;
        }

        // BonusExp is a multiplier, so 1.25 gives Round(0.25 * 100) = 25, which is above zero and
        // shows the badge. A BonusExp of 1.0 gives 0 and keeps it hidden.
        if (Mathf.Round((ingameController.BonusExp - 1) * 100) > 0)
        {
            respawnBonus.gameObject.SetActive(true);
        }

        respawnBonusText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.exp_bonus_player_respawns_title");
        outOfRangeWarning.text = LanguageManager.Instance.GetTextValue("UI.Ingame.announce_out_of_range");
        reflectInfo.text = LanguageManager.Instance.GetTextValue("Skill.Name.passive_perk_reflect");
    }

    /// <summary>
    /// Picks button sizes from the aspect ratio. A 1024x768 screen (1.33) gets the smaller 194/164
    /// buttons, and 1920x1080 (1.78) gets 240/180.
    /// </summary>
    private void AdjustButtons()
    {
        var ratio = (float)Screen.width / Screen.height;
        if (ratio < 1.7f)
        {
            jumpButton.sizeDelta = new Vector2(194, 194);
            skillButton.sizeDelta = new Vector2(164, 164);
        }

        else
        {
            jumpButton.sizeDelta = new Vector2(240, 240);
            skillButton.sizeDelta = new Vector2(180, 180);
        }
    }

    /// <summary>
    /// Formats seconds as minutes and seconds with two digits each. For example, 125 gives minute 2
    /// and sec 5, which prints "02:05".
    /// </summary>
    private static string ConverstSecToString(int time)
    {
        int minute = time / 60;
        int sec = time - minute * 60;

        return string.Format("{0:D2}:{1:D2}", minute, sec);
    }

    /// <summary>
    /// Skipped in team deathmatch, where the bonus badges are not refreshed. The value text is
    /// rewritten only when BonusExp changes.
    /// </summary>
    private void UpdateRespawnBonus()
    {
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            return;
        }

        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }


        // previousRespawnBonus starts at 0, so the first connected frame with a nonzero BonusExp
        // writes the text. A BonusExp of 1.3 shows 30.
        if (previousRespawnBonus != ingameController.BonusExp)
        {
            // This only ever turns the badge on; a later drop to no bonus leaves it visible.
            if (!respawnBonus.gameObject.GetActive() && Mathf.Round((ingameController.BonusExp - 1) * 100) > 0)
            {
                respawnBonus.gameObject.SetActive(true);
            }

            respawnBonusValueText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.exp_bonus"), Mathf.Round((ingameController.BonusExp - 1) * 100));

            previousRespawnBonus = ingameController.BonusExp;
        }
    }

    /// <summary>
    /// Keeps the shield and HP labels as "current/max". Each pair is rewritten only when either of
    /// its two numbers changes.
    /// </summary>
    private void UpdateHeroStat()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        // TagObject is cast to the local character's GameObject. The component lookup is retried
        // each frame until it succeeds and is then cached.
        if (targetHealth == null)
        {
            targetHealth = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterHealth>();
        }

        if (targetHealth == null)
        {
            return;
        }

        // Both cached pairs start at 0, so a character that really has 0/0 leaves the label at its
        // scene text until a value changes.
        if (previousShield != targetHealth.AdditionalHp || previousMaxShield != targetHealth.MaxAdditionalHP)
        {
            shieldInfoText.text = string.Format("{0}/{1}", targetHealth.AdditionalHp, targetHealth.MaxAdditionalHP);

            previousShield = targetHealth.AdditionalHp;
            previousMaxShield = targetHealth.MaxAdditionalHP;
        }

        if (previousHP != targetHealth.Hp || previousMaxHP != targetHealth.MaxHP)
        {
            hpInfoText.text = string.Format("{0}/{1}", targetHealth.Hp, targetHealth.MaxHP);

            previousHP = targetHealth.Hp;
            previousMaxHP = targetHealth.MaxHP;
        }
    }

    /// <summary>
    /// Rewrites the ammo label when the loaded count or magazine size changes. Switching to a
    /// weapon with equal numbers keeps the old text.
    /// </summary>
    private void UpdateWeaponAmmo()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (targetInventory == null)
        {
            targetInventory = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterInventory>();
        }

        if (targetInventory == null)
        {
            return;
        }

        if (targetInventory.CurrentWeapon == null)
        {
            return;
        }

        if (previousLoadedAmmo != targetInventory.CurrentWeapon.LoadedAmmo || previousMaxAmmo != targetInventory.CurrentWeapon.AmmoPerMag)
        {
            // A weapon that spends no ammo per attack shows an infinity sign instead of counts.
            if (targetInventory.CurrentWeapon.AmmoUsePerAttack == 0)
            {
                ammoText.text = "∞";
            }
            else
            {
                ammoText.text = string.Format("{0}/{1}", targetInventory.CurrentWeapon.LoadedAmmo, targetInventory.CurrentWeapon.AmmoPerMag);
            }

            previousLoadedAmmo = targetInventory.CurrentWeapon.LoadedAmmo;
            previousMaxAmmo = targetInventory.CurrentWeapon.AmmoPerMag;
        }

    }

    /// <summary>
    /// Swaps the weapon icon when the current weapon object changes, judged by reference and not by
    /// id.
    /// </summary>
    private void UpdateWeaponIcon()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (targetInventory == null)
        {
            targetInventory = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterInventory>();
        }

        if (targetInventory == null)
        {
            return;
        }

        if (targetInventory.CurrentWeapon == null)
        {
            return;
        }

        if (previousWeapon != targetInventory.CurrentWeapon)
        {
            // Sprites are matched by asset name against WeaponId. Any weapon without a matching
            // sprite falls back to the first sprite in the list.
            var sprite = weaponIconList.FirstOrDefault(n => n.name == targetInventory.CurrentWeapon.WeaponId);
            if (sprite != null)
            {
                weaponIcon.sprite = sprite;
            }
            else
            {
                weaponIcon.sprite = weaponIconList[0];
            }

            previousWeapon = targetInventory.CurrentWeapon;
        }
    }

    /// <summary>
    /// Shows the crosshair that belongs to the current weapon, but only in TPS camera mode. It is
    /// recomputed only when the camera mode or the weapon's crosshair type changes.
    /// </summary>
    private void UpdateCrossHairType()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (targetInventory == null)
        {
            targetInventory = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterInventory>();
        }

        if (targetInventory == null)
        {
            return;
        }

        if (targetInventory.CurrentWeapon == null)
        {
            return;
        }

        if (previouseCameraModeType == cameraModeSelector.CurrentCameraMode && previousCrossHairIndex == (int)targetInventory.CurrentWeapon.crossHairType)
        {
            return;
        }

        previouseCameraModeType = cameraModeSelector.CurrentCameraMode;
        previousCrossHairIndex = (int)targetInventory.CurrentWeapon.crossHairType;

        // Inverting the state makes UpdateCrossHairColor, which runs right after, see a difference
        // and reapply the color to the newly shown crosshair. This holds when the targeting state
        // has not also changed in the same frame.
        previousAimingState = !previousAimingState;

        // Every other crosshair is hidden. The chosen one stays as it was unless the TPS check
        // below turns it on, so outside TPS no crosshair from the list is activated here.
        for (var i = 0; i < crosshairList.Count; i++)
        {
            if (i != previousCrossHairIndex)
            {
                crosshairList[i].gameObject.SetActive(false);
            }
        }

        if (cameraModeSelector.CurrentCameraMode == CameraModeType.TPS)
        {
            crosshairList[previousCrossHairIndex].gameObject.SetActive(true);
        }

        // The sniper overlay appears outside TPS, in place of the normal crosshair. A non-sniper
        // weapon leaves the overlay's state unchanged.
        if (targetInventory.CurrentWeapon.IsSniperWeapon)
        {
            if (cameraModeSelector.CurrentCameraMode == CameraModeType.TPS)
            {
                sniperCrossHair.gameObject.SetActive(false);
            } else
            {
                sniperCrossHair.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Recolors the active crosshair only when the auto-fire targeting state differs from the one
    /// last applied. It relies on previousCrossHairIndex having been set by UpdateCrossHairType.
    /// </summary>
    private void UpdateCrossHairColor()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (previousAimingState == autoFire.IsTargeting)
        {
            return;
        }

        previousAimingState = autoFire.IsTargeting;

        if (autoFire.IsTargeting)
        {
            crosshairList[previousCrossHairIndex].SetAimingColor();
        }
        else
        {
            crosshairList[previousCrossHairIndex].SetNormalColor();
        }
    }

    /// <summary>
    /// Widens the crosshair with recoil every frame, without any change check.
    /// </summary>
    private void UpdateCrossHairSize()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }


        if (targetAim == null)
        {
            targetAim = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterAim>();
        }

        if (targetAim == null)
        {
            return;
        }

        // The scale is the recoil magnitude times 50, with a floor of 1. A recoil of 0.04 gives 2,
        // which is 180 units. A recoil of 0.01 gives 0.5, raised to 1, which is 90 units.
        float crosshairMagnitutde = Mathf.Max(targetAim.RecoilOffsetMagnitude * 50, 1);
        // Relies on targetInventory having been filled by the weapon methods earlier in Update;
        // nothing is resized until it and its current weapon exist.
        if (targetInventory == null || targetInventory.CurrentWeapon == null)
        {
            return;
        }
        // An empty slot in crosshairToExpandList is allowed and simply skips the resize.
        var rt = crosshairToExpandList[(int)targetInventory.CurrentWeapon.crossHairType];
        if (rt != null)
        {
            rt.sizeDelta = new Vector2(90f * crosshairMagnitutde, 90f * crosshairMagnitutde);
        }
    }

    /// <summary>
    /// Shows the warning and the distance while auto-fire has a target that is out of range. The
    /// visibility is toggled only when that combined condition changes.
    /// </summary>
    private void UpdateCrossHairRangeWarning()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (previousRangeWarningState != (autoFire.IsTargeting && !autoFire.IsInRange))
        {
            if (autoFire.IsTargeting && !autoFire.IsInRange)
            {
                outOfRangeWarning.gameObject.SetActive(true);
                outOfRangeWarningDistance.gameObject.SetActive(true);
            }
            else
            {
                outOfRangeWarning.gameObject.SetActive(false);
                outOfRangeWarningDistance.gameObject.SetActive(false);
            }

            previousRangeWarningState = autoFire.IsTargeting && !autoFire.IsInRange;
        }

        // The distance is refreshed only while shown, in whole meters. A distance of 12.6 rounds
        // to 13 and displays "13m".
        if (outOfRangeWarningDistance.gameObject.activeSelf)
        {
            var intTargetDistance = Mathf.RoundToInt(autoFire.TargetDistance);
            if (previousTargetDistance != intTargetDistance)
            {
                outOfRangeWarningDistance.text = intTargetDistance.ToString() + "m";
                previousTargetDistance = intTargetDistance;
            }
        }
    }
    /// <summary>
    /// Drives the first active skill's button: icon, button color, radial fill and countdown. Later
    /// skills in the list are not shown here.
    /// </summary>
    private void UpdateSkillCooldown()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (targetInventory == null)
        {
            targetInventory = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterInventory>();
        }

        if (targetInventory == null || targetInventory.activeSkillList.Count == 0)
        {
            return;
        }

        // Nothing is drawn without an inventory or an active skill. The icon and button color are
        // refreshed only when the first skill's id changes.
        if (previousString != targetInventory.activeSkillList[0].SkillId)
        {
            previousString = targetInventory.activeSkillList[0].SkillId;

            // As with weapons, the sprite is found by asset name equal to SkillId, and the first
            // sprite in the list is the fallback.
            var sprite = skillImageList.FirstOrDefault(n => n.name == targetInventory.activeSkillList[0].SkillId);
            if (sprite != null)
            {
                skill1Image.sprite = sprite;
                skill1BackgroundImage.sprite = sprite;
            }
            else
            {
                skill1Image.sprite = skillImageList[0];
                skill1BackgroundImage.sprite = skillImageList[0];
            }

            // The button color comes from the balance data's skill type, used as an index into
            // skillIconColorSet. With no matching entry, the previous color remains.
            var skillEntry = ServerNetworkManager.Instance.BalanceInfo.SkillList.FirstOrDefault(n => n.Id == targetInventory.activeSkillList[0].SkillId);
            if (skillEntry != null)
            {
                skillButtonBackgroundImage.color = skillIconColorSet[(int)skillEntry.Type];
            }
        }

        if (targetInventory.activeSkillList.Count > 0)
        {
            var coolPassed = targetInventory.activeSkillList[0].CoolPassed;
            // A CoolPassed of -1 means the skill is not cooling, so the icon is drawn full in its
            // normal color and the countdown is hidden.
            if (coolPassed != -1)
            {
                skill1Image.color = skill1ImageCoolTimeColor;
                // The fill is the fraction of cooldown elapsed. For example, 3 of 10 seconds gives
                // 0.3.
                skill1Image.fillAmount = coolPassed / (float)targetInventory.activeSkillList[0].CoolTime;

                // At exactly 0 elapsed, the fill is set but the countdown text is left as it was.
                if (coolPassed != 0)
                {
                    if (skillCoolTimeText.enabled == false)
                    {
                        skillCoolTimeText.enabled = true;
                    }

                    // Remaining seconds round up, so 10 minus 3.2 gives 6.8, which shows 7. The
                    // text changes only when that whole number changes.
                    int val = Mathf.CeilToInt(targetInventory.activeSkillList[0].CoolTime - coolPassed);
                    if (val != this.previousCoolTime)
                    {
                        this.previousCoolTime = val;
                        // When the rounded remaining time reaches 0, the label is hidden instead
                        // of showing "0".
                        if (val != 0)
                        {
                            this.skillCoolTimeText.text = val.ToString();
                        }
                        else
                        {
                            this.skillCoolTimeText.enabled = false;
                        }
                    }
                }
            }
            else
            {
                skill1Image.fillAmount = 1;
                skill1Image.color = skill1ImageNormalColor;
                if (this.skillCoolTimeText.enabled)
                {
                    this.skillCoolTimeText.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Called by CheckScoreChange when exp or the level goal changes. It sets the slider to the
    /// fraction of the way from the previous goal to the next one.
    /// </summary>
    private void UpdateExp()
    {
        
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            return;
        }

        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (targetExp == null)
        {
            targetExp = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterExp>();
        }

        if (targetExp == null)
        {
            return;
        }

        if (targetScore == null)
        {
            targetScore = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterScore>();
        }

        if (targetScore == null)
        {
            return;
        }

        expSlider.value = (targetScore.Exp - targetExp.PreviousGoal) / (targetExp.NextGoal - targetExp.PreviousGoal);

        // A star count of 15 shows "MAX" in place of a percentage.
        if (targetScore.Star == 15)
        {
            expCountText.text = "MAX";
        }
        else
        {
            float normalized = (targetScore.Exp - targetExp.PreviousGoal) / (targetExp.NextGoal - targetExp.PreviousGoal);
            // The fraction is floored after scaling by 100, so the label never rounds up to the
            // next percent.
            expCountText.text = Mathf.FloorToInt(normalized * 100) + "%";
        }

        starCountText.text = targetScore.Star.ToString();

        
    }

    /// <summary>
    /// Change detector for UpdateExp. It caches the exp and the previous goal after every pass, so
    /// UpdateExp runs again only on a later change.
    /// </summary>
    private void CheckScoreChange()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (targetExp == null)
        {
            targetExp = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterExp>();
        }

        if (targetExp == null)
        {
            return;
        }

        if (targetScore == null)
        {
            targetScore = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterScore>();
        }

        if (targetScore == null)
        {
            return;
        }

        if (targetScore.Exp != previousExp || targetExp.PreviousGoal != previoudExpGoal)
        {
            this.UpdateExp();
        }

        previousExp = targetScore.Exp;

        previoudExpGoal = targetExp.PreviousGoal;
    }

    /// <summary>
    /// Team deathmatch only. It maps Team1/Team2 scores to ally/enemy from the local character's
    /// team, writes them on change, and picks one info message.
    /// </summary>
    private void UpdateTeamScoreboard()
    {
        if(RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
        {
            return;
        }

        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        // Both lookups are cached once found. The team is read from the local character and the
        // controller from the scene.
        if (local0thCharacterTeam == null)
        {
            local0thCharacterTeam = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>();
        }

        if (teamController == null)
        {
            teamController = FindObjectOfType<TeamController>();
        }

        // True when the scores shown before this update were tied. It is used below so the lead
        // message appears only when a tie is broken.
        bool prevIsTonguePrompting = (previousAllyScore == previouEnemyScore);
        bool isScoreChanged = false;
        if (local0thCharacterTeam.Team == CharacterTeamType.TEAM_1)
        {
            if (previousAllyScore != teamController.Team1Score || previouEnemyScore != teamController.Team2Score)
            {
                previousAllyScore = teamController.Team1Score;
                previouEnemyScore = teamController.Team2Score;
                isScoreChanged = true;
            }
        }else
        {
            if (previousAllyScore != teamController.Team2Score || previouEnemyScore != teamController.Team1Score)
            {
                previousAllyScore = teamController.Team2Score;
                previouEnemyScore = teamController.Team1Score;
                isScoreChanged = true;
            }
        }

        if (isScoreChanged)
        {
            allyScoreText.text = string.Format("{0}", previousAllyScore);
            enemyScoreText.text = string.Format("{0}", previouEnemyScore);

            // Goal milestones come first. With a goal of 20, either team reaching 10 announces 10
            // left, and reaching 15 later announces 5 left. Each return skips the lead and
            // clearing steps for that change.
            if (didShowEndWarning50 == false)
            {
                if (previousAllyScore == ServerNetworkManager.Instance.BalanceInfo.TeamModeGoalValue / 2
                    || previouEnemyScore == ServerNetworkManager.Instance.BalanceInfo.TeamModeGoalValue / 2)
                {
                    teamInfotext.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.left_kills"), ServerNetworkManager.Instance.BalanceInfo.TeamModeGoalValue * 0.5);
                    teamInfotext.color = Color.white;
                    didShowEndWarning50 = true;
                    return;
                }
            }

            if (didShowEndWarning75 == false)
            {
                if (previousAllyScore == ServerNetworkManager.Instance.BalanceInfo.TeamModeGoalValue * 3 / 4
                    || previouEnemyScore == ServerNetworkManager.Instance.BalanceInfo.TeamModeGoalValue * 3 / 4)
                {
                    teamInfotext.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.left_kills"), ServerNetworkManager.Instance.BalanceInfo.TeamModeGoalValue / 4);
                    teamInfotext.color = Color.white;
                    didShowEndWarning75 = true;
                    return;
                }
            }

            // The non-short-circuit & still evaluates both sides. A lead message appears only when
            // the previous display was a tie and one side is now ahead by exactly one.
            if (previousAllyScore == (previouEnemyScore + 1) & prevIsTonguePrompting == true)
            {
                teamInfotext.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.ally_lead");
                teamInfotext.color = teamInfotextColorList[0];
                return;
            }

            if (previouEnemyScore == (previousAllyScore + 1) & prevIsTonguePrompting == true)
            {
                teamInfotext.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.enemy_lead");
                teamInfotext.color = teamInfotextColorList[1];
                return;
            }

            // Any other score change clears the message, so a lead notice lasts only until the
            // next score update.
            teamInfotext.text = "";
            teamInfotext.color = Color.white;
        }
    }

    /// <summary>
    /// Stopping every coroutine cuts short a running hit animation. The new run restarts the
    /// expansion, and the objects it turned on stay active until the new run hides them.
    /// </summary>
    public void OnHit(AttackMethod attackMethod = AttackMethod.DEFAULT)
    {
        StopAllCoroutines();
        StartCoroutine(this.AnimateHitCoroutine(attackMethod));
    }

    /// <summary>
    /// Shows the hit crosshair, plus the reflect label for reflected skill attacks, for about 0.25
    /// seconds while its size pulses. Both are hidden at the end.
    /// </summary>
    private IEnumerator AnimateHitCoroutine(AttackMethod attackMethod)
    {
        if (attackMethod == AttackMethod.SKILL_REFLECTION)
        {
            reflectInfo.gameObject.SetActive(true);
        }

        hitCrosshairToExpand.gameObject.SetActive(true);

        float passed = 0;
        while(passed < 0.25f)
        {
            passed += Time.deltaTime;

            // The size factor is 0.5*(1+sin(sqrt(t/0.25)*2π/3)). It starts near 0.5 (45 units),
            // peaks at 1 (90 units) when t/0.25 is 0.5625, about 0.14 s, and ends near 0.93 (about
            // 84 units).
            float xy = 0.5f * (1 + Mathf.Sin(Mathf.Pow(passed / 0.25f, 0.5f) * 2 / 3f * Mathf.PI));
            hitCrosshairToExpand.sizeDelta = new Vector2(90f * xy, 90f * xy);

            // Yielding any plain value in a Unity coroutine resumes it on the next frame.
            yield return -1;
        }

        hitCrosshairToExpand.gameObject.SetActive(false);
        reflectInfo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends the damage, with the attacker as sender, through the indicator event. It then marks
    /// the attacker's object so the indicator can point toward it.
    /// </summary>
    public void ShowDamageIndicator(int damage, GameObject attackerCharacter)
    {
        var damageInfo = new bl_DamageInfo(damage);
        damageInfo.Sender = attackerCharacter;

        bl_DamageDelegate.OnDamageEvent.Invoke(damageInfo);
        bl_IndicatorUtils.SetIndicator(attackerCharacter.transform.gameObject);
    }

    /// <summary>
    /// Offers a resign prompt, only while the local character is alive.
    /// </summary>
    public void OnBackButtonClicked()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
        {
            return;
        }
        if (targetState == null)
        {
            targetState = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterState>();
        }

        if (targetState == null)
        {
            return;
        }

        if (targetState.CurrentState == CharacterStateType.ALIVE)
        {
            // The cursor is freed so the confirmation alert can be clicked.
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;

            string value = "";

            if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
            {
                value = "UI.Message.ingame_team_resign";
            }
            else
            {
                value = "UI.Message.ingame_resign";
            }

            // Confirming applies a button attack to the player's own health, flagged as a button
            // suicide in team mode. It needs targetInventory to have been cached by the update
            // methods. Cancelling does nothing.
            UIManager.Instance.ShowAlertLocalized(value, () =>
            {
                if (targetInventory != null)
                {
                    if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
                    {
                        ingameController.IsButtonSuicide = true;
                    }

                    targetInventory.GetComponent<CharacterHealth>().ReceiveAttackByButton();
                }
            }, () =>
            {
            });
        }
    }

    /// <summary>
    /// Serializable pair of an item id and its visual transform, editable in the inspector.
    /// </summary>
    [System.Serializable]
    public class CurrentWeaponVisual
    {
        public string itemId;
        public Transform visual;
    }
}
