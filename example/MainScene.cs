using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's part for the main scene: its root objects as the scene file holds them (windows
/// hidden), woken in scene order, and what a user sees of and does with its views.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// The range's tee, on the line down the middle of the fairways' dog-leg target.
    /// </summary>
    public static readonly Vector3 RangeTee = new Vector3(118.5399f, 0f, 0f);

    public static void Build()
    {
        SceneManager.sceneLoaded -= Load;
        SceneManager.sceneLoaded += Load;
        Load(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        EngineHost.Step();
    }

    /// <summary>
    /// The scene's root objects, as a load of the scene (a new game, or leaving one) makes them.
    /// </summary>
    private static void Load(Scene scene, LoadSceneMode mode)
    {
        EngineHost.CreateSceneObject<CFlightDataStorage>();
        GameObject tee = new GameObject("Tee") { tag = "Tee" };
        tee.transform.position = RangeTee;
        EngineHost.CreateSceneObject<PinManager>("Pin", serialized: p =>
        {
            p.tag = "Pin";
            p.transform.position = RangeTee + new Vector3(0f, 0f, 137.16f);
            p.targetRings.AddComponent<MeshRenderer>();
        });
        EngineHost.CreateSceneObject<DistanceLineManager>("DistanceLine", serialized: d => d.tag = "DistanceLine");
        EngineHost.CreateSceneObject<CGolfCamera>("Main Camera", serialized: c =>
        {
            c.tag = "MainCamera";
            c.gameObject.AddComponent<Camera>();
            c.transform.position = new Vector3(0f, 2f, -6f);
        });
        EngineHost.CreateSceneObject<CSimulationManager>(serialized: s => Link(s, "_teePosition", RangeTee));
        EngineHost.CreateSceneObject<CGameManager>();
        GameUIHolder holder = CreateUiHolder();
        EngineHost.CreateSceneObject<GreensDetectService>(serialized: g =>
            Link(g, "_dogTargetHelper", holder.FairwaysFieldView.GetComponentInChildren<DogTargetHelper>()));
        EngineHost.CreateSceneObject<UIData>(serialized: u =>
        {
            u.mDebugPanelData.Ui.Panel.SetActive(false);
            u.EvaluationPeriodWindowData.Ui.Root.SetActive(false);
            u.MenuPopupData.Root.SetActive(false);
            u.UpgradeRequiredWindowData.Root.SetActive(false);
            Popups(u);
        });
        EngineHost.CreateSceneObject<SecurityWrapperInitializer>();
        Accounts(holder);
        Statistics(holder);
        ShotsExport(holder);
    }

    /// <summary>
    /// The main canvas as the scene file holds it: tagged, its UI camera, the sensor panel closed with its
    /// slider's tap trigger, the Bag Mapping HUD's animator, the exit panel's button labels, the next-player
    /// pop-up (hidden), the pause menu (its exit panel the canvas's) and the practice area.
    /// </summary>
    public static void MainCanvas(GameUIHolder h)
    {
        h.gameObject.tag = "MainCanvas";
        SkyProInstructionsView skyPro = h.ClubDataView.GetComponentInChildren<SkyProInstructionsView>();
        skyPro.GetComponentInChildren<Slider>().gameObject.AddComponent<EventTrigger>().triggers.Add(new EventTrigger.Entry());
        skyPro.gameObject.SetActive(false);
        h.gameObject.AddComponent<Canvas>().worldCamera = EngineHost.CreateSceneObject<WidgetScreenshotUGUI>("CameraUI", serialized: c =>
        {
            c.tag = "CameraUI";
            c.transform.position = new Vector3(0f, 0f, -1000f);
        }).GetComponent<Camera>();
        h.BagMappingHudView.gameObject.AddComponent<Animator>();
        foreach (Button button in h.GameExitPanel.GetComponentsInChildren<Button>())
        {
            new GameObject("Icon", typeof(Image)).transform.SetParent(button.transform, false);
            new GameObject("Label", typeof(Text)).transform.SetParent(button.transform, false);
        }
        h.GameExitPanel.gameObject.SetActive(false);
        EngineHost.CreateSceneObject<NextPlayerPopUp>(parent: h.transform, serialized: p => p.transform.Find("_popUp").gameObject.SetActive(false));
        EngineHost.CreateSceneObject<PauseMenu>(parent: h.PauseMenuObj.transform, serialized: p =>
        {
            Object.DestroyImmediate(p.GameExitPanel.gameObject);
            p.GameExitPanel = h.GameExitPanel;
        });
        PracticeArea(h);
        PracticeSettings(h);
        Clubs(h);
        InGame(h);
        GameSelection(h);
        BagView(h);
    }

    /// <summary>
    /// The bag view, hidden, with its club item template (a button to tap, hidden) and its edit
    /// dialog (hidden once awake); the canvas's button that opens it.
    /// </summary>
    private static void BagView(GameUIHolder h)
    {
        ClubBagView bag = EngineHost.CreateSceneObject<ClubBagView>(parent: h.transform, serialized: v =>
        {
            ClubStatItemView item = v.GetComponentInChildren<ClubStatItemView>();
            item.gameObject.AddComponent<Button>();
            item.gameObject.SetActive(false);
        });
        bag.GetComponentInChildren<EditClubPopupView>().Hide();
        bag.gameObject.SetActive(false);
        AddButton(h.transform, "BagButton", bag.Show);
    }

    /// <summary>
    /// The practice area: the HUD's animator and buttons; the range's dog-leg target mesh and the green target's
    /// pin on the tee's line; the settings window (hidden) whose greens and fairways panels the holder
    /// hands out, each with its toggle groups, distance slider and performance list (its row templates' target icons off).
    /// </summary>
    private static void PracticeArea(GameUIHolder h)
    {
        PracticeAreaHudView hud = h.PracticeAreaHudView;
        hud.gameObject.AddComponent<Animator>();
        hud.transform.Find("SettingsButton").GetComponent<MultipleImageButton>().onClick.AddListener(hud.OpenSettings);
        hud.transform.Find("_closeButton").GetComponent<Button>().onClick.AddListener(hud.CloseButtonClicked);
        GameObject dogTarget = h.FairwaysFieldView.transform.Find("_dogTarget").gameObject;
        dogTarget.AddComponent<MeshRenderer>();
        dogTarget.AddComponent<DogTargetHelper>();
        h.GreenTargetView.transform.Find("_drivingPin").position = RangeTee;
        PracticeAreaSettingsView area = h.PracticeAreaSettingsView;
        Link(h, "PracticeGreensSettingsView", area.transform.Find("_pgSettings").GetComponent<PracticeGreensSettingsView>());
        Link(h, "FairwaysSettingsView", area.transform.Find("_fairwaySettings").GetComponent<FairwaysSettingsView>());
        foreach (MonoBehaviour panel in new MonoBehaviour[] { h.PracticeGreensSettingsView, h.FairwaysSettingsView })
        {
            Link(panel, "_practiceArea", area);
            string size = panel is FairwaysSettingsView ? "Tab" : "TargetSize";
            Group(panel, "_settingsToggle", "_performanceToggle");
            Group(panel, "_easy" + size + "Toggle", "_medium" + size + "Toggle", "_hard" + size + "Toggle");
            foreach (string level in new[] { "_easy", "_med", "_hard" })
                Group(panel, level + "1Toggle", level + "2Toggle", level + "3Toggle");
            // The distance slider sits in its own content, which the panels hide for a layout or mode without it.
            Transform sliderContent = panel.transform.Find("_distanceSliderContent") ?? new GameObject("_distanceSliderContent", typeof(RectTransform)).transform;
            sliderContent.SetParent(panel.transform, false);
            Slider slider = panel.transform.Find("distanceSlider").GetComponent<Slider>();
            slider.transform.SetParent(sliderContent, false);
            slider.minValue = 10f;
            slider.maxValue = 300f;
            slider.wholeNumbers = true;
            foreach (EventTrigger button in slider.GetComponentsInChildren<EventTrigger>())
                button.triggers.AddRange(new[] { new EventTrigger.Entry(), new EventTrigger.Entry() });
            PerformanceView list = Part<PerformanceView>(panel, "_performanceContent");
            Part<PracticeAreaPerformanceItemView>(list, "_itemViewPrefab");
            Part<PracticeGreensPerformanceShotItem>(Part<PracticeGreensPerformanceItemRandom>(list, "_itemViewRandomPrefab"), "_shotItemPrefab");
            foreach (Transform icon in list.GetComponentsInChildren<Transform>(true))
                if (icon.name.Contains("TargetIcons["))
                    icon.gameObject.SetActive(false);
            panel.gameObject.SetActive(false);
        }
        area.gameObject.SetActive(false);
    }

    /// <summary>
    /// The practice settings' buttons: greens or fairways, close; each panel's settings and performance tabs, its apply and
    /// back; the greens' range choosers (hidden with the range mode's content), each opening its slider, its label
    /// following it; the fairways' difficulty and layout toggles showing the distance slider for a layout that has one.
    /// </summary>
    private static void PracticeSettings(GameUIHolder h)
    {
        PracticeAreaSettingsView area = h.PracticeAreaSettingsView;
        AddButton(area.transform.Find("_mainContent"), "GreensButton", area.GreensClick);
        AddButton(area.transform.Find("_mainContent"), "FairwaysButton", area.FairwaysClick);
        AddButton(area, "CloseButton", () => area.Show(false));
        PracticeGreensSettingsView greens = h.PracticeGreensSettingsView;
        FairwaysSettingsView fairways = h.FairwaysSettingsView;
        Tabs(greens, greens.SettingsClicked, greens.PerformanceClicked, greens.Apply, greens.BackClicked);
        Tabs(fairways, fairways.SettingsClicked, fairways.PerformanceClicked, fairways.Apply, fairways.BackClicked);
        Transform randomizer = greens.transform.Find("_randomizerContent");
        foreach (DistanceSelectionDropdown chooser in new[] { Filled<DistanceSelectionDropdown>(greens, "_minDistance"), Filled<DistanceSelectionDropdown>(greens, "_maxDistance") })
        {
            chooser.transform.SetParent(randomizer, false);
            chooser.gameObject.AddComponent<Image>();
            chooser.gameObject.AddComponent<Button>().onClick.AddListener(chooser.OnDropdownClick);
            Filled<Slider>(chooser, "_distanceSlider").onValueChanged.AddListener(_ => chooser.OnDistanceValueChanged());
            foreach (string part in new[] { "_distanceSlider", "_distanceValue", "_minusBtnEvTrigger", "_plusBtnEvTrigger" })
                chooser.transform.Find(part).SetParent(chooser.transform.Find("_distanceSelection"), false);
            Hide(chooser, "_distanceSelection");
        }
        randomizer.gameObject.SetActive(false);
        foreach (string toggle in new[] { "_easyTab", "_mediumTab", "_hardTab", "_easy1", "_easy2", "_easy3", "_med1", "_med2", "_med3", "_hard1", "_hard2", "_hard3" })
            fairways.transform.Find(toggle + "Toggle").GetComponent<Toggle>().onValueChanged.AddListener(_ => fairways.UpdateDistanceSliderVisiblity());
    }

    private static void Tabs(Component panel, UnityAction settings, UnityAction performance, UnityAction apply, UnityAction back)
    {
        panel.transform.Find("_settingsToggle").GetComponent<Toggle>().onValueChanged.AddListener(_ => settings());
        panel.transform.Find("_performanceToggle").GetComponent<Toggle>().onValueChanged.AddListener(_ => performance());
        AddButton(panel.transform, "ApplyButton", apply);
        AddButton(panel.transform, "BackButton", back);
    }

    /// <summary>
    /// Clubs: the club selection popup (hidden, its mode panels too) with a toggle for each club of the catalogue,
    /// five compare slots and the bag's items, all in one toggle group, and its two tabs, the bag tab showing the
    /// bag; the HUD buttons that open it and the club data panel.
    /// </summary>
    private static void Clubs(GameUIHolder h)
    {
        ClubSelectionPopup popup = EngineHost.CreateSceneObject<ClubSelectionPopup>("ClubSelectionPopup", h.transform, new Dictionary<string, int>
            { ["_clubToggles"] = Club.ClubInfoList.Count, ["_clubCompareToggles"] = 5, ["_userBagClubItems"] = 14 }, p =>
        {
            ClubSelectionToggleGroup group = new GameObject("Group", typeof(ClubSelectionToggleGroup)).GetComponent<ClubSelectionToggleGroup>();
            group.transform.SetParent(p.transform, false);
            foreach (ClubSelectionToggle toggle in p.GetComponentsInChildren<ClubSelectionToggle>(true))
            {
                toggle.gameObject.AddComponent<Button>();
                Transform background = new GameObject("Background").transform;
                background.SetParent(toggle.transform, false);
                new GameObject("Circle").transform.SetParent(background, false);
                Link(toggle, "_togleGroup", group);
            }
            Transform tabs = new GameObject("Tabs", typeof(RectTransform)).transform;
            tabs.SetParent(p.transform, false);
            p.transform.Find("_clubMatrixTabToggle").SetParent(tabs, false);
            p.transform.Find("_customBagToggle").SetParent(tabs, false);
            Group(tabs, "_clubMatrixTabToggle", "_customBagToggle");
            tabs.Find("_customBagToggle").GetComponent<Toggle>().onValueChanged.AddListener(p.OnCustomBagToggled);
            foreach (string panel in new[] { "_popupPanel", "_saPopupPanel", "_bmPopupPanel", "_wmPopupPanel" })
                p.transform.Find(panel).gameObject.SetActive(false);
        });
        popup.gameObject.SetActive(false);
        Link(h.ClubPopUpManager, "_clubSelectionPopup", popup);
        AddButton(h.transform, "ClubButton", () => popup.Show(true));
        h.ClubDataView.gameObject.AddComponent<ShowHideAnimationHelper>();
        AddButton(h.transform, "ClubDataButton", h.ClubDataView.gameObject.AddComponent<SlideInAndOutPanel>().Show);
    }

    /// <summary>
    /// In a game: the pause menu's exit button asks to leave it; the Bag Mapping HUD's settings button opens its setup.
    /// </summary>
    private static void InGame(GameUIHolder h)
    {
        PauseMenu pause = h.PauseMenuObj.GetComponentInChildren<PauseMenu>(true);
        pause.transform.Find("_exitButton").GetComponent<Button>().onClick.AddListener(pause.LoadMainMenu);
        BagMappingHudView bagMapping = h.BagMappingHudView;
        bagMapping.transform.Find("_settingsButton").GetComponent<MultipleImageButton>().onClick.AddListener(bagMapping.SetupClicked);
    }

    /// <summary>
    /// The buttons that stand in for the game-selection menu: one for each mode the game manager starts, which
    /// chooses it and loads the main scene anew through the loading screen.
    /// </summary>
    private static void GameSelection(GameUIHolder h)
    {
        Transform menu = new GameObject("GameSelection", typeof(RectTransform)).transform;
        menu.SetParent(h.transform, false);
        foreach (CGameManager.GAME_RULES_TYPE mode in System.Enum.GetValues(typeof(CGameManager.GAME_RULES_TYPE)))
            AddButton(menu, mode.ToString(), () =>
            {
                CGameSelectManager.GameSelected = mode;
                AsyncSceneLoadingView.LoadScene("MainNew", 1f);
            });
    }

    private static void Group(Component view, params string[] toggles)
    {
        ToggleGroup group = new GameObject("Group", typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        group.transform.SetParent(view.transform, false);
        foreach (string toggle in toggles)
            view.transform.Find(toggle).GetComponent<Toggle>().group = group;
    }

    /// <summary>
    /// A serialized field set as the scene file sets it, in place of what the engine filled in.
    /// </summary>
    private static void Link(Component owner, string field, object value)
    {
        FieldInfo f = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Component filled = f.GetValue(owner) as Component ?? (f.GetValue(owner) as GameObject)?.transform;
        f.SetValue(owner, value is Component c && f.FieldType == typeof(GameObject) ? c.gameObject : value);
        if (filled != null)
            Object.DestroyImmediate(filled.gameObject);
    }

    /// <summary>
    /// A hidden part of a view (a list, an item template) that the scene file sets in its field.
    /// </summary>
    private static T Part<T>(Component owner, string field) where T : Component
    {
        T part = EngineHost.CreateSceneObject<T>(field, owner.transform,
            new Dictionary<string, int> { ["PGTargetIcons"] = 9, ["FairwaysTargetIcons"] = 9 });
        Link(owner, field, part);
        part.gameObject.SetActive(false);
        return part;
    }

    /// <summary>
    /// The message pop-up's two buttons, each with its label, and the battery panel's level colours.
    /// </summary>
    private static void Popups(UIData u)
    {
        u.MenuPopupData.Buttons = new Button[2];
        for (int i = 0; i < 2; i++)
        {
            u.MenuPopupData.Buttons[i] = Child(u.MenuPopupData.Root.transform, "Button" + (i + 1), typeof(Image), typeof(Button)).GetComponent<Button>();
            Child(u.MenuPopupData.Buttons[i].transform, "Label", typeof(Text));
        }
        Link(u.BatteryPanelData.Ui, "_lowLevelColor", Color.red);
        Link(u.BatteryPanelData.Ui, "_goodLevelColor", Color.green);
    }

    /// <summary>
    /// The account windows: registration (its three screens with the terms pager, the reset screens and notes
    /// hidden; its buttons), the profile-name dialog (hidden, its error colours), the player list (its add, edit and rename dialogs and
    /// the colour picker hidden), the profile selection (its password prompt, the cards' border colours) and the login panel (the input fields'
    /// focus modifiers, log in and register buttons); the canvas's players and log-out buttons.
    /// </summary>
    private static void Accounts(GameUIHolder h)
    {
        Window<RegistrationView>(v =>
        {
            Filled<Button>(v._regScreen1, "_continueBtn").onClick.AddListener(v.Registration1_Check);
            Filled<Button>(v._regScreen2, "_continueBtn").onClick.AddListener(v.Registration2_Check);
            Filled<Button>(v._regScreen3, "_continueBtn").onClick.AddListener(v.CreateAccount);
            Filled<Button>(v._regScreen2, "_backBtn").onClick.AddListener(v.MoveBackward);
            Filled<Button>(v._regScreen3, "_backBtn").onClick.AddListener(v.MoveBackward);
            AddButton(v._forgot_screen1, "ResetButton", v.ResetPassword);
            v.ExitBtn.AddComponent<Button>().onClick.AddListener(v.UICALL_CancelForgotPassword);
            AddButton(v.EmailIsNotUniquePopup.transform, "CloseButton", () => v.EmailIsNotUniquePopup.SetActive(false));
            v._regScreen2.Country.onValueChanged.AddListener(v._regScreen2.CountryValueChange);
            v._regScreen2.State.onValueChanged.AddListener(v._regScreen2.StateValueChange);
            Hide(v, "_regScreen1", "_regScreen2", "_regScreen3", "_forgot_screen1", "_forgot_screen2", "NoConnectionScreen", "EmailIsNotUniquePopup", "Loading", "CreateAccountError");
            EngineHost.CreateSceneObject<PageControl>("TermsPager", v._regScreen3.transform, serialized: p =>
            {
                Link(p, "_pageWidth", 1000f);
                Link(p, "_activeColor", Color.white);
                Link(p, "_inactiveColor", Color.gray);
            });
        });
        ColorBlock error = ColorBlock.defaultColorBlock;
        error.normalColor = error.highlightedColor = error.selectedColor = Color.red;
        EngineHost.CreateSceneObject<CreateProfileNameView>(serialized: v =>
        {
            Link(v, "_errorInputColors", error);
            v.gameObject.SetActive(false);
        });
        UserListView users = Window<UserListView>(v =>
        {
            ScrollRect scroll = Filled<ScrollRect>(v, "_userListScroll");
            scroll.verticalScrollbar = scroll.gameObject.AddComponent<Scrollbar>();
            Template(Filled<UserListItem>(v, "_userListItem"));
            Filled<DeleteUserView>(v, "_deleteUserView").gameObject.AddComponent<ShowHideAnimationHelper>();
            ColorPickerView picker = Filled<ColorPickerView>(Filled<EditUserDialogView>(v, "_editUserDialog"), "_colorPickerView");
            Link(picker, "_colorSettings", Resources.Load<ColorSettings>("Configs/ScriptableObjects/ColorSettings"));
            Hide(picker, "_colorItemView");
            Hide(picker.transform.parent, "_colorPickerView", "_editProfileNameView");
            Link(Filled<AddUserDialogView>(v, "_addUserDialog"), "_errorInputColors", error);
            Hide(v, "_editUserDialog", "_addUserDialog");
        });
        EngineHost.CreateSceneObject<ProfileSelectionView>(serialized: v =>
        {
            ProfileItemView card = Filled<ProfileItemView>(v, "_profileItemView");
            Link(card, "_activeBorderColor", Color.white);
            Link(card, "_notActiveBorderColor", Color.gray);
            Template(card);
            EnterPasswordView password = Filled<EnterPasswordView>(v, "_enterPasswordView");
            password.gameObject.AddComponent<ShowHideAnimationHelper>();
            Hide(password, "_waitPanel");
            foreach (string part in new[] { "_profilesScrollRect", "_profileItemView", "_addUserButton" })
                v.transform.Find(part).SetParent(v.transform.Find("_BGGameObject"), false);
            Hide(v, "_BGGameObject", "_BlurEffectGameObject", "_blockPanel", "_notLoggedErrorText");
        });
        LoginScreenView login = Window<LoginScreenView>(v =>
        {
            foreach (InputField input in new[] { Filled<InputField>(v, "_usernameInput"), Filled<InputField>(v, "_passwordInput") })
            {
                input.gameObject.AddComponent<Image>();
                InputFieldFocusModifier focus = input.gameObject.AddComponent<InputFieldFocusModifier>();
                Link(focus, "_input", input);
                Link(focus, "_placeholder", Child(input.transform, "Placeholder", typeof(Text)));
            }
            AddButton(v, "LogInButton", v.Submit);
            AddButton(v, "RegisterButton", v.CreateAccount);
            Hide(v, "_loadingScreen", "_accountHintObject");
        });
        AddButton(h, "PlayersButton", () => users.Show(true));
        AddButton(h, "LogOutButton", login.LogOut);
    }

    /// <summary>
    /// The statistics window (hidden): its count and hours labels, the y axis, the date panel's text, the graph's
    /// line, the three activity toggles in one group (overall on) and the week/month slider, each redrawing the
    /// graph; its close button and the canvas's button that opens it.
    /// </summary>
    private static void Statistics(GameUIHolder h)
    {
        var lengths = new Dictionary<string, int> { ["practiceLabel"] = 2, ["challengeLabels"] = 2, ["overallLabels"] = 2, ["YAxisLabels"] = 11, ["DateInfoPanels"] = 1 };
        UIStatsManager stats = EngineHost.CreateSceneObject<UIStatsManager>("Statistics", h.transform, lengths, s =>
        {
            s.gameObject.AddComponent<ShowHideAnimationHelper>();
            s.DateInfoPanels[0].AddComponent<Text>();
            s.graph.gameObject.AddComponent<LineRenderer>();
            Group(s, "practiceToggle", "challengeToggle", "overallToggle");
            s.overallToggle.isOn = true;
            s._sliderStatsView.onValueChanged.AddListener(_ => s.OpenStats());
            foreach (Toggle toggle in new[] { s.practiceToggle, s.challengeToggle, s.overallToggle })
                toggle.onValueChanged.AddListener(_ => s.OpenStats());
        });
        AddButton(h, "StatisticsButton", () => stats.ShowWindow(true));
        AddButton(stats, "CloseButton", () => stats.ShowWindow(false));
    }

    /// <summary>
    /// The shot-history export view (hidden): its format switch, a slider flipped by a click trigger, its Export
    /// and close buttons; the canvas's button that opens it for the current activity's shots.
    /// </summary>
    private static void ShotsExport(GameUIHolder h)
    {
        ShotsHistoryExportView export = EngineHost.CreateSceneObject<ShotsHistoryExportView>(parent: h.transform, serialized: v =>
        {
            Filled<Slider>(v, "_exportTypeToggle").gameObject.AddComponent<EventTrigger>().triggers.Add(new EventTrigger.Entry());
            AddButton(v, "ExportButton", v.StartExport);
            AddButton(v, "CloseButton", () => v.gameObject.SetActive(false));
            v.gameObject.SetActive(false);
        });
        AddButton(h, "ExportShotsButton", export.ShowCurrentActivity);
    }

    /// <summary>
    /// A window that slides in and out (hidden until shown), as the scene file holds it.
    /// </summary>
    private static T Window<T>(System.Action<T> scene) where T : Component
    {
        return EngineHost.CreateSceneObject<T>(serialized: v =>
        {
            v.gameObject.AddComponent<ShowHideAnimationHelper>();
            scene(v);
        });
    }

    /// <summary>
    /// A list's item template: hidden, its profile image tinting one image.
    /// </summary>
    private static void Template(Component item)
    {
        ProfileImageView image = Filled<ProfileImageView>(item, "_profileImageView");
        Link(image, "_coloredImages", new List<Image> { image.gameObject.AddComponent<Image>() });
        item.gameObject.SetActive(false);
    }

    /// <summary>
    /// The part the engine filled in for a view's serialized field (a child named after the field).
    /// </summary>
    private static T Filled<T>(Component owner, string field) where T : Component
    {
        return owner.transform.Find(field).GetComponent<T>();
    }

    private static void Hide(Component owner, params string[] fields)
    {
        foreach (string field in fields)
            owner.transform.Find(field).gameObject.SetActive(false);
    }

    private static GameObject Child(Transform parent, string name, params System.Type[] components)
    {
        GameObject child = new GameObject(name, components);
        child.transform.SetParent(parent, false);
        return child;
    }

    /// <summary>
    /// A button of the scene, its click wired to the handler.
    /// </summary>
    private static Button AddButton(Component parent, string name, UnityAction onClick)
    {
        Button button = Child(parent.transform, name, typeof(Image), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    public static GameUIHolder CreateUiHolder()
    {
        return EngineHost.CreateSceneObject<GameUIHolder>("MainCanvas", serialized: MainCanvas);
    }

    public static void Click(Button button)
    {
        button.OnPointerClick(new PointerEventData(null));
    }

    /// <summary>
    /// The number a dial shows.
    /// </summary>
    public static string Shown(NumericData dial)
    {
        return dial.transform.Find("dataAmount").GetComponent<Text>().text;
    }

    /// <summary>
    /// The number a dial shows with its unit, and the side (R or L) its fill or arrow shows for a
    /// number not 0; a centred value shows as the dial's label.
    /// </summary>
    public static string ShownWithSide(NumericData dial, string unit)
    {
        string shown = Shown(dial);
        if (!int.TryParse(shown, out int value))
            return shown;
        shown += " " + unit;
        if (value == 0)
            return shown;
        Image right = dial.transform.Find("filledSpriteR").GetComponent<Image>();
        Image left = dial.transform.Find("filledSpriteL").GetComponent<Image>();
        bool isRight = right.fillAmount != left.fillAmount
            ? right.fillAmount > left.fillAmount
            : dial.transform.Find("arrowSprite").localEulerAngles.z > 90f;
        return shown + (isRight ? " R" : " L");
    }

    /// <summary>
    /// What the numeric displays show for the selected shot.
    /// </summary>
    public static string DisplayLine()
    {
        NumericDisplays d = CGameManager.instance.UiHolder.NumericDisplays;
        NumericData offline = d.transform.Find("practiceOffline").GetComponent<NumericData>();
        string speed = UnitsConverter.CurrentSpeedUnits, distance = UnitsConverter.CurrentDistanceUnitsShort;
        return $"shot {d.SelectedShot}: ball speed {Shown(d.ballSpeed)} {speed}, launch {Shown(d.launchAngle)} deg, " +
               $"back spin {Shown(d.backSpin)} rpm, side spin {ShownWithSide(d.sideSpin, "rpm")}, " +
               $"carry {Shown(d.secondaryDistanceDisplay)} {distance}, total {Shown(d.mainDistanceDisplay)} {distance}, " +
               $"offline {ShownWithSide(offline, distance)}, " +
               $"height {Shown(d.transform.Find("_shotHeight").GetComponent<NumericData>())} {distance}, " +
               $"descent {Shown(d.transform.Find("_shotDescentAngle").GetComponent<NumericData>())} deg";
    }
}
