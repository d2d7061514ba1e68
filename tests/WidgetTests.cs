using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WidgetTests : EngineTest
{
    [Fact]
    public void TermsPagerWalksThePagesAndSetsTheAcceptToggle()
    {
        // The pager gets a three-page array.
        var pager = EngineHost.CreateSceneObject<OnRegestrationReadLicense>(arrayLengths: new Dictionary<string, int> { ["pages"] = 3 });
        pager.OpenTerms();
        Assert.True(pager.togglePanel.activeSelf);
        Assert.True(pager.pages[0].activeSelf);
        Assert.False(pager.backButton.activeSelf);

        pager.NextPage();
        Assert.True(pager.backButton.activeSelf);
        pager.NextPage();
        Assert.True(pager.pages[2].activeSelf);
        Assert.False(pager.pages[1].activeSelf);
        Assert.False(pager.nextButton.activeSelf);
        Assert.True(pager.acceptButton.activeSelf);

        pager.BackPage();
        Assert.True(pager.nextButton.activeSelf);
        Assert.False(pager.acceptButton.activeSelf);

        pager.AcceptTerms();
        Assert.True(pager.acceptToggle.isOn);
        Assert.False(pager.togglePanel.activeSelf);

        // Reopening starts at the first page again, so page 2 is hidden.
        pager.OpenTerms();
        Assert.False(pager.pages[1].activeSelf);
        // Closing without accepting clears the toggle set by the earlier accept.
        pager.CloseTerms();
        Assert.False(pager.acceptToggle.isOn);
    }

    [Fact]
    public void BoolPrefsSurviveAReloadFromTheirFile()
    {
        PlayerPrefsX.SetBool("SoundOn", true);
        PlayerPrefsX.SetBool("Metric", false);
        // After the reload, the values must come from the prefs file, not from memory.
        PlayerPrefs.Reload();

        Assert.True(PlayerPrefsX.GetBool("SoundOn"));
        // The stored false wins over the default true.
        Assert.False(PlayerPrefsX.GetBool("Metric", true));
        // An absent key returns the given default.
        Assert.True(PlayerPrefsX.GetBool("Missing", true));
    }

    [Fact]
    public void AMultipleImageButtonNotInteractableTakesNoClickOrSubmit()
    {
        MainScene.Build();
        EngineHost.Step();
        PracticeAreaHudView hud = CGameManager.instance.UiHolder.PracticeAreaHudView;
        MultipleImageButton settings = hud.transform.Find("SettingsButton").GetComponent<MultipleImageButton>();
        // When a click gets through, this window opens (see the last assertion).
        GameObject upgrade = UIData.Singleton.UpgradeRequiredWindowData.Root;

        settings.interactable = false;
        settings.OnPointerClick(new PointerEventData(null));
        settings.OnSubmit(new BaseEventData(null));
        Assert.False(upgrade.activeSelf);

        settings.interactable = true;
        // A non-interactable CanvasGroup on a parent blocks the click just as the button's own
        // flag does.
        CanvasGroup group = hud.gameObject.AddComponent<CanvasGroup>();
        group.interactable = false;
        settings.OnPointerClick(new PointerEventData(null));
        Assert.False(upgrade.activeSelf);

        group.interactable = true;
        settings.OnPointerClick(new PointerEventData(null));
        Assert.True(upgrade.activeSelf);
    }

    [Fact]
    public void DropdownIsFilledFromItsTextOnStart()
    {
        var fill = EngineHost.CreateSceneObject<UIFillDropDown>();
        var dropdown = fill.GetComponent<Dropdown>();
        // This option must be replaced, not kept ahead of the new ones.
        dropdown.AddOptions(new List<string> { "old" });
        // Options are separated by newlines.
        fill.List = "Yards\nMeters";
        EngineHost.Step();

        Assert.Equal(new[] { "Yards", "Meters" }, dropdown.options.Select(o => o.text));
    }

    /// <summary>A list 300 high whose items are 100 high, spawning items 150 below and above its middle.</summary>
    static LimitedScrollRectView ScrollView()
    {
        var prefab = new GameObject("Item", typeof(RectTransform), typeof(TestItem));
        prefab.SetActive(false);
        return EngineHost.CreateSceneObject<LimitedScrollRectView>(serialized: v =>
        {
            ((RectTransform)v.transform).sizeDelta = new Vector2(100, 300);
            Set(v, "_itemVerticalPrefab", prefab);
            Set(v, "_isVertical", true);
            // The spawn points sit at half the 300 height.
            Get<RectTransform>(v, "_downSpawnPoint").localPosition = new Vector3(0, -150);
            Get<RectTransform>(v, "_upSpawnPoint").localPosition = new Vector3(0, 150);
        });
    }

    [Fact]
    public void ScrollViewRecyclesItsItemsAsTheContentScrolls()
    {
        var view = ScrollView();
        var scroll = view.GetComponent<ScrollRect>();
        view.Initialization(new Numbers(50));
        var items = scroll.content.GetComponentsInChildren<TestItem>();
        Assert.Equal(10, items.Length);

        // 75 drags of 20 move the content 1500 units.
        for (int i = 0; i < 75; i++)
            scroll.OnDrag(new PointerEventData(null) { delta = new Vector2(0, 20) });

        items = scroll.content.GetComponentsInChildren<TestItem>();
        Assert.Equal(10, items.Length);
        Assert.True(items.Max(v => v.Index) > 9);
        // The recycled items hold ten consecutive indices.
        Assert.Equal(Enumerable.Range(items.Min(v => v.Index), 10), items.Select(v => v.Index).OrderBy(x => x));
        foreach (var item in items)
            Assert.Equal(-(20 + item.Index * 120f), item.transform.localPosition.y, 3);
    }

    [Fact]
    public void AListShorterThanItsViewsCountScrollsWithoutThrowing()
    {
        var view = ScrollView();
        var scroll = view.GetComponent<ScrollRect>();
        // Six items are fewer than the ten a 300-high view holds.
        view.Initialization(new Numbers(6));
        var thrown = new List<string>();
        // Also catches exceptions that are only logged. The handler is removed before asserting.
        System.Action<string, string, LogType> log = (message, stack, type) => { if (type == LogType.Exception) thrown.Add(message); };
        Debug.logMessageReceived += log;
        for (int i = 0; i < 30; i++)
            scroll.OnDrag(new PointerEventData(null) { delta = new Vector2(0, 20) });
        Debug.logMessageReceived -= log;
        Assert.Empty(thrown);
        // All six stay, in order.
        Assert.Equal(Enumerable.Range(0, 6), scroll.content.GetComponentsInChildren<TestItem>().Select(r => r.Index));
    }

    /// <summary>
    /// GetField returns null for a missing field, so a wrong name throws here. Private fields of
    /// base classes are not found.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    class Numbers : IScrollRectCollection<int>
    {
        public Numbers(int count) { Count = count; }
        public int Count { get; }
        public int GetElement(int index) => index;
    }

    /// <summary>An item view as a list prefab would hold it: 100 units high.</summary>
    public class TestItem : MonoBehaviour, IScrollableItemData<int>
    {
        IScrollRectCollection<int> _items;
        public int Value { get; set; }
        public int Index { get; set; }
        public Transform Transform => transform;
        public RectTransform RectTransform => (RectTransform)transform;
        public float GetVerticalSize() => 100;
        public float GetHorizontalSize() => 100;
        public void Initialization(IScrollRectCollection<int> itemsCollection, int index) { _items = itemsCollection; UpdateItemView(index); }
        public bool UpdateItemView(int index)
        {
            // Out of range returns false and leaves Index and Value as they were.
            if (index < 0 || index >= _items.Count) return false;
            Index = index;
            Value = _items.GetElement(index);
            return true;
        }
    }
}
