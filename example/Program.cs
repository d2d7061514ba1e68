using System;
using UnityEngine;

/// <summary>
/// The start: builds the main scene, runs its frames, has the debug panel emulate the shots of the
/// CSV file named on the command line, and prints what the displays show after each shot.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- <shots.csv>");
            return 2;
        }
        Debug.logMessageReceived += (message, stack, type) => Console.Error.WriteLine(message);
        MainScene.Build();

        DebugPanelUI panel = UIData.Singleton.mDebugPanelData.Ui;
        panel.EmulatorUiInput.text = args[0];
        MainScene.Click(panel.SaveEmulatorButton);
        MainScene.Click(panel.EmulateShotsEventListener);
        if (UnityEngine.Object.FindObjectOfType<CoroutinesTool>() == null)
            return 1;

        CGameManager game = CGameManager.instance;
        CGameManager.GAME_SUBSTATE last = game.gameSubState;
        while (UnityEngine.Object.FindObjectOfType<CoroutinesTool>() != null)
        {
            EngineHost.Step();
            if (last == CGameManager.GAME_SUBSTATE.POST_SHOT && game.gameSubState == CGameManager.GAME_SUBSTATE.TAKE_SHOT)
                Console.WriteLine(MainScene.DisplayLine());
            last = game.gameSubState;
        }
        return 0;
    }
}
