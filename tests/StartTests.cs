/*
 * Checks that MainUIStateChanger opens the state named in the ShooterMain scene param and that
 * Back is refused until a second has passed. Also checks that Next is refused while the current
 * state is unavailable and that the event manager stops calling a listener after Unregister.
 */
using System.Collections.Generic;
using Jalrinor.Events;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void StartOpensTheParamStateAndAllowsBackAfterASecond()
    {
        ShooterSceneParam.GetSceneParam<MainSceneParam>("ShooterMain").uiStateName = "STATE_PVP";
        new GameObject("Main").AddComponent<MainUIStateChanger>();
        Host.Frames(0.1f);
        var manager = ShooterUIManager.Instance;
        Assert.Equal("STATE_PVP", manager.currentState.name);

        manager.Next("STATE_LEVEL");
        // Back right after Next is ignored; after one second it returns to STATE_PVP.
        manager.Back();
        Assert.Equal("STATE_LEVEL", manager.currentState.name);
        Host.Frames(1f);
        manager.Back();
        Assert.Equal("STATE_PVP", manager.currentState.name);
    }

    [Fact]
    public void NextIsRefusedWhileTheCurrentStateIsNotAvailable()
    {
        var manager = ShooterUIManager.Instance;
        manager.Next("STATE_MAIN");
        // With the current state marked unavailable, Next leaves STATE_MAIN in place.
        manager.currentState.IsAvailable = false;
        manager.Next("STATE_LEVEL");
        Assert.Equal("STATE_MAIN", manager.currentState.name);
    }

    [Fact]
    public void EventManagerStopsCallingAnUnregisteredListener()
    {
        var heard = new List<string>();
        System.Action<string> listener = e => heard.Add(e);
        EventManager.Instance.Register(listener);
        EventManager.Instance.Post("one");
        EventManager.Instance.Unregister(listener);
        EventManager.Instance.Post("two");
        Assert.Equal(new[] { "one" }, heard);
    }
}
