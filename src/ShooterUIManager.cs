using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.veltevia.gameserver.shooter;
using Jalrinor;
using Jalrinor.Cs;
using Jalrinor.Excel;

/// <summary>
/// A screen of the menu, with the messages it was opened with.
/// </summary>
public class UIState {
    public string name;
    public object[] messages;
    public bool IsAvailable = true;

    public virtual void Enter() {
    }
}

/// <summary>
/// Keeps the stack of UI states: Next pushes a state, Back returns to the one below it.
/// </summary>
public class ShooterUIManager {
    private static ShooterUIManager instance;
    public bool canBack;
    public readonly List<UIState> states = new List<UIState>();

    public static ShooterUIManager Instance {
        get { return instance ?? (instance = new ShooterUIManager()); }
    }

    public UIState currentState {
        get { return states.Count > 0 ? states[states.Count - 1] : null; }
    }

    public void Next(string name, params object[] messages) {
        if(currentState != null && !currentState.IsAvailable)
            return;
        UIState state = NewState(name);
        state.name = name;
        state.messages = messages;
        states.Add(state);
        state.Enter();
    }

    public void Back() {
        if(canBack && states.Count > 1)
            states.RemoveAt(states.Count - 1);
    }

    private static UIState NewState(string name) {
        switch(name) {
            case "STATE_NET":
                return new NetState();
            case "STATE_SHOP":
            case "STATE_PVP_SHOP":
                return new ShopState();
            case "STATE_WEAPON":
                return new WeaponState();
            default:
                return new UIState();
        }
    }
}

/// <summary>
/// Waits on a server request (messages[0]) and is not available while it is out; on the answer it
/// leaves the stack and hands the response to messages[1].
/// </summary>
public class NetState : UIState, ITask {
    public override void Enter() {
        IsAvailable = false;
        SingletonScript<Handler>.Instance.Submit(this);
    }

    public bool Run() {
        Task<ShooterResponse> request = (Task<ShooterResponse>)messages[0];
        if(!request.IsCompleted)
            return false;
        IsAvailable = true;
        ShooterUIManager.Instance.states.Remove(this);
        ((Action<ShooterResponse>)messages[1])(request.Result);
        return true;
    }
}

/// <summary>
/// The shop, opened on a tab; "pvppanel" is shown in the PvP shop only.
/// </summary>
public class ShopState : UIState {
    public enum ShopTab {
        Assaults,
        Snipers,
        Chests,
        Packages
    }

    public ShopTab tab;

    public static void ShowChest(ShopTab tab) {
        ShooterUIManager.Instance.Next("STATE_SHOP", tab);
    }

    public override void Enter() {
        if(messages.Length > 0)
            tab = (ShopTab)messages[0];
        GameObjectPool.Instance.Find("pvppanel").SetActive(name == "STATE_PVP_SHOP");
    }
}

/// <summary>
/// The weapon screen, on the weapon in messages[0] or on the equipped one.
/// </summary>
public class WeaponState : UIState {
    public override void Enter() {
        WeaponInfo weapon = messages.Length > 0 ? messages[0] as WeaponInfo : null;
        GameObjectPool.Instance.FindComponent<WeaponGoList>("_UI").Reset(weapon ?? GameContext.Instance.weapon);
    }
}
