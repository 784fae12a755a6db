/*
 * Kill-feed row. UpdateEntity falls back to plain text for any FeedItem that is not a
 * KillFeedItem. Otherwise it colors the killer and victim names by side and picks a single icon
 * from the attack method. SetUIElement shows either the skill icon or the weapon icon, chooses one
 * of the two victim fields and toggles the head icon; only headshots use victimText and the head
 * icon. HideEntity blanks every field and makes the name colors transparent, and the kill path
 * sets all three colors again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ListItemFeedKill : ListItemFeed
{
    [SerializeField] private Text killerText;
    [SerializeField] private Image headIcon;
    [SerializeField] private List<Sprite> killFeedImageList;
    [SerializeField] private List<Sprite> weaponIconList;
    [SerializeField] private Image weaponIcon;
    [SerializeField] private List<Sprite> skillImageList;
    [SerializeField] private Image skillIcon;
    [SerializeField] private Text victimWithoutImageText;
    [SerializeField] private Text victimText;
    /// <summary>
    /// Side colors: "mine" is checked before "ally", so it wins when both flags are set.
    /// </summary>
    [SerializeField] private Color myColor;
    [SerializeField] private Color allyColor;
    [SerializeField] private Color enemyColor;

    public override void HideEntity()
    {
        textToShow.text = "";
        killerText.text = "";
        headIcon.enabled = false;
        weaponIcon.enabled = false;
        skillIcon.enabled = false;
        victimWithoutImageText.text = "";
        victimText.text = "";

        // A color with zero alpha keeps the names invisible even if text is later written by the
        // plain-text path.
        killerText.color = new Color(0, 0, 0, 0);
        victimWithoutImageText.color = new Color(0, 0, 0, 0);
        victimText.color = new Color(0, 0, 0, 0);
    }

    public override void UpdateEntity(FeedItem feedItem)
    {
        KillFeedItem killFeedItem = feedItem as KillFeedItem;
        // The plain-text path clears the kill fields but leaves the GameObject active states from
        // the previous SetUIElement call unchanged.
        if (killFeedItem == null)
        {
            textToShow.text = feedItem.text;
            killerText.text = "";
            headIcon.enabled = false;
            weaponIcon.enabled = false;
            skillIcon.enabled = false;
            victimWithoutImageText.text = "";
            victimText.text = "";
            return;
        }

        textToShow.text = "";
        killerText.text = killFeedItem.killer;

        if (killFeedItem.isKillerMine)
        {
            killerText.color = myColor;
        }
        else if (killFeedItem.isKillerAlly)
        {
            killerText.color = allyColor;
        }
        else
        {
            killerText.color = enemyColor;
        }

        victimText.text = killFeedItem.victim;
        // Both victim fields get the name; SetUIElement decides which of them is active.
        victimWithoutImageText.text = killFeedItem.victim;

        if (killFeedItem.isVictimMine)
        {
            victimText.color = myColor;
            victimWithoutImageText.color = myColor;
        }
        else if (killFeedItem.isVictimAlly)
        {
            victimText.color = allyColor;
            victimWithoutImageText.color = allyColor;
        }
        else
        {
            victimText.color = enemyColor;
            victimWithoutImageText.color = enemyColor;
        }

        // Each skill maps to a fixed sprite name in skillImageList. FirstOrDefault yields null
        // when no sprite has that name, and SetUIElement then falls back to the first weapon
        // sprite.
        if (killFeedItem.attackMethod == AttackMethod.SKILL_BASH)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_attack_bash"), true, false, false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SKILL_EMP)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_attack_range"), true, false, false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SKILL_GRENADE)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_attack_throw_grenade"), true, false,
                false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SKILL_POISON_ZONE)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_summon_toxic"), true, false, false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SKILL_REFLECTION)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "passive_perk_reflect"), true, false, false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SKILL_TRAP)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_summon_trap"), true, false, false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SKILL_TURRET)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_summon_turret"), true, false, false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SKILL_SWAP_WEAPON_ATTACK)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_motion_swap"), true, false, false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SKILL_LAUNCH_GRENADE)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_attack_launch_grenade"), true,
                false, false,
                false);
        }else if (killFeedItem.attackMethod == AttackMethod.SKILL_BLOCK)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_attack_block"), true,
                false, false,
                false);
        }else if (killFeedItem.attackMethod == AttackMethod.SKILL_HOOK)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_attack_hook"), true,
                false, false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SKILL_CAT)
        {
            SetUIElement(skillImageList.FirstOrDefault(n => n.name == "active_summon_cat"), true,
                false, false,
                false);
        }
        else if ((killFeedItem.attackMethod == AttackMethod.DEFAULT) || 
                 (killFeedItem.attackMethod == AttackMethod.DEFAULT_CC))
        {
            SetUIElement(weaponIconList.FirstOrDefault(n => n.name == killFeedItem.weaponName), false, true, false,
                false);
        }
        else if (killFeedItem.attackMethod == AttackMethod.DEFAULT_HEADSHOT)
        {
            // Only a headshot switches to victimText and shows the head icon.
            SetUIElement(weaponIconList.FirstOrDefault(n => n.name == killFeedItem.weaponName), false, true, true,
                true);
        }
        else if (killFeedItem.attackMethod == AttackMethod.SUICIDE)
        {
            SetUIElement(killFeedImageList.FirstOrDefault(n => n.name == "kill_feed_FALL"), false, true, false,
                false);
        }
        else
        {
            // Remaining methods look up a sprite named "kill_feed_" plus the enum member's name.
            // For example, a member X looks for "kill_feed_X".
            SetUIElement(killFeedImageList.FirstOrDefault(n => n.name == "kill_feed_" + killFeedItem.attackMethod),
                false,
                true,
                false,
                false);
        }
    }

    /// <summary>
    /// The sprite goes to the skill icon when skillIconEnabled is true, and otherwise to the weapon
    /// icon even if that icon is disabled. Either way, a null sprite is replaced by
    /// weaponIconList[0], so that list must not be empty.
    /// </summary>
    private void SetUIElement(Sprite icon, bool skillIconEnabled, bool weaponIconEnabled, bool victimTextActive,
        bool headIconActive)
    {
        skillIcon.enabled = skillIconEnabled;
        weaponIcon.enabled = weaponIconEnabled;

        if (skillIconEnabled == true)
        {
            if (icon != null)
            {
                skillIcon.sprite = icon;
            }
            else
            {
                skillIcon.sprite = weaponIconList[0];
            }
        }
        else
        {
            if (icon != null)
            {
                weaponIcon.sprite = icon;
            }
            else
            {
                weaponIcon.sprite = weaponIconList[0];
            }
        }

        // Exactly one of the two victim fields is active at a time.
        victimWithoutImageText.gameObject.SetActive(!victimTextActive);
        victimText.gameObject.SetActive(victimTextActive);
        headIcon.gameObject.SetActive(headIconActive);
        // Both the GameObject and the Image component are set, because HideEntity disables only
        // the component.
        headIcon.enabled = headIconActive;
    }

    public class KillFeedItem : FeedItem
    {
        public string killer;
        public string victim;
        public string weaponName;

        public AttackMethod attackMethod;
        public bool isKillerMine;
        public bool isKillerAlly;
        public bool isVictimMine;
        public bool isVictimAlly;

        public KillFeedItem(string killer, string victim, string weaponName,
            AttackMethod attackMethod,
            bool isKillerMine, bool isKillerAlly, bool isVictimMine, bool isVictimAlly) :
            base(killer)
        {
            // Replaces the killer name given to the base constructor, so the item's plain text is
            // empty; the kill path in UpdateEntity also clears textToShow.
            text = "";
            this.killer = killer;
            this.victim = victim;
            this.weaponName = weaponName;
            this.attackMethod = attackMethod;
            this.isKillerMine = isKillerMine;
            this.isKillerAlly = isKillerAlly;
            this.isVictimMine = isVictimMine;
            this.isVictimAlly = isVictimAlly;
        }
    }
}
