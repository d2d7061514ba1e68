using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using DalviRelWrapper;
using Data;
using Microsoft.Data.Sqlite;
using netDumbster.smtp;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The battery warning, the offline-use limit, the loading screen and the log sent by e-mail, in the main scene.</summary>
public class DeviceAndLogTests : AccountTest
{
    private static MenuPopupData Popup => UIData.Singleton.MenuPopupData;

    /// <summary>
    /// Cleared so that the next test starts online.
    /// </summary>
    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("GOLF_OFFLINE", null);
        base.Dispose();
    }

    private static string[] ShownButtons() =>
        Popup.Buttons.Where(b => b.gameObject.activeInHierarchy).Select(b => b.GetComponentInChildren<Text>().text).ToArray();

    /// <summary>The level the device reports, then a few frames.</summary>
    private static void Battery(float percent, bool charging = false)
    {
        // The frames let the battery check see the new level.
        DalviRelDevice.Current.BatteryPercent = percent;
        DalviRelDevice.Current.IsCharging = charging;
        EngineHost.RunFor(0.1f);
    }

    [Fact]
    public void TheBatteryGoingDownPast10PercentWarnsOnceUntilItIsAbove20()
    {
        MainScene.Build();
        BatteryPanelUI panel = UIData.Singleton.BatteryPanelData.Ui;
        Battery(30);
        // The panel is checked only after 6 s of run time, and at 30% there is no warning.
        EngineHost.RunFor(6f);
        Assert.True(panel.Root.activeSelf);
        Assert.Equal("30%", panel.BatteryPercentage.text);
        Assert.False(Popup.Root.activeSelf);

        // Falling below 10% brings the warning.
        Battery(9);
        Assert.True(Popup.Root.activeSelf);
        Assert.Equal("LOW BATTERY", Popup.Header.text);
        MainScene.Click(Popup.Buttons[0]);
        Assert.False(Popup.Root.activeSelf);

        // Once dismissed, a dip below 10% stays quiet until the level has been above 20%. 15 is
        // not enough, but 21 re-arms the warning.
        Battery(5);
        Battery(15);
        Battery(8);
        Assert.False(Popup.Root.activeSelf);

        Battery(21);
        Battery(8);
        Assert.True(Popup.Root.activeSelf);
    }

    [Fact]
    public void ChargingHoldsTheWarningBackUntilItStops()
    {
        MainScene.Build();
        EngineHost.RunFor(6f);
        // While charging, even 5% shows the charging icon and no warning. The warning comes once
        // charging stops.
        Battery(5, charging: true);
        Assert.True(UIData.Singleton.BatteryPanelData.Ui.Charging.gameObject.activeSelf);
        Assert.False(Popup.Root.activeSelf);

        Battery(5);
        Assert.True(Popup.Root.activeSelf);
    }

    [Fact]
    public void ADisconnectedDeviceShowsNoPanelAndNoWarning()
    {
        MainScene.Build();
        // With the SecurityWrapperInitializer object inactive, neither the panel nor the warning
        // appears, even at 5%.
        SecurityWrapperInitializer.Instance.gameObject.SetActive(false);
        Battery(5);
        EngineHost.RunFor(6f);
        Assert.False(UIData.Singleton.BatteryPanelData.Ui.Root.activeSelf);
        Assert.False(Popup.Root.activeSelf);
    }

    /// <summary>The store's offline-use row: last online the days back, the limit in days; then the app starts offline.</summary>
    private void StartOffline(int daysBack, int maxDays)
    {
        // The extra minute makes the days back whole. 3 days and 1 minute count as 3, leaving 5 -
        // 3 = 2.
        DatabaseManager.UpdateLastOnlineDate(DateTime.Now.AddDays(-daysBack).AddMinutes(-1));
        // Without pooling, the connection closes on dispose, so no handle on the file outlives the
        // update.
        using (var db = new SqliteConnection("Data Source=" + Path.Combine(DataDir, "database.db") + ";Pooling=False"))
        using (var command = db.CreateCommand())
        {
            db.Open();
            command.CommandText = "UPDATE OfflineUse SET offlineDaysTimeout = $d";
            command.Parameters.AddWithValue("$d", maxDays);
            command.ExecuteNonQuery();
        }
        Environment.SetEnvironmentVariable("GOLF_OFFLINE", "1");
        StartApp();
        MainScene.Build();
    }

    [Fact]
    public void OfflineTheDaysRemainingAreToldAndPastTheLimitOnlyExitIsLeft()
    {
        // 3 days used of 5 leaves 2, and after 5 s only OK is shown.
        StartOffline(3, 5);
        Assert.Equal("OFFLINE USE", Popup.Header.text);
        Assert.Contains("You have 2 days remaining", Popup.Content.text);
        EngineHost.RunFor(5f);
        Assert.Equal(new[] { "OK" }, ShownButtons());

        // 6 days used of 5 is past the limit. Only EXIT is shown, the pop-up stays through 40 s,
        // and EXIT asks the app to quit.
        StartOffline(6, 5);
        Assert.Equal("You must connect to the Internet in order to continue using the DalviRel software.", Popup.Content.text);
        Assert.Equal(new[] { "EXIT" }, ShownButtons());
        EngineHost.RunFor(40f);
        Assert.True(Popup.Root.activeSelf);
        MainScene.Click(Popup.Buttons[0]);
        Assert.True(Application.QuitRequested);
    }

    /// <summary>
    /// When the days used equal the limit, the last day is told; 4 days of 10 shows no pop-up.
    /// </summary>
    [Theory]
    [InlineData(5, 5, "This is the last day")]
    [InlineData(4, 10, null)]
    public void OfflineTheLastDayIsToldAndEarlierDaysAreQuiet(int daysBack, int maxDays, string told)
    {
        StartOffline(daysBack, maxDays);
        Assert.Equal(told != null, Popup.Root.activeSelf);
        if (told != null)
            Assert.StartsWith(told, Popup.Content.text);
    }

    [Fact]
    public void OnlineTheDateIsKeptAndGoingOfflineCountsFromIt()
    {
        StartOffline(6, 5);
        // Starting online moves the last-online date to now. There is no pop-up, and the full 5
        // days count again once the app goes offline.
        Environment.SetEnvironmentVariable("GOLF_OFFLINE", null);
        StartApp();
        MainScene.Build();
        Assert.False(Popup.Root.activeSelf);
        DatabaseManager.GetOfflineUseInfo(out DateTime start, out int maxDays);
        Assert.InRange(DateTime.Now - start, TimeSpan.Zero, TimeSpan.FromMinutes(1));

        Environment.SetEnvironmentVariable("GOLF_OFFLINE", "1");
        // The offline notice shows after 31 s.
        EngineHost.RunFor(31f);
        Assert.Contains("You have 5 days remaining", Popup.Content.text);
    }

    [Fact]
    public void TheLoadingScreenFillsOverTheGivenTimeThenOpensTheScene()
    {
        // The active scene starts as Login so that the switch can be seen. It is set back to
        // MainNew for the tests that follow.
        SceneManager.SetActiveSceneName("Login");
        try
        {
            new GameObject("MainCanvas").tag = "MainCanvas";
            // A 2 s load: at 1.25 s the bar is about half full and Login is still active. The
            // scene opens between 2.2 s and 2.5 s.
            AsyncSceneLoadingView.LoadScene("MainNew", 2);
            var view = UnityEngine.Object.FindObjectOfType<AsyncSceneLoadingView>();
            Assert.Same(GameObject.FindWithTag("MainCanvas").transform, view.transform.parent);
            Slider bar = Get<Slider>(view, "_loadingProgressBar");
            Text percent = Get<Text>(view, "_loadingPercent");
            EngineHost.Step();
            Assert.Equal(0f.ToString("P0"), percent.text);

            EngineHost.RunFor(1.25f);
            Assert.InRange(bar.value, 0.4f, 0.6f);
            Assert.Equal("Login", SceneManager.GetActiveScene().name);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainNew", 120));
            Assert.InRange(Time.time, 2.2f, 2.5f);
            Assert.Equal(1f, bar.value);
            Assert.Equal(1f.ToString("P0"), percent.text);
        }
        finally { SceneManager.SetActiveSceneName("MainNew"); }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheDebugPanelMailsTheChosenSessionsLog(bool current)
    {
        using (SimpleSmtpServer smtp = SimpleSmtpServer.Start())
        {
            Environment.SetEnvironmentVariable("GOLF_SMTP", "127.0.0.1:" + smtp.Configuration.Port);
            Environment.SetEnvironmentVariable("GOLF_LOG_EMAIL", "dev@example.com");
            try
            {
                // Logged before the scene starts, this line is found only in the previous log. The
                // current log holds the button's own line.
                AppLog.Log("the session before");
                Environment.SetEnvironmentVariable("GOLF_PERSISTENT_DATA", Path.Combine(DataDir, "elsewhere"));
                AppLog.Log("another folder");
                Environment.SetEnvironmentVariable("GOLF_PERSISTENT_DATA", DataDir);
                MainScene.Build();
                DebugPanelData debug = UIData.Singleton.mDebugPanelData;
                debug.Show();
                MainScene.Click(current ? debug.Ui.SendCurrentLogsButton : debug.Ui.SendPrevLogsButton);

                // Waits at most 600 frames for the mail.
                Assert.True(EngineHost.RunUntil(() => smtp.ReceivedEmailCount > 0, 600));
                SmtpMessage mail = smtp.ReceivedEmail[0];
                Assert.Equal("dev@example.com", mail.ToAddresses.Single().Address);
                Attachment log = MailMessageMimeParser.ParseMessage(mail.Data).Attachments.Single();
                Assert.Equal(current ? "log.txt" : "log_previous.txt", log.Name);
                string text = new StreamReader(log.ContentStream).ReadToEnd();
                Assert.Equal(current, text.Contains("Send current log to email"));
                Assert.Equal(!current, text.Contains("the session before"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GOLF_SMTP", null);
                Environment.SetEnvironmentVariable("GOLF_LOG_EMAIL", null);
            }
        }
    }
}
