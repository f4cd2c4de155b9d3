/*
 * Routes taps in the main menu, weapon, shop, PVP and settings screens to UI state changes, tasks
 * or data updates. OnHandleAction picks a branch from the tapped object's name and uses a shared
 * debounce timestamp, so taps closer than half a second apart are dropped. Awake registers
 * OnItemInfoEvent for item events and OnDestroy unregisters it, so the handler only reacts while
 * it exists. OnItemInfoEvent turns a successful item event into a follow-up screen or toast. The
 * static CheckReward shows the weekly PVP prize dialog and, on collect, grants the rewards and
 * reports them to the server.
 */
using System;
using System.Linq;
using Dev;
using com.veltevia.gameserver.shooter;
using Jalrinor;
using Jalrinor.Cs;
using Jalrinor.Events;
using Jalrinor.Excel;
using Jalrinor.UI;
using UnityEngine;

public class MainUIHandler : ShooterUIHandler {
    /// <summary>
    /// While false, OnHandleAction ignores every tap before the debounce check, so blocked taps do
    /// not move the debounce window.
    /// </summary>
    public bool canClick = true;
    /// <summary>
    /// Real time of the last accepted tap, taken from Time.realtimeSinceStartup. It starts at 0, so
    /// taps in the first half second after startup are also dropped.
    /// </summary>
    private float lastAction;
    public override void Awake() {
        base.Awake();
        // Paired with the Unregister in OnDestroy; without it, the event manager could keep
        // calling a destroyed handler.
        EventManager.Instance.Register<ShooterData.ItemInfoEvent>(OnItemInfoEvent);
    }

    public override void BackState() {
        base.BackState();
    }

    /// <summary>
    /// Returns without any UI change when the response is null, reports no rewards, or has a null
    /// reward container. Otherwise it fills the PvpRewardedAdapter list and opens
    /// STATE_PVP_REWARDED on top of the current state.
    /// </summary>
    public static void CheckReward(ShooterResponse response)
    {
        if(response == null || !response.HasRewards || response.Rewards == null)
            return;
        ShooterUIManager.Instance.currentState.IsAvailable = true;
        // The item list is set before Reset so the adapter rebuilds from the new rewards.
        GameObjectPool.Instance.FindComponent<PvpRewardedAdapter>("PvpRewardedAdapter").Items = response.Rewards.RewardList.ToList();
        GameObjectPool.Instance.FindComponent<PvpRewardedAdapter>("PvpRewardedAdapter").Reset();
        // RewardRank is zero-based for display: a RewardRank of 0 is shown as "#1".
        ShooterUIManager.Instance.Next("STATE_PVP_REWARDED", new TipsDialog.Message(string.Empty, "Weekly Prize Winner\n[00ff00]Rank:  #" + (response.RewardRank + 1L) + "[-]", string.Empty, "COLLECT", () => {
            for(int index = 0; index < response.Rewards.RewardList.Count; ++index) {
                ShooterResponse.Types.Reward reward = response.Rewards.RewardList[index];
                // Medal and score entries are not added to the local item store here.
                if(reward.ItemId == "medal" || reward.ItemId == "score")
                    continue;
                ShooterData.Instance.UpdateItemInfo("Reward", reward.ItemId, reward.ItemCount, true, false);
            }
            // After the local grant, the Rewarded request runs through STATE_NET, and the PVP
            // screen opens only when its response arrives.
            ShooterUIManager.Instance.Next("STATE_NET", ShooterClientPool.Instance.Rewarded(),
                    new Action<ShooterResponse>(_ => ShooterUIManager.Instance.Next("STATE_PVP")));
        }, null, false));
    }

    void OnDestroy() {
        EventManager.Instance.Unregister<ShooterData.ItemInfoEvent>(OnItemInfoEvent);
    }

    /// <summary>
    /// Always returns false. Any exception from a branch is logged and swallowed, so one bad tap
    /// does not break the menu.
    /// </summary>
    public override bool OnHandleAction(UIAction uiAction, string actionValue, UIEvent uiEvent) {
        if(!canClick)
            return false;
        // Time.realtimeSinceStartup ignores timeScale, so the window holds while the game is
        // paused. Example: taps at 10.0 s, 10.3 s and 10.6 s are accepted, rejected (0.3 < 0.5)
        // and accepted, because a rejected tap does not update lastAction.
        if(Time.realtimeSinceStartup - lastAction < 0.5f)
            return false;
        lastAction = Time.realtimeSinceStartup;
        try {
            // Branches key on the tapped GameObject's name, so renaming a prefab object silently
            // disables its branch.
            switch(uiEvent.gameObject.name) {
                case "mainmenu_01_mission01":
                    ChangeState("STATE_LEVEL");
                    break;
                case "mainmenu_01_btn01":
                    ChangeState("STATE_SETTING");
                    break;
                case "mainmenu_01_btn04":
                    GameContext.Instance.setting_moregames = false;
                    break;
                case "mainmenu_01_btn06":
                    GameContext.Instance.player_name = "guest_name";
                    ChangeState("STATE_PVP");
                    FlurryLogger.Instance.PVP_Pressed();
                    break;
                case "pvp_name_inputframe01":
                    Submit(new NameInputTask("pvp_name_txt104"));
                    break;
                case "pvp_pvprefreshButton":
                    ChangeState("STATE_PVP");
                    break;
                // The same top-bar frame appears on several screens, so each screen's copy is
                // listed here and leads to the same target.
                case "mainmenu_01_frame20":
                case "slyder_01_frame20":
                case "level_01_frame20":
                case "ready_01_frame20":
                case "special_01_frame20":
                case "weapon_01_frame20":
                case "pvp_01_frame20":
                    ItemInfo energyInfo = ShooterData.Instance.GetEnergyInfo();
                    // At or above the limit the energy screen is not opened. For example, count 5
                    // with count_limit 5 shows only the toast.
                    if(energyInfo.count >= energyInfo.count_limit)
                        UIToaster.Instance.Toast("Full Of Energy");
                    else
                        ChangeState("STATE_ENERGY");
                    break;
                case "mainmenu_01_frame21":
                case "slyder_01_frame21":
                case "level_01_frame21":
                case "ready_01_frame21":
                case "special_01_frame21":
                case "weapon_01_frame21":
                case "pvp_01_frame21":
                    ChangeState("STATE_GOLD");
                    break;
                case "mainmenu_01_frame22":
                case "slyder_01_frame22":
                case "level_01_frame22":
                case "ready_01_frame22":
                case "special_01_frame22":
                case "weapon_01_frame22":
                case "pvp_01_frame22":
                    ChangeState("STATE_CASH");
                    break;
                case "mainmenu_01_btn02":
                    ChangeState("STATE_SLYDER");
                    break;
                case "mainmenu_01_btn10":
                    ChangeState("STATE_DAILYCHALLENGE");
                    break;
                case "mainmenu_01_btn11":
                    ChangeState("STATE_ACHIEVEMENT");
                    break;
                case "mainmenu_01_btn12":
                    ChangeState("STATE_DAILYREWARD");
                    break;
                case "mainmenu_01_btn13":
                    ChangeState("STATE_CARD");
                    break;
                case "mainmenu_01_btn03":
                    ChangeState("STATE_SHOP");
                    GameContext.Instance.setting_shop = false;
                    break;
                case "pvp_rename":
                    // The dialog's confirm callback runs the rename. It needs at least 500 of
                    // item01; with fewer, it posts a NotEnough event and changes nothing.
                    ChangeState("STATE_NAME_COST", new TipsDialog.Message(string.Empty, string.Empty, string.Empty, string.Empty, () => {
                        UILabel nameText = GameObjectPool.Instance.FindComponent<UILabel>("pvp_name_txt104");
                        if(ShooterData.Instance.GetItemInfo("item01").count >= 500) {
                            if(nameText != null && string.IsNullOrEmpty(nameText.text)) {
                                UIToaster.Instance.Toast("Name can not be null!");
                            } else {
                                // Only the length is checked here: 20 characters pass and 21 are
                                // rejected with the toast.
                                if(nameText != null && (nameText.text.Length > 20)) {
                                    UIToaster.Instance.Toast("Limited 20 characters(only A-Z,0-9)");
                                } else {
                                    GameContext.Instance.player_name = nameText.text;
                                    // The 500 item01 are deducted locally before the server
                                    // request is issued, and BackState closes the cost dialog
                                    // first so STATE_NET opens from the previous state.
                                    ShooterData.Instance.UpdateItemInfo("Use", "item01", -500, true, true);
                                    BackState();
                                    Action<ShooterResponse> action = response => {
                                        ChangeState("STATE_PVP");
                                    };
                                    ChangeState("STATE_NET", ShooterClientPool.Instance.AddOrUpdateUser(nameText.text), action);
                                    FlurryLogger.Instance.Change_name();
                                }
                            }
                        } else {
                            // The NotEnough event carries only the price id, which lets listeners
                            // tell which currency ran short.
                            ItemInfo res = new ItemInfo();
                            res.price = "item01";
                            EventManager.Instance.Post(new ShooterData.ItemInfoEvent(res, ShooterData.ItemInfoEvent.Type.NotEnough));
                        }
                    }, () => BackState(), true));
                    break;
                case "pvp_pvpshopButton":
                    ChangeState("STATE_PVP_SHOP");
                    break;
                case "pvp_pvprewardButton":
                    ChangeState("STATE_PVP_PRIZE");
                    break;
                case "level_01_btn01":
                case "weapon_01_btn01":
                case "ready_01_btn01":
                case "special_01_btn01":
                case "setting_01_close01":
                case "dailychanllenge_01_close01":
                case "dailyreward_01_close01":
                case "achievenment_01_close01":
                case "shop_01_close01":
                case "slyder_01_btn01":
                case "card_01_close01":
                case "missiondialog_close01":
                case "pvp_01_btn01":
                case "pvpshop_01_close01":
                case "weeklyprize_01_close01":
                case "credit_dialog_close01":
                    BackState();
                    break;
                case "energy_01_close01":
                    BackState();
                    break;
                case "level_01_btn51":
                    Submit(new UIMissionGroupNext(true));
                    break;
                case "level_01_btn52":
                    Submit(new UIMissionGroupNext(false));
                    break;
                case "weapon_01_btn51":
                    Submit(new UIWeaponGoNext(true));
                    break;
                case "weapon_01_btn52":
                    Submit(new UIWeaponGoNext(false));
                    break;
                case "mainmenu_01_btn05":
                case "ready_01_btn05":
                case "ready_01_gunneed02":
                case "ready_01_gunneed03":
                    // The cast throws if the event is not an NGUIClick; the outer catch then logs
                    // it and the tap does nothing.
                    ChangeState("STATE_WEAPON", ((NGUIClick)uiEvent).obj);
                    break;
                case "mainmenu_01_special_01":
                case "mainmenu_01_special_txt01":
                    ChangeState("STATE_SPECIALSALE", ShooterData.Instance.GetSpecialSaleWeapon());
                    break;
                case "ready_01_start01":
                    PlayingSceneParam param = ShooterSceneParam.GetSceneParam<PlayingSceneParam>("ShooterPlaying");
                    Submit(new UIStartMissionCheck(param));
                    break;
                case "mainmenu_01_change01":
                case "ready_01_change01":
                    Submit(new UIWeaponSwap());
                    break;
                case "weapon_01_btn31current":
                case "weapon_01_btn31": {
                        WeaponGoList go = GameObjectPool.Instance.FindComponent<WeaponGoList>("_UI");
                        // Part views open only for owned weapons; for others the tap ends here.
                        if(!go.GetCurrent().isOwned)
                            return false;
                        // currentIndex selects the 3D model that matches the weapon GetCurrent
                        // returns, and the parent panel's name picks which of its camera anchors
                        // to use.
                        GameObject child = go.gameObjects[go.currentIndex];
                        Transform childUI = child.transform.Find("Weapon/Camera_All");
                        string name = uiEvent.transform.parent.name;
                        switch(name) {
                            case "weapon_01_panel51":
                                childUI = child.transform.Find("Weapon/Camera_GongJi");
                                // Each part panel sets its own offset step along forward (0, 1, 2,
                                // 3 for panels 51 to 54) together with currentPart, which the
                                // upgrade buttons below read.
                                go.positionOffset = Vector3.zero;
                                go.eulerOffset = Vector3.zero;
                                go.currentPart = "PART_ATT";
                                break;
                            case "weapon_01_panel52":
                                childUI = child.transform.Find("Weapon/Camera_BaoJi");
                                go.positionOffset = Vector3.forward;
                                go.eulerOffset = Vector3.forward;
                                go.currentPart = "PART_CRI";
                                break;
                            case "weapon_01_panel53":
                                childUI = child.transform.Find("Weapon/Camera_Danjia");
                                go.positionOffset = Vector3.forward * 2;
                                go.eulerOffset = Vector3.forward * 2;
                                go.currentPart = "PART_RLD";
                                break;
                            case "weapon_01_panel54":
                                childUI = child.transform.Find("Weapon/Camera_Jingzhun");
                                go.positionOffset = Vector3.forward * 3;
                                go.eulerOffset = Vector3.forward * 3;
                                go.currentPart = "PART_ACC";
                                break;
                            default:
                                childUI = child.transform.Find("Weapon/Camera_All");
                                go.positionOffset = Vector3.zero;
                                go.eulerOffset = Vector3.zero;
                                go.currentPart = string.Empty;
                                break;
                        }
                        // GotoTask moves the shared goCamera to the chosen anchor over 0.5.
                        // UpdateInfo then refreshes the info for the newly set currentPart.
                        Submit(new GotoTask(go.goCamera.transform, childUI, 0.5f));
                        go.UpdateInfo();
                        break;
                    }
                case "weapon_01_btn10": {
                        WeaponGoList weaponGoList = GameObjectPool.Instance.FindComponent<WeaponGoList>("_UI");
                        // Upgrades the part last selected through the part panels; an empty
                        // currentPart comes from the default case.
                        WeaponAssembler.Instance.UpdateWeapon(weaponGoList.GetCurrent(), weaponGoList.currentPart);
                        weaponGoList.UpdateInfo();
                        break;
                    }
                case "weapon_01_btn10option": {
                        WeaponGoList weaponGoList = GameObjectPool.Instance.FindComponent<WeaponGoList>("_UI");
                        WeaponAssembler.Instance.UpdateWeaponOption(weaponGoList.GetCurrent(), weaponGoList.currentPart);
                        weaponGoList.UpdateInfo();
                        break;
                    }
                case "weapon_01_btn11": {
                        // Reset is called after DeliveryNow so the list shows the current weapon
                        // in its delivered state.
                        WeaponAssembler.Instance.DeliveryNow();
                        WeaponGoList weaponGoList = GameObjectPool.Instance.FindComponent<WeaponGoList>("_UI");
                        weaponGoList.Reset(weaponGoList.GetCurrent());
                        break;
                    }
                case "energy_01_btn11":
                case "energy_01_btn12":
                    break;
                case "quitgame_01_btn01":
                    BackState();
                    break;
                case "quitgame_01_btn02":
                    BackState();
                    break;
                case "quitgame_01_btn03":
                    // The black overlay is enabled and activated first so its alpha tween is
                    // visible. The quit sequence runs inside the callback passed to
                    // UIHelper.Begin, after the tween is started.
                    GameObject gameObject = GameObjectPool.Instance.Find("black");
                    gameObject.GetComponent<UISprite>().enabled = true;
                    gameObject.SetActiveRecursively(true);
                    UIHelper.Begin(gameObject.GetComponent<TweenAlpha>(), 1, 0, 0.15f, UITweener.Style.Once, () => {
                        Resources.UnloadUnusedAssets();
                        System.GC.Collect();
                        CytarenSdk.Instance.ReleaseSdk();
                        UnityEngine.Application.Quit();
                    });
                    break;
                case "mainmenu_01_quest01":
                    CytarenSdk.PlayVideo(VideoSuc);
                    break;
                case "special_01_btnassualt":
                    ShopState.ShowChest(ShopState.ShopTab.Assaults);
                    break;
                case "special_01_btnsniper":
                    ShopState.ShowChest(ShopState.ShopTab.Snipers);
                    break;
                case "special_01_btnchest":
                    ShopState.ShowChest(ShopState.ShopTab.Chests);
                    break;
                case "special_01_btnshop":
                    ShopState.ShowChest(ShopState.ShopTab.Packages);
                    break;
                case "chestreward1_dialog_btn01":
                    // The reward dialog returns to whichever shop is active: the PVP shop if
                    // pvppanel is active, otherwise the normal shop.
                    if(GameObjectPool.Instance.Find("pvppanel").active)
                        ChangeState("STATE_PVP_SHOP");
                    else
                        ChangeState("STATE_SHOP");
                    break;
                case "chestreward5_dialog_btn01":
                    ChangeState("STATE_SHOP");
                    break;
                case "setting_01_btn01":
                    ChangeState("STATE_CREDIT");
                    break;
                case "setting_01_add01":
                    // Steps by 0.1 and clamps to 1. For example, 0.95 becomes 1.0, not 1.05. Float
                    // rounding can leave values such as 0.70000005 between steps.
                    GameContext.Instance.setting_controll = Mathf.Min(1f, GameContext.Instance.setting_controll + 0.1f);
                    // The Settings adapter is reset so the display shows the new value.
                    GameObjectPool.Instance.FindComponent<SettingAdapter>("Settings").Reset();
                    break;
                case "setting_01_add02":
                    // Steps down by 0.1 and clamps to 0. For example, 0.05 becomes 0.
                    GameContext.Instance.setting_controll = Mathf.Max(0f, GameContext.Instance.setting_controll - 0.1f);
                    GameObjectPool.Instance.FindComponent<SettingAdapter>("Settings").Reset();
                    break;
                case "weapon_01_label01":
                case "level_01_label21":
                case "level_01_star01":
                    break;
                case "pvp_metal":
                    break;
            }
        }
        catch(Exception ex) {
            Dev.Log.E(ex);
        }
        return false;
    }

    /// <summary>
    /// Adds 30 of item02 and records the watch time through CytarenSdk.
    /// </summary>
    private void HuaweiGetfreecoin() {
        ShooterData.Instance.UpdateItemInfo("Buy", "item02", 30, true, true);
        CytarenSdk.SetLastWatchTime();
    }

    /// <summary>
    /// Passed to CytarenSdk.PlayVideo. It adds 10 of item02 and records the watch time through
    /// CytarenSdk.
    /// </summary>
    private void VideoSuc() {
        ShooterData.Instance.UpdateItemInfo("Buy", "item02", 10, true, true);
        CytarenSdk.SetLastWatchTime();
    }

    /// <summary>
    /// Handles only Success events. Exceptions are logged so a failing listener does not stop the
    /// event from reaching others.
    /// </summary>
    private void OnItemInfoEvent(ShooterData.ItemInfoEvent itemInfoEvent) {
        try {
            if(itemInfoEvent.type == ShooterData.ItemInfoEvent.Type.Success) {
                // Buying with item01 or item02 reopens the screen where that currency is topped
                // up.
                switch(itemInfoEvent.itemInfo.price) {
                    case "item01":
                        ChangeState("STATE_CASH");
                        break;
                    case "item02":
                        ChangeState("STATE_GOLD");
                        break;
                }
                // This is a substring test on a comma-separated string, so a price such as
                // "Fragment2" matches. The part_frag check on ID is reached only when neither
                // fragment list matches.
                if("Fragment1,Fragment2".Contains(itemInfoEvent.itemInfo.price)) {
                    ChangeState("STATE_SLYDER");
                } else if("Fragment3,Fragment4,Fragment5,Fragment6".Contains(itemInfoEvent.itemInfo.price)) {
                    UIToaster.Instance.Toast("More details in PVP Shop");
                } else if(!string.IsNullOrEmpty(itemInfoEvent.itemInfo.ID) && itemInfoEvent.itemInfo.ID.Contains("part_frag")) {
                    ChangeState("STATE_PARTFRAG");
                }
            }
        }
        catch(Exception ex) {
            Dev.Log.E(ex);
        }
    }
}
