using System.Collections.Generic;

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
            default:
                return new UIState();
        }
    }
}
