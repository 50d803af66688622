// Builds the scenes the game loads by name (Boot, Game, Transition) from the game's own classes, as
// the Unity player would load them from scene files, and wires the UI handlers a scene would wire.
// Serialized fields left unset are filled the way the scene files would fill them: configs from
// Resources/Configs, prefabs (built once, with the components their code looks up), references to the
// other objects of the scene, and blank placeholder children named after the field.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Scenes builds each scene from code. Builders registered with EngineHost create root objects. Add
/// attaches components and queues the game's own ones. Drain fills their unset serialized fields
/// through One and Many. OnLoaded then wires button handlers once Game is loaded. The prefab cache,
/// the fill queue and the root list are static and shared by every build.
/// </summary>
public static class Scenes
{
    // The objects of the Game scene, in the order they wake up (the skill lab's listeners before the
    // towers, whose Awake may unlock it).
    static readonly Type[] GameObjects =
    {
        typeof(ProfileManager), typeof(SoundMgr), typeof(MusicController), typeof(PrestigeManager), typeof(SkillLabManager),
        typeof(CommanderLevelManager), typeof(StatisticsManager), typeof(GameManager), typeof(SpawnManager), typeof(MissionManager),
        typeof(PoolManager), typeof(UISkillLabBtn), typeof(UIMainMenuNotification), typeof(UISkillLabNotification), typeof(TowerManager),
        typeof(TapManager), typeof(CarePackageManager), typeof(ActionPhaseAdsManager),
        typeof(IapManager), typeof(CromManager), typeof(CrmPopUpsManager), typeof(RateGameManager), typeof(NewVersionUtils),
        typeof(PushNotificationMgr), typeof(LoadingManager), typeof(TutoManager), typeof(AutoPlayManager), typeof(DangerZone),
        typeof(GlobalVFX), typeof(CoinVFX), typeof(DebugConsoleView), typeof(LoadingScreen), typeof(FakeAdsView),
        typeof(UITopBar), typeof(UIWavePanel), typeof(UIWaveInfo), typeof(UITapCounter), typeof(UIMainMenu), typeof(UIMainMenuMission),
        typeof(UIPrestigeNotification), typeof(MedalAutoChange),
        typeof(UIRewardController), typeof(UIActionPhaseAdsController), typeof(PopupManager), typeof(UISettingsBtn),
        typeof(UISettingsPopup), typeof(CreditsLoader), typeof(UIStatisticsPopup), typeof(UIPrestigePopup), typeof(RankUpPopup),
        typeof(UITimeWrapPopup), typeof(UIRevivePopup), typeof(MissionPopup), typeof(MissionTutorial), typeof(PrestigeTutorial),
        typeof(SkillLabMenu), typeof(UIQuitPopup), typeof(MenuAgeGate), typeof(ConsentPopUp),
        typeof(RateGamePopup), typeof(UINoAdsBtn), typeof(UIRestoreTransactionBtn), typeof(UINoAdsPopup), typeof(UINoInternetPopup),
        typeof(UIPanelAdPlaceholder), typeof(UITutoStep1Container), typeof(UITutoStep8Container),
    };

    // "Class.Method [control]": a Button (a Toggle for a bool handler) named after the method, or the
    // control the field names, or the control on the object itself; "Close" hides the panel it sits in,
    // and "!panel" hides the panel after the call; "object/Class.Method" wires it on that object only.
    static readonly string[] Handlers =
    {
        "Tower.OnFirstBuy panelFirstBuy", "UISelectableSkillBtn.OnBtnClicked btn", "UIMainMenu.Show btnMainMenu", "UIMainMenu.Hide btnClose",
        "UISettingsBtn.OpenSettings", "UISettingsPopup.OnBtnSoundClicked btnSound", "UISettingsPopup.OnBtnMusicClicked btnMusic",
        "UISettingsPopup.OnBtnAboutClicked btnAbout", "UISettingsPopup.Close content", "UILanguageBtn.SetLanguage",
        "CreditsLoader.OnHide !Display", "UIStatisticsPopup.Show", "UIStatisticsPopup.Close panel",
        "UIPrestigePopup.ShowComfirmation", "UIPrestigePopup.OnConfirm btnConfirm", "UIPrestigePopup.Close panelConfirm",
        "RankUpPopup.OnExitRankedPopup !Panel", "UITimeWrapPopup.OnConfirmWatchAd btnConfirmNormal",
        "UITimeWrapPopup.OnRemovedAdConfirmation btnConfirmRemovedAds", "UITimeWrapPopup.OnSkip panelConfirm",
        "UIRevivePopup.OnReviveBtnClicked btnReviveNormal", "UIRevivePopup.OnReviveRemovedAdsBtnClicked btnReviveRemovedAds",
        "UIRevivePopup.CloseWithoutAd panelConfirm", "UIIdleRewardPopup.OnOkBtnClicked",
        "UIIdleRewardPopup.OnWatchAdBtnClicked btnDoubleEarningNormal", "UIIdleRewardPopup.OnBtnComfirmRemovedAdsClicked btnDoubleEarningRemovedAds",
        "UIApRewardPopup.OnOkBtnClicked", "UIApRewardPopup.OnWatchAdBtnClicked btnDoubleReward", "UIBossRewardPopup.OnOkBtnClicked",
        "UIBossRewardPopup.OnWatchAdBtnClicked btnDoubleReward", "UIMissionRewardPopup.OnOkBtnClicked", "UIBannerRewardPopup.OnOkBtnClicked",
        "UIActionPhaseAdsController.OnGiftBtnClicked giftButton", "UIBoosterAdBtn.OnBoosterBtnClicked button", "UIMainMenuMission.OnClick titlePanel",
        "MissionPopup.Close panel", "SkillLabMenu.OpenSkillLab UISkillLabBtn.button", "SkillLabMenu.Close Panel",
        "UIMainMenuNotification.TurnOffSkillLabNoti UISkillLabBtn.button", "UISkillLabNotification.TurnOffIcon UISkillLabBtn.button",
        "SkillLabUpgradeButton.OnUpgradeBtnClicked btnUpgrade", "UILeaderboardBtn.OnClicked button", "UIMoreGameBtn.OnClick",
        "UINoAdsBtn.Buy", "UIRestoreTransactionBtn.RestoreTransaction", "UINoAdsPopup.OnClose content", "UINoInternetPopup.OnClose panel",
        "UIQuitPopup.OnQuitBtnClicked panel", "UIQuitPopup.Close panel", "PopUpControl.OnYesClick Display", "popupQuestion/PopUpControl.OnNoClick Display",
        "RateGamePopup.OnOKPressed Display", "RateGamePopup.OnDeniedPressed Display", "ConsentPopUp.Accept Display",
        "ConsentPopUp.PP Display", "ConsentPopUp.TOS Display", "ConsentPopUp.EULA Display", "MenuAgeGate.OnAcceptPressed buttonAccept",
        "MenuAgeGate.OnPolicyPressed display", "MenuAgeGate.OnTermOfUsePressed display", "MenuAgeGate.OnAgreementPressed display",
        "MenuAgeGate.OnQuitPressed underAge", "FakeAdsView.OnCloseAds _display",
    };

    // The parts of a view (its fields, or objects of the scene) that sit in the panel its code shows and hides. The mission
    // strip's panels sit in the main menu while the strip wakes with the scene, as its Start would clear a countdown shown before it.
    static readonly (Type view, string panel, string[] parts)[] InPanels =
    {
        (typeof(UIWavePanel), "panelNormal", new[] { "txtCurrentWave", "txtNextWave", "imgHolder" }), (typeof(UIWavePanel), "panelBoss", new[] { "txtBossWave" }),
        (typeof(UIMainMenuMission), "activePanel", new[] { "missionDesc", "missionProgress", "missionRewardAmount" }),
        (typeof(UIMainMenuMission), "coolDownPanel", new[] { "missionCoolDown" }),
        (typeof(UIMainMenu), "Display", new[] { "btnMoreGame", "boosterAdBtn", "titlePanel", "activePanel", "coolDownPanel" }),
        (typeof(UIIdleRewardPopup), "panelWaveProgress", new[] { "txtWaveProgress" }),
        (typeof(UIIdleRewardPopup), "btnDoubleEarningNormal", new[] { "txtDoubleEarning", "txtWatchAd", "imgAd" }),
        (typeof(UIActionPhaseAdsController), "giftButton", new[] { "adIcon" }),
        (typeof(DebugConsoleView), "consoleContainer", new[] { "consoleText", "inputField", "sendButton", "clearConsoleButton", "listCmdButton" }),
        (typeof(DebugConsoleView), "buttonsCmdContainer", new[] { "closeCmdButton" }),
    };

    // Prefab fields whose code looks up a particular component; any other prefab is a self-removing effect.
    static readonly Dictionary<string, Type> PrefabKinds = new Dictionary<string, Type>
    {
        ["prefabEnemyNormal"] = typeof(Enemy), ["prefabBossSimple"] = typeof(BossSimple), ["prefabBossArmy"] = typeof(BossArmy),
        ["prefabBossCloned"] = typeof(BossCloned), ["prefabBossClonedFake"] = typeof(BossClonedFake), ["prefabBossBoom"] = typeof(BossBoom),
        ["prefabBossHealed"] = typeof(BossHealed), ["prefabBomb"] = typeof(BossBoomBomb), ["prefabHealer"] = typeof(BossHealedHealer),
        ["prefabItem"] = typeof(CarePackageItem), ["prefabRocket"] = typeof(TapRocket), ["prefabExplosion"] = typeof(TapRocketExplosion),
        ["prefabNormalBullets"] = typeof(Bullet), ["prefabBurstBullet"] = typeof(Bullet), ["prefabCriticalBullet"] = typeof(Bullet),
        ["prefabBullet"] = typeof(Bullet), ["prefabBurstRocketVfx"] = typeof(BurstRocketExplosion), ["prefabVfxCpExplosion"] = typeof(CpExplosionVFX),
        ["prefabVfxCpFreeze"] = typeof(CpFreezeVFX), ["prefabShockwave"] = typeof(ShockwaveExplosion), ["prefabElectricWave"] = typeof(ElectricExplosion),
        ["prefabMine"] = typeof(MineTrap), ["prefabMineExplosion"] = typeof(MineTrapExplosion), ["prefabDamageField"] = typeof(DamageField),
        ["prefabReload"] = typeof(ReloadSkill), ["prefabReleasedCoin"] = typeof(ReleasedCoin), ["sfxPrefab"] = typeof(AudioSourceController),
        ["missionPopupItem"] = typeof(UIMissionPopupItem),
    };

    /// <summary>
    /// ScriptableObject types kept outside the default "Configs/" plus type name path. One uses
    /// this entry when present; for example, a SoundDefine.SFXDefine field loads
    /// "Audios/SFXDatabase".
    /// </summary>
    static readonly Dictionary<Type, string> AssetPaths = new Dictionary<Type, string>
    {
        [typeof(SoundDefine.SFXDefine)] = "Audios/SFXDatabase", [typeof(LocalPushNotificationData)] = "PushNotification/LocalPushNotificationData",
    };

    /// <summary>
    /// Prefabs keyed by field name, so every field of that name across the scene gets the same
    /// object. Entries that have since been destroyed are rebuilt by Prefab. BuildGame also makes
    /// one Pool per key that starts with "prefab".
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Components queued by Add and not yet filled. Filling one can enqueue more, because One and
    /// Many create objects through Add.
    /// </summary>
    static readonly Queue<Component> unfilled = new Queue<Component>();
    /// <summary>
    /// Roots of the scenes built so far, searched by Find, One and Wire. BuildGame clears it, so a
    /// Game build sees only its own roots.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>Registers the scene builders, loads Boot and starts what the scenes start.</summary>
    public static void Start()
    {
        EngineHost.RegisterScene("Boot", () => Root("SplashScreen", typeof(SplashScreen)));
        EngineHost.RegisterScene("Transition", () => Root("TransitionScreen", typeof(TransitionScreen)));
        EngineHost.RegisterScene("Game", BuildGame);
        // Removing before adding means a second call to Start still registers OnLoaded once, so no
        // handler is wired twice.
        SceneManager.sceneLoaded -= OnLoaded;
        SceneManager.sceneLoaded += OnLoaded;
        // Boot is loaded first, and one engine step follows before Start returns to the command
        // loop.
        SceneManager.LoadScene("Boot");
        EngineHost.Step();
    }

    static void OnLoaded(Scene scene, LoadSceneMode mode)
    {
        // For Boot, a type is looked up by name in the game's assembly. Its Boot method is then
        // invoked on the value of the static Instance property declared on its base type, with
        // 0.05f as the only argument.
        if (scene.name == "Boot")
        {
            Type app = typeof(GameManager).Assembly.GetType("GartaNix.LoopAppUnity");
            app.GetMethod("Boot").Invoke(app.BaseType.GetProperty("Instance").GetValue(null), new object[] { 0.05f });
        }
        // Only the Game scene has handlers to wire, so Boot and Transition stop here.
        if (scene.name != "Game")
        {
            return;
        }
        // The component list is taken with ToList before wiring, because Wire adds children and
        // components while the loop runs. Inactive children are included, and roots destroyed
        // since the build are skipped.
        foreach (Component c in roots.Where(r => r != null).SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList())
        {
            // A handler matches on the class name alone, or on "object/Class." when prefixed.
            // "popupQuestion/PopUpControl.OnNoClick Display" wires only a PopUpControl whose
            // object is named popupQuestion. "PopUpControl.OnYesClick Display" wires every
            // PopUpControl.
            foreach (string h in Handlers.Where(h => h.StartsWith(c.GetType().Name + ".") || h.StartsWith(c.name + "/" + c.GetType().Name + ".")))
            {
                // Splitting on spaces and dots: "UIMainMenu.Hide btnClose" becomes [UIMainMenu,
                // Hide, btnClose]. "SkillLabMenu.OpenSkillLab UISkillLabBtn.button" becomes four
                // parts, which Wire reads as a field of another class. An object prefix stays
                // inside the first part.
                Wire(c, h.Split(' ', '.'));
            }
        }
        // Runs after every handler is wired, on the GameManager singleton.
        GameManager.Instance.InitCheats();
    }

    static void BuildGame()
    {
        roots.Clear();
        // The camera sits 10 units in front of the z = 0 plane, where towers, waypoints and the
        // spawn point are placed.
        GameObject cam = Root("Main Camera", typeof(Camera), typeof(CameraScreenShaker));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
        Root("EventSystem", typeof(EventSystem));
        // Roots are created in GameObjects order. Fields are filled only at Drain, so a field can
        // still resolve to a root created later in this loop.
        foreach (Type t in GameObjects)
        {
            Root(t.Name, t);
        }
        GameObject towers = Find<TowerManager>().gameObject;
        // Four towers at x = (i - 1.5) * 1.3, that is -1.95, -0.65, 0.65 and 1.95, each at y -4.
        for (int i = 0; i < 4; i++)
        {
            Tower(Child(towers, "Tower" + i), (i - 1.5f) * 1.3f);
        }
        GameObject cp = Find<CarePackageManager>().gameObject;
        // Two ways of three waypoints each. Way 0 runs (-2.5, 1.5), (0, 2.5), (2.5, 1.5), and way
        // 1 runs the same points mirrored in x.
        for (int w = 0; w < 2; w++)
        {
            GameObject way = Child(cp, "Way" + w);
            Add(way, typeof(Way));
            for (int p = 0; p < 3; p++)
            {
                Add(Child(way, "Waypoint" + p), typeof(Waypoint)).transform.position = new Vector3((p - 1) * (w == 0 ? 2.5f : -2.5f), p == 1 ? 2.5f : 1.5f, 0f);
            }
        }
        // This first drain fills everything created so far. The reads below depend on it, for
        // example the music controller's source and clip and the settings popup's content.
        Drain();
        // The music source plays the normal song from the start, and the sound manager fades that source.
        AudioSource music = (AudioSource)Get(Find<MusicController>(), "InGameMusic");
        // normalSong was filled by One as a new AudioClip named after the field.
        music.clip = (AudioClip)Get(Find<MusicController>(), "normalSong");
        music.loop = true;
        Set(Find<SoundMgr>(), "m_IGMusicController", music);
        GameObject content = (GameObject)Get(Find<UISettingsPopup>(), "content");
        // One child per Language value, each a UILanguageBtn whose Toggle (added by Shape) joins
        // one group, so that only one language is on at a time.
        ToggleGroup languages = (ToggleGroup)Add(content, typeof(ToggleGroup));
        foreach (Language language in Enum.GetValues(typeof(Language)))
        {
            Set(Add(Child(content, language.ToString()), typeof(UILanguageBtn)), "language", language).GetComponent<Toggle>().group = languages;
        }
        // Views the scene holds hidden until their code shows them, and the parts that sit in the panels their views switch.
        ((GameObject)Get(Find<MenuAgeGate>(), "underAge")).SetActive(false);
        ((Component)Get(Find<UIMainMenu>(), "btnClose")).gameObject.SetActive(false);
        ((Component)Get(Find<UISkillLabNotification>(), "image")).gameObject.SetActive(false);
        // Each InPanels entry takes the first component of that view type among the roots. Each
        // part is the view's field of that name or, failing that, the scene object of that name.
        // It is moved under the panel with its local position kept. First throws when a view or
        // part is absent, so every listed name must exist.
        foreach ((Type view, string panel, string[] parts) in InPanels)
        {
            Component c = roots.SelectMany(Comps).First(view.IsInstanceOfType);
            foreach (string part in parts)
            {
                Part(Fields(view).Any(f => f.Name == part) ? Get(c, part) : roots.SelectMany(Comps).First(k => k.name == part)).SetParent(Part(Get(c, panel)), false);
            }
        }
        // The credits container holds its fixed first row; CreditsLoader clears the rows after it.
        Child(((Component)Get(Find<CreditsLoader>(), "container")).gameObject, "Row");
        // One Pool per cached "prefab" key, for example "Pool prefabEnemyNormal". Its prefab field
        // is set here, so Fill leaves that field alone.
        GameObject pools = Find<PoolManager>().gameObject;
        foreach (KeyValuePair<string, GameObject> p in prefabs.Where(p => p.Key.StartsWith("prefab")))
        {
            Set(Add(Child(pools, "Pool " + p.Key), typeof(Pool)), "prefab", p.Value);
        }
        // The second drain fills the Pools and every component added since the first drain, such
        // as the language buttons.
        Drain();
    }

    static void Tower(GameObject tower, float x)
    {
        // Towers stand at y -4, below the spawn point at y 4.
        tower.transform.position = new Vector3(x, -4f, 0f);
        Add(tower, typeof(Tower));
        GameObject panel = Child(tower, "panelUpgrade");
        Add(panel, typeof(UIUpgradePanel));
        // Two upgrade buttons typed DAMAGE and SPEED. Set runs before the drain, so Fill keeps
        // these types.
        Set(Add(Child(panel, "btnDamage"), typeof(UITowerUpgradeBtn)), "type", UITowerUpgradeBtn.UpgradeType.DAMAGE);
        Set(Add(Child(panel, "btnSpeed"), typeof(UITowerUpgradeBtn)), "type", UITowerUpgradeBtn.UpgradeType.SPEED);
        Add(Child(tower, "tower_skill_btn"), typeof(UISkillBtn));
        // The skill selection panel starts inactive, with one button per SkillType from LASER up
        // to but excluding COUNT.
        GameObject selection = Child(tower, "panelSkillSelection", false);
        Add(selection, typeof(UISkillSelectionPanel));
        for (SkillType s = SkillType.LASER; s < SkillType.COUNT; s++)
        {
            Set(Add(Child(selection, s.ToString()), typeof(UISelectableSkillBtn)), "type", s);
        }
        // The laser and both allies start inactive.
        Add(Child(tower, "laser", false), typeof(Laser));
        GameObject[] allies = { Child(tower, "ally0", false), Child(tower, "ally1", false) };
        // TowerSkillController is already present here, because Shape added it when Tower was
        // added. Setting allies now keeps Fill from creating other objects for that field.
        Set(tower.GetComponent<TowerSkillController>(), "allies", allies);
        Array.ForEach(allies, ally => Add(ally, typeof(MiniTower)));
    }

    // The parts a component's own code looks up with GetComponent, and the values a scene file gives.
    static void Shape(Component c)
    {
        // Add calls Shape on every new component, the engine's own included. Component types not
        // listed here get nothing. Adds made inside Shape go through Add again, which returns a
        // component that is already there.
        GameObject go = c.gameObject;
        switch (c)
        {
            case Enemy _:
                // Enemies get the tag and the layer named by TagsManager's constants.
                go.tag = TagsManager.ENEMY_TAG;
                go.layer = LayerMask.NameToLayer(TagsManager.ENEMY_MASK);
                Add(go, typeof(CircleCollider2D));
                break;
            case Bullet _:
                // Bullets get a trigger circle of radius 0.1 and speed 15; they are bounded by
                // maxX 4 and maxY 6.
                Circle(go, 0.1f);
                Set(c, "speed", 15f);
                Set(c, "maxX", 4f);
                Set(c, "maxY", 6f);
                break;
            case TapRocketExplosion _: case MineTrapExplosion _: case BurstRocketExplosion _:
                Circle(go, 1f);
                break;
            case CpExplosionVFX _:
                Circle(go, 3f);
                break;
            case ShockwaveExplosion _: case ElectricExplosion _: case CpFreezeVFX _:
                // The tall 6 by 12 box is centred on the effect's object.
                Box(go, new Vector2(6f, 12f), Vector2.zero);
                break;
            case DamageField _:
                Box(go, new Vector2(6f, 4f), Vector2.zero);
                break;
            case Laser _:
                // With size 0.6 by 10 and offset (0, 5), the laser's box covers 0 to 10 above its
                // object.
                Box(go, new Vector2(0.6f, 10f), new Vector2(0f, 5f));
                break;
            case SpawnManager _:
                go.transform.position = new Vector3(0f, 4f, 0f);
                break;
            case DangerZone _:
                // Centre y = -3 + 4 = 1 and half height 4, so the danger zone's box covers y -3 to
                // 5 in world space.
                go.transform.position = new Vector3(0f, -3f, 0f);
                Add(go, typeof(Animator));
                Box(go, new Vector2(6f, 8f), new Vector2(0f, 4f));
                break;
            case Tower _:
                Add(go, typeof(TowerSkillController));
                Add(go, typeof(TowerVFX));
                break;
            case UIWaveInfo _:
                Add(go, typeof(Animator));
                break;
            case MedalAutoChange _:
                Add(go, typeof(Image));
                break;
            case UILanguageBtn _:
                Add(go, typeof(Toggle));
                break;
            case UINoAdsBtn _: case UIRestoreTransactionBtn _: case UITowerUpgradeBtn _:
                Add(go, typeof(Button));
                break;
            case UISelectableSkillBtn _:
                Add(go, typeof(Image));
                Add(go, typeof(Button));
                break;
            case AudioSourceController _:
                Add(go, typeof(AudioSource));
                break;
            case ScrollRect s:
                // A ScrollRect gets a child Scrollbar as its vertical scrollbar.
                s.verticalScrollbar = (Scrollbar)Add(Child(go, "Scrollbar"), typeof(Scrollbar));
                break;
            case DebugConsoleView _:
                // The container is created ahead of Fill. Fill's name lookup then finds it for the
                // buttonsCmdContainer field instead of making another.
                Child(Child(go, "buttonsCmdContainer"), "buttonsCmdParent");
                break;
            case PrestigeTutorial _:
                // The tutorial display child starts inactive.
                Child(go, "tutorialDisplay", false);
                break;
            case UIIdleRewardPopup _: case UIApRewardPopup _: case UIBossRewardPopup _: case UIMissionRewardPopup _: case UIBannerRewardPopup _:
                // Reward popups are deactivated as soon as they are added.
                go.SetActive(false);
                break;
        }
    }

    static GameObject Prefab(string name, Type type)
    {
        // A cached prefab is reused only while it is still alive; a destroyed one fails the `&& p`
        // check and is rebuilt.
        if (prefabs.TryGetValue(name, out GameObject p) && p)
        {
            return p;
        }
        p = prefabs[name] = EngineHost.CreatePrefab(name);
        // The kind is chosen from PrefabKinds, then from the field's own component type, then
        // ParticleSystem for a plain GameObject field. "prefabEnemyNormal" gets Enemy. An unlisted
        // GameObject field such as "prefabX" gets a ParticleSystem plus AutoKillObject.
        Type kind = PrefabKinds.GetValueOrDefault(name) ?? (type != typeof(GameObject) ? type : typeof(ParticleSystem));
        Add(p, kind);
        if (kind == typeof(ParticleSystem) && name.StartsWith("prefab"))
        {
            Add(p, typeof(AutoKillObject));
        }
        // The prefix is 18 characters long, so "vfx_tower_upgrade_x" gets a child "Textx" with its
        // own ParticleSystem.
        if (name.StartsWith("vfx_tower_upgrade_"))
        {
            Add(Child(p, "Text" + name.Substring(18)), typeof(ParticleSystem));
        }
        // A Button prefab gets a child Text for its label.
        if (kind == typeof(Button))
        {
            Add(Child(p, "Text"), typeof(Text));
        }
        return p;
    }

    static void Drain()
    {
        // The loop runs until the queue is empty, including components enqueued while filling
        // others.
        while (unfilled.Count > 0)
        {
            Fill(unfilled.Dequeue());
        }
    }

    // Gives every unset serialized field of a game component the value a scene file would give it.
    static void Fill(Component c)
    {
        // Components destroyed since they were queued are skipped.
        if (!c)
        {
            return;
        }
        List<FieldInfo> fields = Fields(c.GetType()).ToList();
        foreach (FieldInfo f in fields)
        {
            object value = f.GetValue(c);
            // Unity objects count as set only while alive, and other references when non-null.
            // Value-type fields are boxed and never null, so numbers, enums and structs are never
            // touched.
            if (value is Object o ? (bool)o : value != null)
            {
                continue;
            }
            // A field is single when no other field of the component shares its type. That lets
            // One take the component on the owner itself; fields sharing a type each resolve by
            // name instead.
            bool single = fields.Count(g => g.FieldType == f.FieldType) == 1;
            // Fields are set in declaration order. One's parent lookup reads the owner's fields,
            // so fields filled earlier in this loop already count.
            value = f.FieldType.IsArray || IsList(f.FieldType) ? Many(c, f) : One(c, f.FieldType, f.Name, single);
            if (value != null)
            {
                f.SetValue(c, value);
            }
        }
    }

    static object One(Component owner, Type type, string name, bool single)
    {
        GameObject go = owner.gameObject;
        Transform u = go.transform;
        // The walk climbs to the nearest object holding a Tower, if any. Fields inside a tower
        // then resolve within that tower rather than in another one.
        while (u && !Own(u.gameObject, typeof(Tower)))
        {
            u = u.parent;
        }
        GameObject unit = u ? u.gameObject : go;
        // inPrefab is true when the hierarchy's root is a cached prefab. game is true for types
        // outside UnityEngine.Object's assembly.
        bool inPrefab = prefabs.ContainsValue(go.transform.root.gameObject), game = type.Assembly != typeof(Object).Assembly;
        if (type == typeof(string))
        {
            return string.Empty;
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type))
        {
            // The generic Resources.Load<T> is called through reflection, using AssetPaths or
            // "Configs/" plus the type name. A null result leaves the field unset.
            object asset = typeof(Resources).GetMethods().First(m => m.Name == "Load" && m.IsGenericMethod).MakeGenericMethod(type)
                .Invoke(null, new object[] { AssetPaths.GetValueOrDefault(type) ?? "Configs/" + type.Name });
            return asset;
        }
        if (!typeof(Object).IsAssignableFrom(type))
        {
            // Only a non-abstract, non-generic class with a parameterless constructor of any
            // visibility is created. Anything else stays null.
            bool plain = type.IsClass && !type.IsAbstract && !type.IsGenericType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
            return plain ? Activator.CreateInstance(type, true) : null;
        }
        if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
        {
            // Unity assets that are neither components nor GameObjects are created new and named
            // after the field.
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
        // Fields whose names mark them as prefabs share the cached prefab. A component-typed field
        // gets that type's component on the prefab root, which is null when the prefab is of
        // another kind.
        if (name.Contains("prefab", StringComparison.OrdinalIgnoreCase) || name.StartsWith("vfx_") || name == "speaker" || name == "missionPopupItem")
        {
            GameObject p = Prefab(name, type);
            return type == typeof(GameObject) ? p : (object)Own(p, type);
        }
        // New children go under the owner's first GameObject field named display, panel, content
        // or panelconfirm, ignoring case and underscores ("_display" matches). Otherwise they go
        // under the owner's own object.
        GameObject parent = Fields(owner.GetType()).Select(f => f.GetValue(owner) as GameObject)
            .FirstOrDefault(d => d && new[] { "display", "panel", "content", "panelconfirm" }.Contains(d.name.Trim('_').ToLowerInvariant())) ?? go;
        if (type == typeof(GameObject) || type == typeof(Transform))
        {
            GameObject named = Comps(unit).Select(k => k.gameObject).FirstOrDefault(k => k.name == name);
            string n = name.ToLowerInvariant();
            // A named object is reused when found, or else created. New ones start inactive when
            // the name contains display, panel, content or tuto, or is giftbutton, except inside
            // prefabs. So "panelConfirm" starts hidden and "imgHolder" starts shown.
            named ??= Child(parent, name, inPrefab || !(n.Contains("display") || n.Contains("panel") || n.Contains("content") || n.Contains("tuto") || n == "giftbutton"));
            return type == typeof(GameObject) ? named : named.transform;
        }
        // The search goes by name first: the whole unit for game types, or the owner's own subtree
        // for others.
        Component found = Comps(game ? unit : go).FirstOrDefault(k => k.name == name && type.IsInstanceOfType(k));
        found ??= single ? Own(go, type) : null;
        // Game types then look for a matching component on each ancestor in turn.
        for (Transform t = go.transform.parent; game && !found && t; t = t.parent)
        {
            found = Own(t.gameObject, type);
        }
        if (!found && game && single)
        {
            // As a last step for a single game type, any match in the unit is taken. Outside
            // prefabs the first match among all roots is taken, which is how manager references
            // reach the scene's root singletons.
            found = Comps(unit).FirstOrDefault(type.IsInstanceOfType) ?? (inPrefab ? null : roots.SelectMany(Comps).FirstOrDefault(type.IsInstanceOfType));
        }
        // Otherwise the field gets a new child named after it. Game types inside a prefab stay
        // null instead, so prefabs gain no such children.
        return found ? found : game && inPrefab ? null : Add(Child(parent, name), type);
    }

    static object Many(Component owner, FieldInfo f)
    {
        Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
        List<object> items = new List<object>();
        if (typeof(Component).IsAssignableFrom(e))
        {
            // Component elements are all matching components in the owner's subtree, the owner
            // excluded.
            items.AddRange(Comps(owner.gameObject).Where(k => e.IsInstanceOfType(k) && k != owner));
            if (items.Count == 0 && e.Assembly == typeof(Object).Assembly)
            {
                // When there are none, types from UnityEngine.Object's assembly get three new ones
                // named field0 to field2. Game types get an empty collection.
                items.AddRange(Enumerable.Range(0, 3).Select(i => One(owner, e, f.Name + i, false)));
            }
        }
        else if (e == typeof(GameObject) && f.Name.StartsWith("prefab"))
        {
            // A "prefab" GameObject collection holds exactly one element, the cached prefab.
            items.Add(Prefab(f.Name, e));
        }
        else if (typeof(Object).IsAssignableFrom(e) && e != typeof(GameObject))
        {
            // Other Unity assets get twelve elements: a field named icons gets icons0 to icons11.
            // GameObject and non-Unity elements outside these cases leave the collection empty.
            items.AddRange(Enumerable.Range(0, 12).Select(i => One(owner, e, f.Name + i, false)));
        }
        if (f.FieldType.IsArray)
        {
            // The items are copied into an array of the element type, because the field cannot
            // take an object[].
            Array array = Array.CreateInstance(e, items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                array.SetValue(items[i], i);
            }
            return array;
        }
        // A List<T> field gets a new list from its parameterless constructor.
        System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
        items.ForEach(i => list.Add(i));
        return list;
    }

    static void Wire(Component c, string[] h)
    {
        // GetMethod finds public methods only. A null result gives a button that only hides its
        // panel.
        MethodInfo method = c.GetType().GetMethod(h[1]);
        // Hiding after the call applies only to three-part handlers whose control begins with "!";
        // the "!" is stripped before the name is used as a field.
        bool hide = h.Length == 3 && h[2].StartsWith("!");
        h[h.Length - 1] = h[h.Length - 1].TrimStart('!');
        // With four parts, the target is field h[3] of the first root component of class h[2].
        // With three, it is the handler's own field h[2]. With two, it is the Selectable on the
        // handler's object.
        object target = h.Length > 3 ? Get(roots.SelectMany(Comps).FirstOrDefault(k => k.GetType().Name == h[2]), h[3])
            : h.Length > 2 ? Get(c, h[2]) : c.GetComponent<Selectable>();
        if (target is GameObject panel)
        {
            // A GameObject whose name contains "button" gets its Button, added if it has none. Any
            // other GameObject gets a new child named after the method: a Toggle when the method
            // takes one parameter, otherwise a Button. "ConsentPopUp.PP Display" yields a Button
            // named PP under Display.
            target = panel.name.Contains("button", StringComparison.OrdinalIgnoreCase) ? panel.GetComponent<Button>() ?? panel.AddComponent<Button>()
                : Child(panel, h[1]).AddComponent(method?.GetParameters().Length == 1 ? typeof(Toggle) : typeof(Button));
        }
        // When nothing was found, the new control goes under the handler's own object.
        target ??= Child(c.gameObject, h[1]).AddComponent(method?.GetParameters().Length == 1 ? typeof(Toggle) : typeof(Button));
        if (target is Toggle toggle)
        {
            // The delegate is bound to the handler component, so a Toggle's method must take a
            // bool and a Button's must take none.
            toggle.onValueChanged.AddListener((UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), c, method));
        }
        else if (method != null)
        {
            ((Button)target).onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, method));
        }
        if (method == null || hide)
        {
            // "UISettingsPopup.Close content" with no public Close makes a child Close under
            // content, and clicking it deactivates content. For "!Panel" this listener is added
            // after the handler's, so the panel hides after the call.
            GameObject shown = ((Component)target).transform.parent.gameObject;
            ((Button)target).onClick.AddListener(() => shown.SetActive(false));
        }
    }

    static IEnumerable<FieldInfo> Fields(Type type)
    {
        // The walk goes from the type up through its bases and stops at UnityEngine.Object's
        // assembly. It yields derived fields before base fields.
        for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // The filter keeps public or [SerializeField] fields that are not [NonSerialized],
                // not readonly and not delegates.
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    yield return f;
                }
            }
        }
    }

    static Transform Part(object o) => o is GameObject go ? go.transform : ((Component)o).transform;

    /// <summary>
    /// Only components on a root itself are searched, not its children. First throws when no root
    /// has one.
    /// </summary>
    static T Find<T>() where T : Component => roots.Select(r => r.GetComponent<T>()).First(c => c != null);

    static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    /// <summary>
    /// The list includes inactive children and the object's own components.
    /// </summary>
    static IEnumerable<Component> Comps(GameObject go) => go.GetComponentsInChildren<Component>(true);

    /// <summary>
    /// Unlike Comps, only components on the object itself qualify.
    /// </summary>
    static Component Own(GameObject go, Type type) => Comps(go).FirstOrDefault(k => k.gameObject == go && type.IsInstanceOfType(k));

    /// <summary>
    /// First throws when the field is absent or not serializable under Fields' rules.
    /// </summary>
    static FieldInfo Field(object o, string name) => Fields(o.GetType()).First(f => f.Name == name);

    static object Get(object o, string name) => Field(o, name).GetValue(o);

    static Component Set(Component c, string name, object value)
    {
        Field(c, name).SetValue(c, value);
        // Returning the component lets calls such as Set(Add(...), ...).GetComponent chain.
        return c;
    }

    static GameObject Root(string name, params Type[] types)
    {
        GameObject go = new GameObject(name);
        roots.Add(go);
        foreach (Type t in types)
        {
            Add(go, t);
        }
        return go;
    }

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's default local position instead of its world position.
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static Component Add(GameObject go, Type type)
    {
        // Add returns an existing component of that type, so repeated Adds on one object yield one
        // component.
        Component c = Own(go, type);
        if (c)
        {
            return c;
        }
        if (type.Namespace == "UnityEngine.UI" || type.Namespace == "TMPro")
        {
            // UI and TMPro components get a RectTransform before being added.
            go.AddComponent(typeof(RectTransform));
        }
        // An abstract type is replaced by the first concrete subtype in its assembly.
        c = go.AddComponent(type.IsAbstract ? type.Assembly.GetTypes().First(t => type.IsAssignableFrom(t) && !t.IsAbstract) : type);
        Shape(c);
        if (type.Assembly != typeof(Object).Assembly)
        {
            // Only types outside UnityEngine.Object's assembly are queued for Fill.
            unfilled.Enqueue(c);
        }
        return c;
    }

    static void Circle(GameObject go, float radius)
    {
        CircleCollider2D circle = (CircleCollider2D)Add(go, typeof(CircleCollider2D));
        circle.radius = radius;
        // Triggers detect overlaps without physical collision.
        circle.isTrigger = true;
    }

    static void Box(GameObject go, Vector2 size, Vector2 offset)
    {
        BoxCollider2D box = (BoxCollider2D)Add(go, typeof(BoxCollider2D));
        box.size = size;
        box.offset = offset;
        // The offset moves the box's centre relative to its object.
        box.isTrigger = true;
    }
}
