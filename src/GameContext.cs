using Jalrinor.Excel;

/// <summary>
/// What the menu keeps while the game runs: settings, the player's name, the equipped weapon and the
/// chosen mission group.
/// </summary>
public class GameContext {
    private static GameContext instance;
    public bool setting_moregames = true;
    public bool setting_shop = true;
    public string player_name = "guest_name";
    public float setting_controll = 0.5f;
    public WeaponInfo weapon = ShooterData.Instance.weapons[0];
    public int missionGroup;

    public static GameContext Instance {
        get { return instance ?? (instance = new GameContext()); }
    }
}
