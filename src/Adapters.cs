using System.Collections.Generic;
using System.Linq;
using com.veltevia.gameserver.shooter;
using UnityEngine;

/// <summary>
/// Shows the control sensitivity on its label.
/// </summary>
public class SettingAdapter : MonoBehaviour {
    public void Reset() {
        GetComponent<UILabel>().text = GameContext.Instance.setting_controll.ToString("0.0");
    }
}

/// <summary>
/// Shows one line per reward on its label.
/// </summary>
public class PvpRewardedAdapter : MonoBehaviour {
    public List<ShooterResponse.Types.Reward> Items = new List<ShooterResponse.Types.Reward>();

    public void Reset() {
        GetComponent<UILabel>().text = string.Join("\n", Items.Select(reward => reward.ItemId + " x" + reward.ItemCount));
    }
}
