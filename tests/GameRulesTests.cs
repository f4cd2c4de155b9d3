using System;
using System.Threading.Tasks;
using com.veltevia.gameserver.shooter;
using Xunit;

public class GameRulesTests : SceneTest
{
    [Fact]
    public void NetStateHoldsTheMenuUntilTheAnswerThenLeavesBeforeItsAction()
    {
        var manager = ShooterUIManager.Instance;
        manager.Next("STATE_PVP");
        var answer = new TaskCompletionSource<ShooterResponse>();
        string stateInAction = null;
        manager.Next("STATE_NET", answer.Task, new Action<ShooterResponse>(r => stateInAction = manager.currentState.name));
        manager.Next("STATE_LEVEL");
        Frames(0.1f);
        Assert.Equal("STATE_NET", manager.currentState.name);

        answer.SetResult(new ShooterResponse());
        Frames(0.1f);
        Assert.Equal("STATE_PVP", stateInAction);
    }
}
