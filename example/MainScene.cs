using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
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
        });
        EngineHost.CreateSceneObject<SecurityWrapperInitializer>();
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
        Button open = new GameObject("BagButton", typeof(Button)).GetComponent<Button>();
        open.transform.SetParent(h.transform, false);
        open.onClick.AddListener(bag.Show);
    }

    /// <summary>
    /// The practice area: the HUD's animator and buttons; the range's dog-leg target mesh and the green target's
    /// pin on the tee's line; the settings window (hidden) whose greens and fairways panels the holder
    /// hands out, each with its toggle groups, distance slider and performance list.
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
            panel.gameObject.SetActive(false);
        }
        area.gameObject.SetActive(false);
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
