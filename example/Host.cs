// The host's part of the main scene: what Unity, the scene and NGUI would do. It builds the scene
// objects, runs frames and delivers taps; no game logic lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrinor.UI;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
    private static readonly Dictionary<string, NGUIClick> buttons = new Dictionary<string, NGUIClick>();

    /// <summary>
    /// Reads one tapped object's name per line ("panel/button" where the parent matters) and prints
    /// what the menu shows after each tap.
    /// </summary>
    public static void Main()
    {
        BuildScene();
        Print();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                Tap(line.Trim());
                Print();
            }
        }
    }

    /// <summary>
    /// The main scene's objects, then a second of frames: the start opens its state.
    /// </summary>
    public static void BuildScene()
    {
        Engine.Reset();
        buttons.Clear();
        new GameObject("_UI").AddComponent<WeaponGoList>().goCamera = new GameObject("Camera");
        Label("Settings").gameObject.AddComponent<SettingAdapter>();
        Label("PvpRewardedAdapter").gameObject.AddComponent<PvpRewardedAdapter>();
        Label("pvp_name_txt104");
        Label("weapon_01_label01");
        var black = new GameObject("black");
        black.AddComponent<UISprite>().enabled = false;
        black.AddComponent<TweenAlpha>();
        black.SetActive(false);
        new GameObject("pvppanel").SetActive(false);
        new GameObject("MainUIHandler").AddComponent<MainUIHandler>();
        new GameObject("MainUIStateChanger").AddComponent<MainUIStateChanger>();
        new GameObject("TipsDialog").AddComponent<TipsDialog>();
        Frames(1f);
    }

    private static UILabel Label(string name)
    {
        return new GameObject(name).AddComponent<UILabel>();
    }

    public static void Frames(float seconds)
    {
        for (int i = 0; i < seconds * 30; i++)
        {
            Engine.Update(1f / 30);
        }
    }

    /// <summary>
    /// The button at path, made on first use; "tips_dialog_*" buttons go to the dialog, the rest
    /// to the main menu's handler.
    /// </summary>
    public static NGUIClick Button(string path)
    {
        NGUIClick button;
        if (!buttons.TryGetValue(path, out button))
        {
            var names = path.Split('/');
            var gameObject = new GameObject(names.Last());
            if (names.Length > 1)
            {
                gameObject.transform.parent = new GameObject(names[0]).transform;
            }
            button = buttons[path] = gameObject.AddComponent<NGUIClick>();
            button.handler = names.Last().StartsWith("tips_dialog_") ? Object.FindObjectOfType<TipsDialog>() : Object.FindObjectOfType<MainUIHandler>();
        }
        return button;
    }

    public static void Tap(string path)
    {
        Frames(0.5f);
        Button(path).OnClick();
        Frames(1f);
    }

    private static void Print()
    {
        var data = ShooterData.Instance;
        Console.WriteLine("state: " + ShooterUIManager.Instance.currentState.name);
        Console.WriteLine("energy: " + data.GetEnergyInfo().count + "  cash: " + data.GetItemInfo("item01").count + "  gold: " + data.GetItemInfo("item02").count);
        foreach (var label in Object.FindObjectsOfType<UILabel>(true).Where(l => l.text.Length > 0))
        {
            Console.WriteLine("  " + label.name + ": " + label.text.Replace("\n", ", "));
        }
    }
}
