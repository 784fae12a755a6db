using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Player
{
    /// <summary>The match: the Ingame scene, the four maps and the prefabs the match loads by name.</summary>
    public static partial class Scenes
    {
        private static readonly string[] Heroes = { "001_soldier", "002_knight", "005_jumper", "103_coa" };

        private static readonly Type[] IngamePopups =
        {
            typeof(UIPopupOption), typeof(UIPopupTooltip), typeof(UIPopupSkillInfo),
        };

        static partial void RegisterIngame()
        {
            Engine.RegisterScene("Ingame", BuildIngame);
            for (int map = 1; map <= 4; map++)
            {
                int id = map;
                Engine.RegisterScene("Map_" + id.ToString("D2"), () => BuildMap(id));
            }
            RegisterHudPrefabs();
            RegisterMatchPrefabs();
            RegisterCharacter();
            RegisterLoadouts();
        }

        #region Ingame
        private static void BuildIngame()
        {
            BuildManagers();
            Transform root = Make("Ingame", null, typeof(IngameController), typeof(SpawnController), typeof(TimeController),
                typeof(TeamController), typeof(PingRecord), typeof(PostEffectController), typeof(ReportController),
                typeof(NickNameMakerManager), typeof(UIViewScoreboard), typeof(AutoFireController)).transform;
            Wire(root.GetComponent<IngameController>(), "pingRecord", root.GetComponent<PingRecord>());
            Wire(root.GetComponent<UIViewScoreboard>(), "itemList", Items<ListItemScoreDetailed>(Ui("Scoreboard", root).transform, 8));
            Make("Instances", null);
            Make("Temp Objects", null);

            Transform track = Make("Camera Target Track", root, typeof(CameraTargetTrack), typeof(CameraModeSelector)).transform;
            Transform pivot = Make("Camera Pivot", track, typeof(CameraPivot)).transform;
            GameObject camera = Make("Main Camera", pivot, typeof(Camera), typeof(CameraDistanceAdjust));
            camera.tag = "MainCamera";
            Wire(camera.GetComponent<CameraDistanceAdjust>(), "pivot", pivot);

            Transform joystick = Make("Joystick Container", root, typeof(UltimateJoystickToCrossPlatformInput), typeof(SwipeRotation)).transform;
            Make("Left", joystick, typeof(UltimateJoystick));

            BuildHud(root);

            Transform fade = Canvas("Fade Canvas", root).transform;
            Ui("UIViewFade", fade, typeof(UIViewFade));
            Ui("UIViewPhotonStatus", Canvas("Loading Canvas", root, false).transform, typeof(UIViewPhotonStatus));
            Transform popups = Canvas("Popup Main Canvas", root).transform;
            Popups(popups, IngamePopups);
            Wire(Get<UIPopupSkillInfo>(popups), "listItemSkillInfoPrefab", Prefab("ListItemSkillInfo"));
        }

        private static void BuildHud(Transform root)
        {
            Transform fixedCanvas = Canvas("Fixed HUD Canvas", root).transform;
            UIViewFixedHUD fixedHud = Ui("UIViewFixedHUD", fixedCanvas, typeof(UIViewFixedHUD)).GetComponent<UIViewFixedHUD>();
            List<CrossHairColor> crosshairs = new List<CrossHairColor>();
            List<RectTransform> expands = new List<RectTransform>();
            foreach (string crosshair in Enum.GetNames(typeof(CrossHairType)))
            {
                GameObject go = Ui(crosshair, fixedHud.transform, typeof(CrossHairColor), typeof(Image));
                crosshairs.Add(go.GetComponent<CrossHairColor>());
                expands.Add((RectTransform)go.transform);
            }
            Wire(fixedHud, "crosshairList", crosshairs);
            foreach (string warning in new[] { "outOfRangeWarning", "outOfRangeWarningDistance", "reflectInfo" })
                HiddenField(fixedHud, warning, fixedHud.transform, typeof(Text));
            Wire(fixedHud, "crosshairToExpandList", expands);
            Wire(fixedHud, "teamInfotextColorList", new List<Color> { Color.blue, Color.red });
            Wire(fixedHud, "weaponIconList", WeaponIcons());
            Wire(fixedHud, "skillImageList", new List<Sprite> { Resources.Load<Sprite>("skill_default") });
            Wire(fixedHud, "skillIconColorSet", new List<Color> { Color.red, Color.blue, Color.green });
            Wire(fixedHud, "skillBackgroundColorSet", new List<Color> { Color.red, Color.blue, Color.green });
            Wire(fixedHud, "jumpButton", InputButton("Jump Button", fixedHud.transform, "Jump").transform);
            InputButton("Reload Button", fixedHud.transform, "Reload");
            foreach (string button in new[] { "Active Skill 1", "Active Skill 2" })
            {
                GameObject go = Ui(button, fixedHud.transform, typeof(Image), typeof(Button), typeof(MoblieInputToCrossPlatformInput));
                go.GetComponent<MoblieInputToCrossPlatformInput>().ButtonName = button;
                Wire(go.GetComponent<MoblieInputToCrossPlatformInput>(), "buttonUI", go.GetComponent<Button>());
            }
            Wire(fixedHud, "skillButton", fixedHud.transform.Find("Active Skill 1"));
            Clickable(fixedHud.transform, fixedHud, "OnBackButtonClicked");

            Transform respawnCanvas = Canvas("Respawn HUD Canvas", root).transform;
            UIViewRespawnHUD respawn = Ui("UIViewRespawnHUD", respawnCanvas, typeof(UIViewRespawnHUD)).GetComponent<UIViewRespawnHUD>();
            Wire(respawn, "characterProfilePrefab", Prefab("ListItemIngameProfile"));
            Wire(respawn, "figurePrefab", Prefab("ListItemFigure"));
            Wire(respawn, "characterProfileListParent", Ui("Character Profiles", respawn.transform, typeof(GridLayoutGroup)).transform);
            Wire(respawn, "itemList", Items<ListItemRank>(Ui("Ranks", respawn.transform).transform, 8));
            Wire(respawn, "thumbnailBackgroundList", RankBackgrounds());
            string[][] respawnPages =
            {
                new[] { "successionRespawnPage", "successionRespawnDescText", "successionRespawnGemButtonText", "successionRespawnAdsButtonText", "successionRespawnSkipButtonText" },
                new[] { "adsRespawnPage", "adsRespawnDescText", "adsRespawnButtonText" },
                new[] { "respawnTicketPurchasePage", "respawnTicketDescText", "vipPassNameText", "freeFor3DaysText", "respawnTicketButtonText", "unlimitedRespawnButtonText" }
            };
            Dictionary<string, string> pageButtons = new Dictionary<string, string>
            {
                { "successionRespawnGemButtonText", "OnGemSuccessionResapwnButtonClicked" }, { "successionRespawnAdsButtonText", "OnAdsSuccessionResapwnButtonClicked" },
                { "successionRespawnSkipButtonText", "OnSkipButtonClicked" }, { "adsRespawnButtonText", "OnAdsRespawnButtonClicked" },
                { "respawnTicketButtonText", "OnPackageButtonClicked" }, { "unlimitedRespawnButtonText", "OnBoosterButtonClicked" },
            };
            ButtonField(respawn, "respawnButton", respawn, "OnRespawnButtonClicked");
            Clickable(respawn.transform, respawn, "OnBackButtonClicked");
            Clickable(respawn.transform, respawn, "OnQuitButtonClicked");
            foreach (string[] page in respawnPages)
            {
                GameObject pageObject = HiddenField(respawn, page[0], respawn.transform);
                for (int i = 1; i < page.Length; i++)
                {
                    string handler;
                    Transform parent = pageButtons.TryGetValue(page[i], out handler) ? Clickable(pageObject.transform, respawn, handler).transform : pageObject.transform;
                    Wire(respawn, page[i], Ui("~" + page[i], parent, typeof(Text)).GetComponent<Text>());
                }
            }

            Transform waitingCanvas = Canvas("Respawn Waiting HUD Canvas", root, false).transform;
            UIViewRespawnWaitingHUD waiting = Ui("UIViewRespawnWaitingHUD", waitingCanvas, typeof(UIViewRespawnWaitingHUD)).GetComponent<UIViewRespawnWaitingHUD>();
            Wire(waiting, "respawnButtonTextList", Items<Text>(ButtonField(waiting, "respawnCountLimitedBack", waiting, "OnRespawnButtonClicked").transform, 1));

            Transform teamCanvas = Canvas("Team Result HUD Canvas", root).transform;
            UIViewTeamResultHUD team = Ui("UIViewTeamResultHUD", teamCanvas, typeof(UIViewTeamResultHUD)).GetComponent<UIViewTeamResultHUD>();
            Clickable(team.transform, team, "QuitIngame");
            Wire(team, "allyPlayerStatList", Items<ListItemPlayerTotalStat>(Ui("Allies", team.transform).transform, 4));
            Wire(team, "enemyPlayerStatList", Items<ListItemPlayerTotalStat>(Ui("Enemies", team.transform).transform, 4));

            Transform floatingCanvas = Canvas("Floating HUD Canvas", root).transform;
            UIViewFloatingHUD floating = Ui("UIViewFloatingHUD", floatingCanvas, typeof(UIViewFloatingHUD)).GetComponent<UIViewFloatingHUD>();
            Wire(floating, "HUDItemHPPrefab", Prefab("FloatingHUDItemHP"));
            Wire(floating, "HUDItemAdditionalHPPrefab", Prefab("FloatingHUDItemAdditionalHP"));
            Wire(floating, "HUDItemLevelPrefab", Prefab("FloatingHUDItemLevel"));
            Wire(floating, "HUDItemNickNamePrefab", Prefab("FloatingHUDItemNickName"));
            Wire(floating, "HUDItemStarPrefab", Prefab("FloatingHUDItemStar"));
            Wire(floating, "HUDItemDamagePrefab", Prefab("FloatingHUDDamage"));
            Wire(floating, "HUDItemCrownPrefab", Prefab("FloatingHUDItemCrown"));

            Transform feedCanvas = Canvas("Feed Canvas", root).transform;
            UIViewFeed feed = Ui("UIViewFeed", feedCanvas, typeof(UIViewFeed)).GetComponent<UIViewFeed>();
            List<ListItemFeed> feedItems = Items<ListItemFeed, ListItemFeedKill>(feed.transform, 4);
            foreach (ListItemFeed item in feedItems)
                Wire(item, "weaponIconList", WeaponIcons());
            Wire(feed, "feedList", feedItems);

            Transform skillCanvas = Canvas("Skill Selection Canvas", root).transform;
            UIViewSkillSelection skills = Ui("UIViewSkillSelection", skillCanvas, typeof(UIViewSkillSelection)).GetComponent<UIViewSkillSelection>();
            Transform panel = Ui("Skill Selection HUD", skills.transform).transform;
            panel.gameObject.SetActive(false);
            Wire(skills, "skillSelectionHUD", panel);
            Wire(skills, "skillIconImageList", Items<Image>(Ui("Icons", panel).transform, 3));
            for (int i = 0; i < 3; i++)
                Clickable(panel, skills, "OnButtonClick", i);
            Wire(skills, "skillBackgroundImageList", Items<Image>(Ui("Backgrounds", panel).transform, 3));
            Wire(skills, "skillLevelTextList", Items<Text>(Ui("Levels", panel).transform, 3));
            Wire(skills, "skillDescTextList", Items<Text>(Ui("Descriptions", panel).transform, 3));
            GameObject description = Ui("Skill Description", skills.transform);
            description.SetActive(false);
            Wire(skills, "skillDescriptionParent", description.transform);
            Wire(skills, "skillDescriptionText", Ui("Description Text", description.transform, typeof(Text)).GetComponent<Text>());
            Wire(skills, "skillBackgroundColorList", new List<Color> { Color.red, Color.blue, Color.green });
        }

        /// <summary>A HUD button that presses the named virtual button of the cross platform input.</summary>
        private static GameObject InputButton(string name, Transform parent, string buttonName)
        {
            GameObject go = Ui(name, parent, typeof(Image), typeof(Button), typeof(MoblieInputToCrossPlatformInput));
            MoblieInputToCrossPlatformInput input = go.GetComponent<MoblieInputToCrossPlatformInput>();
            input.ButtonName = buttonName;
            Wire(input, "buttonUI", go.GetComponent<Button>());
            return go;
        }

        /// <summary>One backdrop per CharacterType, in its order.</summary>
        private static List<Sprite> RankBackgrounds()
        {
            List<Sprite> backgrounds = new List<Sprite>();
            foreach (string rank in Enum.GetNames(typeof(CharacterType)))
                backgrounds.Add(Resources.Load<Sprite>("thumbnail_" + rank.ToLowerInvariant()));
            return backgrounds;
        }

        private static List<Sprite> WeaponIcons()
        {
            List<Sprite> icons = new List<Sprite>();
            foreach (string weapon in new[] { "weapon_rifle", "weapon_sword", "weapon_launcher", "weapon_missile", "weapon_grenade" })
                icons.Add(Resources.Load<Sprite>(weapon));
            return icons;
        }

        /// <summary>count UI children carrying T, as a list.</summary>
        private static List<T> Items<T>(Transform parent, int count) where T : Component
        {
            return Items<T, T>(parent, count);
        }

        private static List<T> Items<T, TMade>(Transform parent, int count) where T : Component where TMade : T
        {
            List<T> list = new List<T>();
            for (int i = 0; i < count; i++)
                list.Add(Ui(typeof(TMade).Name + " " + (i + 1), parent, typeof(TMade)).GetComponent<T>());
            return list;
        }
        #endregion

        #region Maps
        private static void BuildMap(int id)
        {
            Transform map = Make("Map_" + id.ToString("D2"), null).transform;
            GameObject ground = Make("Ground", map, typeof(BoxCollider));
            ground.layer = LayerMask.NameToLayer("Ground");
            BoxCollider box = ground.GetComponent<BoxCollider>();
            box.size = new Vector3(200f, 1f, 200f);
            box.center = new Vector3(0f, -0.5f, 0f);

            Transform points = Make("Spawn Points", map).transform;
            bool teamMap = id != 1;
            for (int i = 0; i < 8; i++)
            {
                float angle = i * Mathf.PI / 4f;
                Vector3 at = new Vector3(Mathf.Cos(angle) * 20f, 0f, Mathf.Sin(angle) * 20f);
                SpawnPoint.SpawnPointType type = !teamMap || i % 4 == 3 ? SpawnPoint.SpawnPointType.CHARACTER_SPAWN_F4A
                    : at.x < 0f ? SpawnPoint.SpawnPointType.CHARACTER_SPAWN_TEAM_1 : SpawnPoint.SpawnPointType.CHARACTER_SPAWN_TEAM_2;
                SpawnPoint point = Add<SpawnPoint>(points, "Spawn Point " + (i + 1));
                point.type = type;
                point.transform.position = at;
                point.transform.rotation = Quaternion.LookRotation(-at);
            }
            if (teamMap)
            {
                for (int i = 0; i < 4; i++)
                {
                    SpawnPoint point = Add<SpawnPoint>(points, "Spawn Point F4A " + (i + 1));
                    point.transform.position = new Vector3(i % 2 == 0 ? 30f : -30f, 0f, i < 2 ? 30f : -30f);
                }
            }

            BeadZone zone = Add<BeadZone>(map, "Bead Zone");
            Wire(zone, "subZoneList", new List<Transform> { Make("Sub Zone 1", zone.transform).transform });
            zone.transform.Find("Sub Zone 1").position = new Vector3(10f, 0f, 10f);
            List<Transform> largePoints = new List<Transform>();
            for (int i = 0; i < 2; i++)
            {
                Transform p = Make("Large Bead Point " + (i + 1), zone.transform).transform;
                p.position = new Vector3(i == 0 ? 15f : -15f, 0f, 0f);
                largePoints.Add(p);
            }
            Wire(zone, "largeBeadSpawnPoints", largePoints);
            Wire(zone, "beadExpPrefab", Prefab("Bead Exp"));
            Wire(zone, "beadHPPrefab", Prefab("Bead HP"));
            Wire(zone, "beadArmorPrefab", Prefab("Bead Armor"));
            Wire(zone, "largeBeadPrefabs", new List<Transform> { Prefab("Bead Large Debris"), Prefab("Bead Large HP"), Prefab("Bead Large Armor"), Prefab("Bead Large Exp"), Prefab("Bead Large Gold") });

            GameObject spring = Make("Springboard", map, typeof(BoxCollider), typeof(Springboard));
            spring.transform.position = new Vector3(0f, 0f, -10f);
            spring.GetComponent<BoxCollider>().isTrigger = true;
            spring.layer = LayerMask.NameToLayer("Ignore Raycast");
            spring.GetComponent<BoxCollider>().size = new Vector3(2f, 0.5f, 2f);
            Wire(spring.GetComponent<Springboard>(), "forceVector", new Vector3(0f, 15f, 5f));
        }
        #endregion

        #region Prefabs
        private static void RegisterHudPrefabs()
        {
            Engine.RegisterPrefab("ListItemIngameProfile", () =>
            {
                GameObject go = Ui("ListItemIngameProfile", null, typeof(ListItemIngameProfile));
                ListItemIngameProfile profile = go.GetComponent<ListItemIngameProfile>();
                Wire(profile, "backgroundColorList", RankBackgrounds());
                ButtonField(profile, "selectButton", profile, "SelectProfile");
                ButtonField(profile, "unLockObject", profile, "UnlockButtonClick");
                return go;
            });
            ItemPrefab<ListItemFigure>();
            ItemPrefab<FloatingHUDItemHP>();
            ItemPrefab<FloatingHUDItemHP>("FloatingHUDItemAdditionalHP");
            ItemPrefab<FloatingHUDItemLevel>();
            ItemPrefab<FloatingHUDItemNickName>();
            ItemPrefab<FloatingHUDItemStar>();
            ItemPrefab<FloatingHUDDamage>();
            ItemPrefab<Image>("FloatingHUDItemCrown");
        }

        /// <summary>A plain effect object: the art is missing, the pool spawns and despawns it.</summary>
        private static void Effect(string name)
        {
            Engine.RegisterPrefab(name, () => Make(name, null));
        }

        private static GameObject Trigger(string name, float radius, params Type[] components)
        {
            GameObject go = Make(name, null, components);
            SphereCollider sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            return go;
        }

        private static void RegisterMatchPrefabs()
        {
            foreach (string effect in new[] { "Effect Hit", "Effect Hit Character", "Effect Muzzle Flash", "Effect Bead", "Effect Dying", "Effect Star Up" })
                Effect(effect);
            Engine.RegisterPrefab("Effect Spawn", () => Make("Effect Spawn", null, typeof(QuickPool.DespawnIn)));

            string[] beads = { "Bead Exp", "Bead HP", "Bead Armor", "Bead Large Armor", "Bead Large HP", "Bead Large Debris", "Bead Large Exp", "Bead Large Gold" };
            BeadType[] beadTypes = { BeadType.EXP, BeadType.HP, BeadType.ARMOR, BeadType.LARGE_ARMOR, BeadType.LARGE_HP, BeadType.LARGE_DEBRIS, BeadType.LARGE_EXP, BeadType.LARGE_GOLD };
            for (int i = 0; i < beads.Length; i++)
            {
                string name = beads[i];
                BeadType type = beadTypes[i];
                Engine.RegisterPrefab(name, () =>
                {
                    GameObject go = Trigger(name, 0.5f, typeof(Bead));
                    go.layer = LayerMask.NameToLayer("Loot");
                    Bead bead = go.GetComponent<Bead>();
                    Wire(bead, "beadType", type);
                    Wire(bead, "isLargeBead", type >= BeadType.LARGE_ARMOR);
                    Wire(bead, "effectList", new List<GameObject> { Prefab("Effect Bead").gameObject, Prefab("Effect Bead").gameObject });
                    Wire(bead, "pillarEffectList", new List<GameObject> { Make("Pillar 1", go.transform), Make("Pillar 2", go.transform) });
                    return go;
                });
            }

            Engine.RegisterPrefab("Drop Item", () =>
            {
                GameObject go = Trigger("Drop Item", 0.75f, typeof(DropItem));
                go.layer = LayerMask.NameToLayer("Loot");
                DropItem item = go.GetComponent<DropItem>();
                Wire(item, "effectList", new List<GameObject> { Prefab("Effect Bead").gameObject, Prefab("Effect Bead").gameObject });
                Wire(item, "pillarEffectList", new List<GameObject> { Make("Pillar 1", go.transform), Make("Pillar 2", go.transform) });
                Make("Skin", go.transform, typeof(SkinApplier));
                return go;
            });

            Projectile<ProjectileRay>("Projectile Ray");
            Projectile<ProjectileMelee>("Projectile Melee");
            Projectile<ProjectileMissile>("Projectile Missile");
            Engine.RegisterPrefab("Projectile Grenade", () =>
            {
                GameObject go = Trigger("Projectile Grenade", 0.2f, typeof(ProjectilePhysics), typeof(Rigidbody), typeof(PhotonView));
                // Comes to rest near where it lands, to burst there when its life ends: about 7.5 m ahead, a jumper bot's stopping distance.
                go.GetComponent<Rigidbody>().drag = 2f;
                Wire(go.GetComponent<ProjectilePhysics>(), "speed", 15f);
                WireHitEffects(go.GetComponent<Projectile>());
                return go;
            });

            Engine.RegisterPrefab("Turret", () =>
            {
                GameObject go = Make("Turret", null, typeof(PhotonView), typeof(PhotonCharacterView), typeof(TurretHealth), typeof(TurretName),
                    typeof(TurretAttackMovement), typeof(CapsuleCollider), typeof(WeaponRay));
                go.layer = LayerMask.NameToLayer("Character");
                Make("Inside", go.transform, typeof(TurretInsideCheck));
                Wire(go.GetComponent<TurretHealth>(), "dieEffectPrefab", Prefab("Effect Dying"));
                Transform head = Make("Head", go.transform).transform;
                Transform gun = Make("Gun", head).transform;
                gun.localPosition = Vector3.up * 0.5f;
                WeaponRay weapon = go.GetComponent<WeaponRay>();
                Wire(weapon, "muzzles", new List<Transform> { Make("Muzzle", gun).transform });
                Wire(weapon, "overrideDirectionByOwner", false);
                Wire(weapon, "ProjectilePrefab", Prefab("Projectile Ray"));
                Wire(weapon, "weaponMuzzleFlashPrefabs", new List<Transform> { Prefab("Effect Muzzle Flash") });
                AudioSource firing = Add<AudioSource>(go.transform, "Firing Sound");
                firing.clip = Resources.Load<AudioClip>("turret_fire");
                Wire(weapon, "firingAudioSource", firing);
                Wire(go.GetComponent<TurretAttackMovement>(), "weapon", weapon);
                Wire(go.GetComponent<TurretAttackMovement>(), "turretHead", head);
                Wire(go.GetComponent<TurretAttackMovement>(), "turretGun", gun);
                return go;
            });
            Engine.RegisterPrefab("Trap", () => Trigger("Trap", 1f, typeof(PhotonView), typeof(Trap)));
            Engine.RegisterPrefab("PoisonZone", () => Trigger("PoisonZone", 3f, typeof(PhotonView), typeof(PoisonZone)));
            Engine.RegisterPrefab("CatBox", () => Trigger("CatBox", 1f, typeof(PhotonView), typeof(CatBox)));

            foreach (string hero in Heroes)
            {
                string name = "skin_" + hero;
                Engine.RegisterPrefab(name, () =>
                {
                    Skin skin = Make(name, null, typeof(Skin)).GetComponent<Skin>();
                    skin.material = Resources.Load<Material>("character_" + hero);
                    skin.ghostAllyMaterial = Resources.Load<Material>("ghost_ally");
                    skin.ghostEnemyMaterial = Resources.Load<Material>("ghost_enemy");
                    return skin.gameObject;
                });
            }
        }

        private static void Projectile<T>(string name) where T : Projectile
        {
            Engine.RegisterPrefab(name, () =>
            {
                GameObject go = Make(name, null, typeof(T));
                WireHitEffects(go.GetComponent<T>());
                return go;
            });
        }

        private static void WireHitEffects(Projectile projectile)
        {
            Wire(projectile, "HitEffectPrefabOnDefault", Prefab("Effect Hit"));
            Wire(projectile, "HitEffectPrefabOnCharacter", Prefab("Effect Hit Character"));
        }
        #endregion

        #region Character
        private static void RegisterCharacter()
        {
            Engine.RegisterPrefab("Character", () =>
            {
                GameObject go = Make("Character", null, typeof(PhotonView), typeof(CharacterState), typeof(CharacterTeam), typeof(CharacterStat),
                    typeof(CharacterName), typeof(CharacterHealth), typeof(Rigidbody), typeof(CapsuleCollider), typeof(CharacterMovement),
                    typeof(CharacterInventory), typeof(NavMeshAgent), typeof(CharacterAI), typeof(CharacterExp), typeof(CharacterScore),
                    typeof(CharacterAim), typeof(CharacterCC), typeof(CharacterSkin), typeof(Animator), typeof(CharacterAnimation),
                    typeof(CharacterControl), typeof(PhotonCharacterView), typeof(PhotonTransformView), typeof(VisibilityChecker));
                go.layer = LayerMask.NameToLayer("Character");
                CapsuleCollider body = go.GetComponent<CapsuleCollider>();
                body.radius = 0.4f;
                body.height = 1.8f;
                body.center = new Vector3(0f, 0.9f, 0f);
                PhotonView view = go.GetComponent<PhotonView>();
                view.ObservedComponents.Add(go.GetComponent<PhotonCharacterView>());

                GameObject head = Make("Head", go.transform, typeof(HeadHitbox), typeof(SphereCollider));
                head.layer = LayerMask.NameToLayer("Hitbox");
                head.transform.localPosition = new Vector3(0f, 1.6f, 0f);
                head.GetComponent<SphereCollider>().radius = 0.25f;
                head.AddComponent<Rigidbody>().isKinematic = true;

                Transform model = Make("Model", go.transform).transform;
                Transform bones = Make("Bone Base", model).transform;
                Make("Muzzle", go.transform, typeof(AdjustRotationWithCharacterAim)).transform.localPosition = new Vector3(0f, 1.4f, 0.5f);
                CharacterInventory inventory = go.GetComponent<CharacterInventory>();
                inventory.rightHand = Make("Right Hand", bones).transform;
                inventory.leftHand = Make("Left Hand", bones).transform;
                go.GetComponent<CharacterSkin>().boneBase = bones;
                Wire(go.GetComponent<CharacterAnimation>(), "characterAnimator", go.GetComponent<Animator>());
                Wire(go.GetComponent<CharacterAnimation>(), "characterTransform", model);
                Wire(go.GetComponent<CharacterAI>(), "navAgent", go.GetComponent<NavMeshAgent>());
                Wire(inventory, "dropItemPrefab", Prefab("Drop Item"));
                Wire(go.GetComponent<CharacterState>(), "spawnEffectPrefab", Prefab("Effect Spawn"));
                Wire(go.GetComponent<CharacterState>(), "dyingEffectPrefab", Prefab("Effect Dying"));
                Wire(go.GetComponent<CharacterExp>(), "starUpEffectPrefab", Prefab("Effect Star Up").gameObject);
                GameObject barrier = Make("Barrier", go.transform, typeof(Barrier), typeof(SphereCollider));
                barrier.layer = LayerMask.NameToLayer("Barrier");
                barrier.transform.localPosition = new Vector3(0f, 0.9f, 0f);
                barrier.GetComponent<SphereCollider>().radius = 1.2f;
                barrier.AddComponent<Rigidbody>().isKinematic = true;
                Wire(barrier.GetComponent<Barrier>(), "ownerHealth", go.GetComponent<CharacterHealth>());
                barrier.SetActive(false);
                Wire(go.GetComponent<CharacterHealth>(), "barrier", barrier.GetComponent<Barrier>());

                Transform passives = Make("Passive Skills", go.transform).transform;
                Wire(inventory, "passiveSkills", passives);
                PassiveSkill<SkillBuff>(passives, "passive_armor_001_soldier", s => s.type = SkillBuffType.BUFF_MAX_ARMOR);
                PassiveSkill<SkillPerk>(passives, "passive_shield_002_knight", s => s.type = SkillPerkType.PERK_SHIELD_PARRYING);
                PassiveSkill<SkillBuff>(passives, "passive_speed_005_jumper", s => s.type = SkillBuffType.BUFF_MOVE_SPEED);
                PassiveSkill<SkillBuff>(passives, "passive_reload_103_coa", s => s.type = SkillBuffType.BUFF_ATTACK_SPEED);
                PassiveSkill<SkillBuff>(passives, "passive_buff_move_speed", s => s.type = SkillBuffType.BUFF_MOVE_SPEED);
                return go;
            });
        }

        private static T PassiveSkill<T>(Transform parent, string id, Action<T> set) where T : Skill
        {
            T skill = Add<T>(parent, id);
            Wire(skill, "skillId", id);
            Wire(skill, "isActiveSkill", false);
            set(skill);
            return skill;
        }

        private static T Weapon<T>(Transform loadout, string id, string animation, CrossHairType crossHair, string projectile) where T : Weapon
        {
            T weapon = Add<T>(loadout, id);
            Wire(weapon, "weaponId", id);
            Wire(weapon, "animationName", animation);
            weapon.crossHairType = crossHair;
            Wire(weapon, "ProjectilePrefab", Prefab(projectile));
            Wire(weapon, "weaponMuzzleFlashPrefabs", new List<Transform> { Prefab("Effect Muzzle Flash") });
            Wire(weapon, "weaponVisual", Make(id + " Visual", loadout).transform);
            AudioSource firing = Add<AudioSource>(weapon.transform, "Firing Sound");
            firing.clip = Resources.Load<AudioClip>(id + "_fire");
            Wire(weapon, "firingAudioSource", firing);
            return weapon;
        }

        /// <summary>A magazine of count rounds (the weapon's default, -1, never runs out).</summary>
        private static T Magazine<T>(T weapon, int count) where T : Weapon
        {
            weapon.AmmoPerMag = count;
            return weapon;
        }

        /// <summary>A grenade's blast: from where it comes to rest, it reaches 3 m, to the 10 m of the weapon's sight.</summary>
        private static WeaponPhysics Blast(WeaponPhysics weapon)
        {
            Wire(weapon, "range", 3f);
            return weapon;
        }

        private static T Active<T>(Loadout loadout, string id, Action<T> set = null) where T : Skill
        {
            T skill = Add<T>(loadout.transform, id);
            Wire(skill, "skillId", id);
            if (set != null)
                set(skill);
            loadout.activeSkillList.Add(skill);
            return skill;
        }

        /// <summary>A placed or worn skill that bots use when the condition holds.</summary>
        private static void OnOff(Loadout loadout, string id, SkillOnOffType type, SkillAIConditionType condition)
        {
            Active<SkillOnOff>(loadout, id, s => Wire(s, "type", type)).aiConditionTarget = condition;
        }

        private static Loadout MakeLoadout(string name)
        {
            return Make(name, null, typeof(Loadout)).GetComponent<Loadout>();
        }

        private static void RegisterLoadouts()
        {
            Engine.RegisterPrefab("loadout_000_default", () =>
            {
                Loadout loadout = MakeLoadout("loadout_000_default");
                loadout.weaponList = new List<Weapon> { Magazine(Weapon<WeaponRay>(loadout.transform, "weapon_rifle", "Rifle", CrossHairType.Default, "Projectile Ray"), 20) };
                loadout.activeSkillList = new List<Skill>();
                return loadout.gameObject;
            });
            Engine.RegisterPrefab("loadout_001_soldier", () =>
            {
                Loadout loadout = MakeLoadout("loadout_001_soldier");
                loadout.weaponList = new List<Weapon> { Magazine(Weapon<WeaponRay>(loadout.transform, "weapon_rifle", "Rifle", CrossHairType.Default, "Projectile Ray"), 20) };
                SkillIndirectAttack grenade = Add<SkillIndirectAttack>(loadout.transform, "active_grenade_001_soldier");
                Wire(grenade, "skillId", "active_grenade_001_soldier");
                grenade.aiConditionTarget = SkillAIConditionType.INVISIBLE_TARGET;
                Wire(grenade, "carriedWeapon", Blast(Weapon<WeaponPhysics>(grenade.transform, "weapon_grenade", "Rifle", CrossHairType.CircleBounceHalfInPanel, "Projectile Grenade")));
                loadout.activeSkillList = new List<Skill> { grenade };
                OnOff(loadout, "active_turret_001_soldier", SkillOnOffType.TURRET, SkillAIConditionType.VISIBLE_TARGET);
                OnOff(loadout, "active_trap_001_soldier", SkillOnOffType.TRAP, SkillAIConditionType.NEAR_TARGET);
                OnOff(loadout, "active_poison_001_soldier", SkillOnOffType.POISON_ZONE, SkillAIConditionType.LOWER_HP);
                OnOff(loadout, "active_catbox_001_soldier", SkillOnOffType.CAT_BOX, SkillAIConditionType.LOWER_ADDITIONAL_HP);
                return loadout.gameObject;
            });
            Engine.RegisterPrefab("loadout_002_knight", () =>
            {
                Loadout loadout = MakeLoadout("loadout_002_knight");
                WeaponMelee sword = Weapon<WeaponMelee>(loadout.transform, "weapon_sword", "Sword", CrossHairType.WhiteDotDefault, "Projectile Melee");
                // Reaches as far as the knight's auto fire swings (its 4 m sight).
                Wire(sword, "range", 4f);
                Wire(sword, "ammoUsePerAttack", 0);
                loadout.weaponList = new List<Weapon> { sword };
                SkillMotion dash = Add<SkillMotion>(loadout.transform, "active_dash_002_knight");
                Wire(dash, "skillId", "active_dash_002_knight");
                Wire(dash, "type", SkillMotionType.DASH);
                dash.aiConditionTarget = SkillAIConditionType.NEAR_TARGET;
                loadout.activeSkillList = new List<Skill> { dash };
                OnOff(loadout, "active_barrier_002_knight", SkillOnOffType.BARRIER, SkillAIConditionType.VISIBLE_TARGET);
                Active<SkillCharge>(loadout, "active_charge_002_knight", s => Wire(s, "type", SkillChargeType.HP)).aiConditionTarget = SkillAIConditionType.LOWER_HP;
                Active<SkillBuff>(loadout, "active_buff_002_knight", s => s.type = SkillBuffType.BUFF_ATTACK_DAMAGE).aiConditionTarget = SkillAIConditionType.NEAR_TARGET;
                return loadout.gameObject;
            });
            Engine.RegisterPrefab("loadout_005_jumper", () =>
            {
                Loadout loadout = MakeLoadout("loadout_005_jumper");
                loadout.weaponList = new List<Weapon> { Blast(Magazine(Weapon<WeaponPhysics>(loadout.transform, "weapon_launcher", "Rifle", CrossHairType.CircleBounceHalfInPanel, "Projectile Grenade"), 6)) };
                SkillMotion jump = Add<SkillMotion>(loadout.transform, "active_jump_005_jumper");
                Wire(jump, "skillId", "active_jump_005_jumper");
                Wire(jump, "type", SkillMotionType.SOAR);
                jump.aiConditionTarget = SkillAIConditionType.LOWER_HP;
                loadout.activeSkillList = new List<Skill> { jump };
                Active<SkillMotion>(loadout, "active_downsight_005_jumper", s => Wire(s, "type", SkillMotionType.DOWNSIGHT));
                return loadout.gameObject;
            });
            Engine.RegisterPrefab("loadout_103_coa", () =>
            {
                Loadout loadout = MakeLoadout("loadout_103_coa");
                WeaponMissile missiles = Magazine(Weapon<WeaponMissile>(loadout.transform, "weapon_missile", "Rifle", CrossHairType.ArcsExpandCenter, "Projectile Missile"), 6);
                // The blast reaches as far as a missile bursts from its target (its autoExplosionDistance).
                Wire(missiles, "range", 3f);
                loadout.weaponList = new List<Weapon> { missiles,
                    Magazine(Weapon<WeaponRay>(loadout.transform, "weapon_rifle", "Rifle", CrossHairType.Default, "Projectile Ray"), 20) };
                SkillDirectAttack missile = Add<SkillDirectAttack>(loadout.transform, "active_missile_103_coa");
                Wire(missile, "skillId", "active_missile_103_coa");
                missile.aiConditionTarget = SkillAIConditionType.VISIBLE_TARGET;
                loadout.activeSkillList = new List<Skill> { missile };
                Active<SkillMotion>(loadout, "active_swap_103_coa", s => Wire(s, "type", SkillMotionType.SWAP_WEAPON));
                return loadout.gameObject;
            });
        }
        #endregion
    }
}
