using Jalrinor.Cs;
using Jalrinor.UI;

/// <summary>
/// The base of the game's UI handlers: state changes go through ShooterUIManager, tasks through
/// the Handler.
/// </summary>
public class ShooterUIHandler : UIHandler {
    public virtual void Awake() {
    }

    public virtual void BackState() {
        ShooterUIManager.Instance.Back();
    }

    public void ChangeState(string name, params object[] messages) {
        ShooterUIManager.Instance.Next(name, messages);
    }

    public void Submit(ITask task) {
        SingletonScript<Handler>.Instance.Submit(task);
    }
}
