/*
 * Tests two game rules while Host.Frames advances the scene: ShooterUIManager keeps a network
 * state until its task completes, and WeaponAssembler finishes queued weapon upgrades one at a
 * time and charges item02 gold for them.
 */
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
        // STATE_LEVEL is requested while the answer is still pending, and the assertion below
        // expects STATE_NET to stay current.
        manager.Next("STATE_LEVEL");
        Host.Frames(0.1f);
        Assert.Equal("STATE_NET", manager.currentState.name);

        answer.SetResult(new ShooterResponse());
        Host.Frames(0.1f);
        // The action saw STATE_PVP, so the net state had already given way to the earlier state
        // before the action ran.
        Assert.Equal("STATE_PVP", stateInAction);
    }

    [Fact]
    public void AnUpgradeIsAssembledAfterItsOwnTimeOneAtATime()
    {
        var weapon = ShooterData.Instance.weapons[0];
        var assembler = WeaponAssembler.Instance;
        assembler.UpdateWeapon(weapon, "PART_ATT");
        assembler.DeliveryNow();
        Host.Frames(30);
        assembler.UpdateWeapon(weapon, "PART_CRI");
        assembler.UpdateWeapon(weapon, "PART_ACC");
        Host.Frames(35);
        Assert.Equal(new[] { 2, 1, 1 }, new[] { weapon.levels["PART_ATT"], weapon.levels["PART_CRI"], weapon.levels["PART_ACC"] });

        Host.Frames(30);
        Assert.Equal(2, weapon.levels["PART_CRI"]);
        // With three upgrades requested and CRI just finished, item02 is expected to have been
        // charged UPGRADE_GOLD exactly twice from its 1000.
        Assert.Equal(1000 - 2 * WeaponAssembler.UPGRADE_GOLD, ShooterData.Instance.GetItemInfo("item02").count);
    }
}
