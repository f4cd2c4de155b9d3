/*
 * On start, opens the UI state named in the ShooterMain scene parameters with its messages, then
 * enables back navigation after a delay of 1.
 */
using Jalrinor;
using Jalrinor.Cs;
using Jalrinor.UI;
using UnityEngine;

public class MainUIStateChanger : MonoBehaviour {
    void Start() {
        MainSceneParam param = ShooterSceneParam.GetSceneParam<MainSceneParam>("ShooterMain");
        ShooterUIManager.Instance.Next(param.uiStateName, param.messages);
        SingletonScript<Handler>.Instance.HandleDelay(_ => ShooterUIManager.Instance.canBack = true, 1);
     }
}
