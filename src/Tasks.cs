using Jalrinor;
using Jalrinor.Cs;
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
