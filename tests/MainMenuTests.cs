/*
 * Drives the main menu through taps on named buttons in the scene that Host.BuildScene assembles.
 * Each test then checks the resulting UI state name, the item counts in ShooterData or the fields
 * of GameContext. The SceneTest base gives each test a fresh scene, and the assertions imply a
 * start of 1000 item02. The helpers read the current state, item counts, the toast label and the
 * weapon list, and Post raises a purchase result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.veltevia.gameserver.shooter;
using Jalrinor;
using Jalrinor.Events;
using Jalrinor.Excel;
using Jalrinor.Scenes;
using Jalrinor.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// Each menu job through MainUIHandler, on the scene the example builds.
/// </summary>
public class MainMenuTests : SceneTest
{
    private readonly ShooterUIManager manager;

    public MainMenuTests()
    {
        // The scene is built first so that the manager instance taken next belongs to it.
        Host.BuildScene();
        manager = ShooterUIManager.Instance;
    }

    private string State => manager.currentState.name;

    private static int Count(string id) => ShooterData.Instance.GetItemInfo(id).count;

    private static string Toast => UIToaster.Instance.GetComponent<UILabel>().text;

    private static WeaponGoList Weapons => GameObjectPool.Instance.FindComponent<WeaponGoList>("_UI");

    /// <summary>
    /// Raises a successful ItemInfoEvent as a completed purchase would; the tests put the bought
    /// item's key in price and set ID only for part fragments.
    /// </summary>
    private static void Post(string price, string id = null)
    {
        var item = new ItemInfo { price = price, ID = id };
        EventManager.Instance.Post(new ShooterData.ItemInfoEvent(item, ShooterData.ItemInfoEvent.Type.Success));
    }

    [Fact]
    public void ScreensOpenAndClose()
    {
        // Set beforehand so that the assertion shows entering PVP replaces the name with
        // guest_name.
        GameContext.Instance.player_name = "Bob";
        Host.Tap("mainmenu_01_btn06");
        Assert.Equal(("STATE_PVP", "guest_name"), (State, GameContext.Instance.player_name));
        Host.Tap("pvp_pvpshopButton");
        Assert.True(GameObjectPool.Instance.Find("pvppanel").active);
        Host.Tap("pvpshop_01_close01");
        Host.Tap("pvp_01_btn01");
        Assert.Equal("STATE_MAIN", State);
        Host.Tap("mainmenu_01_btn03");
        Host.Tap("mainmenu_01_btn04");
        // Opening the shop from the main menu is expected to hide the PVP panel and clear both
        // setting flags.
        Assert.Equal(("STATE_SHOP", false, false, false), (State, GameObjectPool.Instance.Find("pvppanel").active, GameContext.Instance.setting_shop, GameContext.Instance.setting_moregames));
    }

    [Fact]
    public void EnergyFrameToastsWhenFullElseOpensTheEnergyShop()
    {
        // With energy full the frame only toasts and the state stays STATE_MAIN; after one energy
        // is spent, the frame tap opens the energy shop.
        Host.Tap("level_01_frame20");
        Assert.Equal(("STATE_MAIN", "Full Of Energy"), (State, Toast));
        ShooterData.Instance.UpdateItemInfo("Use", "energy", -1, true, true);
        Host.Tap("mainmenu_01_frame20");
        Assert.Equal("STATE_ENERGY", State);
    }

    [Fact]
    public void RenameNeedsANameAndCashThenReachesTheServer()
    {
        var posted = new List<string>();
        EventManager.Instance.Register<ShooterData.ItemInfoEvent>(e => posted.Add(e.type + " " + e.itemInfo.price));
        // Supplies the line that the name input frame reads, so the rename ends with Bob.
        Console.SetIn(new StringReader("Bob\n"));
        Host.Tap("mainmenu_01_btn06");
        Host.Tap("pvp_rename");
        Host.Tap("tips_dialog_btn01");
        // No name has been entered yet, so confirming only toasts and the cost dialog stays open.
        Assert.Equal(("STATE_NAME_COST", "Name can not be null!"), (State, Toast));

        Host.Tap("pvp_name_inputframe01");
        // Using one item01 makes the next confirm post NotEnough instead of renaming; buying one
        // back lets the third confirm go through, leaving 0 and setting both the context name and
        // the client name.
        ShooterData.Instance.UpdateItemInfo("Use", "item01", -1, true, true);
        Host.Tap("tips_dialog_btn01");
        Assert.Equal(new[] { "NotEnough item01" }, posted);
        ShooterData.Instance.UpdateItemInfo("Buy", "item01", 1, true, true);
        Host.Tap("tips_dialog_btn01");
        Assert.Equal(("STATE_PVP", 0, "Bob", "Bob"), (State, Count("item01"), GameContext.Instance.player_name, ShooterClientPool.Instance.UserName));
    }

    [Fact]
    public void CollectedRewardsAreAddedButMedalAndScoreThenThePvpScreenOpens()
    {
        // A response with no rewards leaves the menu on STATE_MAIN.
        MainUIHandler.CheckReward(new ShooterResponse());
        Assert.Equal("STATE_MAIN", State);
        var response = new ShooterResponse { RewardRank = 2, Rewards = new ShooterResponse.Types.RewardInfo() };
        foreach (var (id, count) in new[] { ("item02", 100), ("medal", 5), ("score", 7), ("Fragment1", 1) })
        {
            response.Rewards.RewardList.Add(new ShooterResponse.Types.Reward { ItemId = id, ItemCount = count });
        }
        MainUIHandler.CheckReward(response);
        // RewardRank 2 is expected to appear as #3 in the dialog text, one above the value sent.
        Assert.Contains("#3", ((TipsDialog.Message)manager.currentState.messages[0]).content);
        Assert.Equal("item02 x100\nmedal x5\nscore x7\nFragment1 x1", GameObjectPool.Instance.FindComponent<UILabel>("PvpRewardedAdapter").text);

        Host.Tap("tips_dialog_btn01");
        // Only item02 and Fragment1 are credited: 1000 + 100 gives 1100, while medal and score
        // stay 0 even though the label listed them.
        Assert.Equal((1100, 0, 0, 1), (Count("item02"), Count("medal"), Count("score"), Count("Fragment1")));
        Assert.Equal(("STATE_PVP", true), (State, ShooterClientPool.Instance.RewardsCollected));
    }

    [Fact]
    public void SuccessfulPurchasesLeadToTheirScreens()
    {
        // The price key picks the screen: item02 opens gold, Fragment1 opens STATE_SLYDER,
        // Fragment4 only toasts, and an ID of part_frag01 opens the part fragment screen.
        Post("item02");
        Assert.Equal("STATE_GOLD", State);
        Post("Fragment1");
        Assert.Equal("STATE_SLYDER", State);
        Post("Fragment4");
        Assert.Equal("More details in PVP Shop", Toast);
        Post("none", "part_frag01");
        Assert.Equal("STATE_PARTFRAG", State);
    }

    [Fact]
    public void MissionGroupsAndWeaponsPageWithinBoundsAndSwapSkipsUnowned()
    {
        // Three forward taps and one back tap are expected to land on group 1, showing that
        // forward paging is held at a last group.
        for (int i = 0; i < 3; i++)
        {
            Host.Tap("level_01_btn51");
        }
        Host.Tap("level_01_btn52");
        Assert.Equal(1, GameContext.Instance.missionGroup);

        Host.Tap("weapon_01_btn51");
        Assert.Equal(1, Weapons.currentIndex);
        // Paging the weapon list also moves the shared camera to the Camera_All point of the
        // weapon now shown.
        Assert.Equal(Weapons.gameObjects[1].transform.Find("Weapon/Camera_All").position, Weapons.goCamera.transform.position);
        // The main menu swap moves to weapon02 and the ready screen swap moves back to weapon01.
        Host.Tap("mainmenu_01_change01");
        Assert.Equal("weapon02", GameContext.Instance.weapon.ID);
        Host.Tap("ready_01_change01");
        Assert.Equal("weapon01", GameContext.Instance.weapon.ID);
    }

    [Fact]
    public void WeaponScreenOpensOnTheButtonsWeaponAndSpecialSaleOnTheFirstUnowned()
    {
        // The button carries its weapon in obj, and the weapon screen opens on that weapon.
        Host.Button("ready_01_gunneed02").obj = ShooterData.Instance.weapons[1];
        Host.Tap("ready_01_gunneed02");
        Assert.Equal(("STATE_WEAPON", "weapon02"), (State, Weapons.GetCurrent().ID));
        Assert.StartsWith("weapon02", GameObjectPool.Instance.FindComponent<UILabel>("weapon_01_label01").text);
        Host.Tap("mainmenu_01_special_txt01");
        Assert.Equal("STATE_SPECIALSALE", State);
        // The special sale receives weapons[2], the first weapon that the starting data leaves
        // unowned.
        Assert.Same(ShooterData.Instance.weapons[2], manager.currentState.messages[0]);
    }

    [Fact]
    public void StartingAMissionSpendsEnergyAndLoadsTheLevel()
    {
        Host.Tap("ready_01_start01");
        // One start spends one energy, loads ShooterPlaying and leaves a PlayingSceneParam for it;
        // with energy at 0, starting opens the energy shop and spends nothing.
        Assert.Equal((4, "ShooterPlaying"), (Count("energy"), Application.loadedLevelName));
        Assert.IsType<PlayingSceneParam>(SceneManager.Instance.GetSceneParam("ShooterPlaying"));
        ShooterData.Instance.UpdateItemInfo("Use", "energy", -4, true, true);
        Host.Tap("ready_01_start01");
        Assert.Equal(("STATE_ENERGY", 0), (State, Count("energy")));
    }

    [Fact]
    public void PartViewMovesTheCameraToThePartOfAnOwnedWeapon()
    {
        Host.Tap("weapon_01_btn51");
        // Index 1 is owned, so the PART_CRI part button sets the part and a forward offset and
        // moves the camera to that part's point.
        Host.Tap("weapon_01_panel52/weapon_01_btn31");
        Assert.Equal(("PART_CRI", Vector3.forward), (Weapons.currentPart, Weapons.positionOffset));
        Assert.Equal(Weapons.gameObjects[1].transform.Find("Weapon/Camera_BaoJi").position, Weapons.goCamera.transform.position);
        Host.Tap("weapon_01_btn51");
        // A second forward tap reaches index 2, the unowned weapon, where a part tap leaves
        // currentPart empty.
        Host.Tap("weapon_01_panel51/weapon_01_btn31");
        Assert.Equal("", Weapons.currentPart);
    }

    [Fact]
    public void UpgradeOptionAndDeliveryPayAndRaiseTheChosenPart()
    {
        // With no part chosen, the gold upgrade spends nothing.
        Host.Tap("weapon_01_btn10");
        Assert.Equal(1000, Count("item02"));
        Host.Tap("weapon_01_panel51/weapon_01_btn31");
        Host.Tap("weapon_01_btn10");
        // With PART_ATT chosen, 100 gold buys level 1, delivery brings item01 to 480 for level 2,
        // and the option costs 50 more item01 for level 3.
        Assert.Equal((900, 1), (Count("item02"), Weapons.GetCurrent().levels["PART_ATT"]));
        Host.Tap("weapon_01_btn11");
        Assert.Equal((480, 2), (Count("item01"), Weapons.GetCurrent().levels["PART_ATT"]));
        Host.Tap("weapon_01_panel51/weapon_01_btn31");
        Host.Tap("weapon_01_btn10option");
        Assert.Equal((430, 3), (Count("item01"), Weapons.GetCurrent().levels["PART_ATT"]));
        Assert.Contains("PART_ATT:3", GameObjectPool.Instance.FindComponent<UILabel>("weapon_01_label01").text);
    }

    [Fact]
    public void ShopTabsOpenTheShopAndChestRewardsReturnToTheShopTheyCameFrom()
    {
        Host.Tap("special_01_btnsniper");
        Assert.Equal(ShopState.ShopTab.Snipers, ((ShopState)manager.currentState).tab);
        Host.Tap("pvp_pvpshopButton");
        // Closing a chest reward returns to the shop it was opened from: the PVP shop first, then
        // the regular shop.
        manager.Next("STATE_CHESTREWARD1");
        Host.Tap("chestreward1_dialog_btn01");
        Assert.Equal("STATE_PVP_SHOP", State);
        Host.Tap("special_01_btnchest");
        manager.Next("STATE_CHESTREWARD1");
        Host.Tap("chestreward1_dialog_btn01");
        Assert.Equal("STATE_SHOP", State);
    }

    [Fact]
    public void SensitivityStepsByATenthWithinZeroAndOne()
    {
        // Steps of 0.1 stop at 1.0, and eleven steps down from 1.0 would pass zero but stay at
        // 0.0.
        for (int i = 0; i < 6; i++)
        {
            Host.Tap("setting_01_add01");
        }
        Assert.Equal("1.0", GameObjectPool.Instance.FindComponent<UILabel>("Settings").text);
        for (int i = 0; i < 11; i++)
        {
            Host.Tap("setting_01_add02");
        }
        Assert.Equal((0f, "0.0"), (GameContext.Instance.setting_controll, GameObjectPool.Instance.FindComponent<UILabel>("Settings").text));
    }

    [Fact]
    public void WatchingAVideoGivesTenGold()
    {
        // One watched video adds 10 gold, taking 1000 to 1010, and records a watch time.
        Host.Tap("mainmenu_01_quest01");
        Assert.Equal(1010, Count("item02"));
        Assert.NotEqual(default, CytarenSdk.LastWatchTime);
    }

    [Fact]
    public void QuitFadesToBlackThenReleasesTheSdkAndQuits()
    {
        Host.Frames(0.5f);
        Host.Button("quitgame_01_btn03").OnClick();
        // The fade starts at once but quitting waits; 0.2 s later the game has quit and the SDK is
        // released.
        Assert.True(GameObjectPool.Instance.Find("black").active);
        Assert.False(Engine.quit);
        Host.Frames(0.2f);
        Assert.True(Engine.quit && CytarenSdk.Instance.Released);
    }

    [Fact]
    public void TapsTooCloseTogetherOrWhileClicksAreOffAreIgnored()
    {
        var pvp = Host.Button("mainmenu_01_btn06");
        var level = Host.Button("mainmenu_01_mission01");
        Host.Frames(0.5f);
        // Of two taps in the same frame only the first changes the state, and 0.6 s later a tap is
        // still ignored while canClick is false.
        pvp.OnClick();
        level.OnClick();
        Assert.Equal("STATE_PVP", State);
        Host.Frames(0.6f);
        UnityEngine.Object.FindObjectOfType<MainUIHandler>().canClick = false;
        level.OnClick();
        Assert.Equal("STATE_PVP", State);
    }
}
