/*
 * Answers taps on the dialog's two buttons by object name, running onOk or onCancel of the Message
 * that the current UI state holds first. Other names return false, and a null action is skipped
 * while the tap still counts as handled.
 */
using System;
using System.Linq;
using Jalrinor.UI;

/// <summary>
/// The dialog whose OK and cancel buttons run the actions of the current state's Message.
/// </summary>
public class TipsDialog : UIHandler {
    public override bool OnHandleAction(UIAction uiAction, string actionValue, UIEvent uiEvent) {
        // A state with no messages, or whose first one is not a Message, leaves every tap
        // unhandled.
        Message message = ShooterUIManager.Instance.currentState.messages.FirstOrDefault() as Message;
        if(message == null)
            return false;
        switch(uiEvent.gameObject.name) {
            case "tips_dialog_btn01":
                message.onOk?.Invoke();
                return true;
            case "tips_dialog_close01":
                message.onCancel?.Invoke();
                return true;
        }
        return false;
    }

    public class Message {
        public string title, content, cancelText, okText;
        public Action onOk, onCancel;
        public bool showCancel;

        public Message(string title, string content, string cancelText, string okText, Action onOk, Action onCancel, bool showCancel) {
            this.title = title;
            this.content = content;
            this.cancelText = cancelText;
            this.okText = okText;
            this.onOk = onOk;
            this.onCancel = onCancel;
            this.showCancel = showCancel;
        }
    }
}
