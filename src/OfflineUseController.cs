/*
 * Works out how many days of offline use are left, counting from a start date stored in the
 * database, and shows a popup when that allowance is nearly or fully spent. CheckOfflineUse reads
 * the start date and the allowed day count from DatabaseManager, subtracts the days already spent
 * and picks one of three popups. UpdateLastOnlineDate writes the current time back through
 * DatabaseManager. The popups differ in their text, in their button delay and in whether their
 * single button hides the popup or quits the application.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;

public static class OfflineUseController
{
    private const string WarningHeader = "OFFLINE USE";
    private const string WarningMessageDays = "You have {0} days remaining of offline use. You must connect to the Internet in order to continue using the DalviRel software. This helps us maintain security and ensure your data is able to sync.";
    private const string WarningMessageLastDay = "This is the last day you may use the software in offline mode. You must connect to the Internet in order to continue using the DalviRel software. This helps us maintain security and ensure your data is able to sync.";
    private const string WarningMessageDenied = "You must connect to the Internet in order to continue using the DalviRel software.";

    public static void CheckOfflineUse()
    {
        var startDate = DateTime.Now;
        
        int maxDays;
        DatabaseManager.GetOfflineUseInfo(out startDate, out maxDays);

        var timeSpent = DateTime.Now - startDate;
        // Only whole elapsed days count, because TimeSpan.Days truncates: 2 days and 23 hours
        // gives 2.
        var daysSpent = timeSpent.Days;
        var daysRemaining = maxDays - daysSpent;

        // With maxDays 30, spending 27 days leaves 3 and shows the countdown warning. Spending 30
        // leaves 0 and shows the last-day popup, and spending 31 leaves -1 and shows the exit-only
        // popup. Six or more days remaining shows nothing.
        if (daysRemaining <= 5 && daysRemaining > 0)
        {
            ShowDaysRemainingWarning(daysRemaining);
        }
        else if (daysRemaining == 0)
        {
            ShowLastDayWarning();
        }
        else if (daysRemaining < 0)
        {
            ShowSoftwareUnavailableWarning();
        }
    }

    public static void UpdateLastOnlineDate()
    {
        DatabaseManager.UpdateLastOnlineDate(DateTime.Now);
    }

    private static void ShowSoftwareUnavailableWarning()
    {
        var buttons = new List<MenuPopupData.MenuPopupButton>();

        var exitButton = new MenuPopupData.MenuPopupButton();
        // This popup's only button quits the application and AutoHide is false, so the user cannot
        // dismiss it and go on working.
        exitButton.ButtonHandler += () => { Application.Quit(); };
        exitButton.ButtonHeader = "EXIT";

        buttons.Add(exitButton);

        var menuPopupParams = new MenuPopupData.MenuPopupParams
        {
            AutoHide = false,
            Buttons = buttons,
            Content = WarningMessageDenied,
            Header = WarningHeader,
            ShowButtonsDelay = 0f
        };

        UIData.Singleton.MenuPopupData.Show(menuPopupParams);
    }

    private static void ShowLastDayWarning()
    {
        var buttons = new List<MenuPopupData.MenuPopupButton>();

        var exitButton = new MenuPopupData.MenuPopupButton();
        // The OK button only hides the popup. The popup is passed a ShowButtonsDelay of 5, where
        // the exit-only popup uses 0.
        exitButton.ButtonHandler = UIData.Singleton.MenuPopupData.HidePopup;
        exitButton.ButtonHeader = "OK";

        buttons.Add(exitButton);

        var menuPopupParams = new MenuPopupData.MenuPopupParams
        {
            AutoHide = false,
            Buttons = buttons,
            Content = WarningMessageLastDay,
            Header = WarningHeader,
            ShowButtonsDelay = 5f
        };

        UIData.Singleton.MenuPopupData.Show(menuPopupParams);
    }

    private static void ShowDaysRemainingWarning(int daysRemaining)
    {
        var buttons = new List<MenuPopupData.MenuPopupButton>();

        var exitButton = new MenuPopupData.MenuPopupButton();
        exitButton.ButtonHandler = UIData.Singleton.MenuPopupData.HidePopup;
        exitButton.ButtonHeader = "OK";

        buttons.Add(exitButton);

        var menuPopupParams = new MenuPopupData.MenuPopupParams
        {
            AutoHide = false,
            Buttons = buttons,
            Content = string.Format(WarningMessageDays, daysRemaining),
            Header = WarningHeader,
            ShowButtonsDelay = 5f
        };

        UIData.Singleton.MenuPopupData.Show(menuPopupParams);
    }
}
