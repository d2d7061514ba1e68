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
        new GameObject("Tee").tag = "Tee";
        EngineHost.CreateSceneObject<PinManager>("Pin", serialized: p =>
        {
            p.tag = "Pin";
            p.transform.position = new Vector3(0f, 0f, 137.16f);
            p.targetRings.AddComponent<MeshRenderer>();
        });
        EngineHost.CreateSceneObject<DistanceLineManager>("DistanceLine", serialized: d => d.tag = "DistanceLine");
        EngineHost.CreateSceneObject<CGolfCamera>("Main Camera", serialized: c =>
        {
            c.tag = "MainCamera";
            c.gameObject.AddComponent<Camera>();
            c.transform.position = new Vector3(0f, 2f, -6f);
        });
        EngineHost.CreateSceneObject<GrassManager>();
        EngineHost.CreateSceneObject<CSimulationManager>();
        EngineHost.CreateSceneObject<CGameManager>();
        EngineHost.CreateSceneObject<GameUIHolder>("MainCanvas", serialized: MainCanvas);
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
    /// The main canvas as the scene file holds it: tagged, its UI camera, the SkyPro slider's tap
    /// trigger, the Bag Mapping HUD's animator, the exit panel's button labels, the fairways' dog-leg
    /// target mesh, the next-player pop-up (hidden) and the pause menu (its exit panel the canvas's).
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
        h.FairwaysFieldView.transform.Find("_dogTarget").gameObject.AddComponent<MeshRenderer>();
        EngineHost.CreateSceneObject<NextPlayerPopUp>(parent: h.transform, serialized: p => p.transform.Find("_popUp").gameObject.SetActive(false));
        EngineHost.CreateSceneObject<PauseMenu>(parent: h.PauseMenuObj.transform, serialized: p =>
        {
            Object.DestroyImmediate(p.GameExitPanel.gameObject);
            p.GameExitPanel = h.GameExitPanel;
        });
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
