using System.Collections.Generic;
using Jalrinor;
using Jalrinor.Cs;
using Jalrinor.Excel;
using Jalrinor.Scenes;
using UnityEngine;

/// <summary>
/// Moves the level screen one mission group on or back, within the groups.
/// </summary>
public class UIMissionGroupNext : ITask {
    private readonly bool next;

    public UIMissionGroupNext(bool next) {
        this.next = next;
    }

    public bool Run() {
        GameContext context = GameContext.Instance;
        context.missionGroup = Mathf.Clamp(context.missionGroup + (next ? 1 : -1), 0, ShooterData.Instance.missionGroups - 1);
        return true;
    }
}

/// <summary>
/// Without energy opens the energy shop; else spends one energy and loads the playing scene.
/// </summary>
public class UIStartMissionCheck : ITask {
    private readonly PlayingSceneParam param;

    public UIStartMissionCheck(PlayingSceneParam param) {
        this.param = param;
    }

    public bool Run() {
        if(ShooterData.Instance.GetEnergyInfo().count <= 0) {
            ShooterUIManager.Instance.Next("STATE_ENERGY");
        } else {
            ShooterData.Instance.UpdateItemInfo("Use", "energy", -1, true, true);
            SceneManager.Instance.SetSceneParam("ShooterPlaying", param);
            SceneManager.Instance.LoadLevelAsync("ShooterPlaying", SingletonScript<Handler>.Instance);
        }
        return true;
    }
}

/// <summary>
/// Opens the device keyboard and, once it is done, puts the typed text on the label.
/// </summary>
public class NameInputTask : ITask {
    private readonly string labelName;
    private TouchScreenKeyboard keyboard;

    public NameInputTask(string labelName) {
        this.labelName = labelName;
    }

    public bool Run() {
        UILabel label = GameObjectPool.Instance.FindComponent<UILabel>(labelName);
        if(keyboard == null)
            keyboard = TouchScreenKeyboard.Open(label.text);
        if(!keyboard.done)
            return false;
        label.text = keyboard.text;
        return true;
    }
}

/// <summary>
/// Moves the weapon screen one weapon on or back.
/// </summary>
public class UIWeaponGoNext : ITask {
    private readonly bool next;

    public UIWeaponGoNext(bool next) {
        this.next = next;
    }

    public bool Run() {
        WeaponGoList go = GameObjectPool.Instance.FindComponent<WeaponGoList>("_UI");
        go.Show(Mathf.Clamp(go.currentIndex + (next ? 1 : -1), 0, go.gameObjects.Count - 1));
        return true;
    }
}

/// <summary>
/// Equips the next weapon the player owns.
/// </summary>
public class UIWeaponSwap : ITask {
    public bool Run() {
        List<WeaponInfo> owned = ShooterData.Instance.weapons.FindAll(weapon => weapon.isOwned);
        GameContext.Instance.weapon = owned[(owned.IndexOf(GameContext.Instance.weapon) + 1) % owned.Count];
        return true;
    }
}

/// <summary>
/// Moves target to dest's position and rotation over the given seconds, frame by frame.
/// </summary>
public class GotoTask : ITask {
    private readonly Transform target, dest;
    private readonly float seconds;
    private readonly Vector3 startPosition;
    private readonly Quaternion startRotation;
    private float passed;

    public GotoTask(Transform target, Transform dest, float seconds) {
        this.target = target;
        this.dest = dest;
        this.seconds = seconds;
        startPosition = target.position;
        startRotation = target.rotation;
    }

    public bool Run() {
        passed += Time.deltaTime;
        float t = Mathf.Clamp01(passed / seconds);
        target.position = Vector3.Lerp(startPosition, dest.position, t);
        target.rotation = Quaternion.Lerp(startRotation, dest.rotation, t);
        return t >= 1f;
    }
}
