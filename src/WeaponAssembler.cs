using Jalrinor.Cs;
using Jalrinor.Events;
using Jalrinor.Excel;

/// <summary>
/// Upgrades weapon parts: an upgrade paid in gold ("item02") is assembled over ASSEMBLY_TIME, one
/// at a time, unless cash ("item01") delivers it now; an option paid in cash comes at once.
/// </summary>
public class WeaponAssembler {
    public const int UPGRADE_GOLD = 100;
    public const int OPTION_CASH = 50;
    public const int DELIVERY_CASH = 20;
    public const float ASSEMBLY_TIME = 60f;
    private static WeaponAssembler instance;
    private WeaponInfo pendingWeapon;
    private string pendingPart;
    private int assemblies;

    public static WeaponAssembler Instance {
        get { return instance ?? (instance = new WeaponAssembler()); }
    }

    public void UpdateWeapon(WeaponInfo weapon, string part) {
        if(pendingWeapon != null || !weapon.levels.ContainsKey(part) || !Pay("item02", UPGRADE_GOLD))
            return;
        pendingWeapon = weapon;
        pendingPart = part;
        int assembly = ++assemblies;
        SingletonScript<Handler>.Instance.HandleDelay(_ => {
            if(assembly == assemblies && pendingWeapon != null)
                Deliver();
        }, ASSEMBLY_TIME);
    }

    public void UpdateWeaponOption(WeaponInfo weapon, string part) {
        if(weapon.levels.ContainsKey(part) && Pay("item01", OPTION_CASH))
            weapon.levels[part]++;
    }

    public void DeliveryNow() {
        if(pendingWeapon != null && Pay("item01", DELIVERY_CASH))
            Deliver();
    }

    private void Deliver() {
        pendingWeapon.levels[pendingPart]++;
        pendingWeapon = null;
    }

    /// <summary>
    /// Too little of the currency posts NotEnough with that currency as price.
    /// </summary>
    private static bool Pay(string currency, int price) {
        if(ShooterData.Instance.GetItemInfo(currency).count < price) {
            ItemInfo res = new ItemInfo();
            res.price = currency;
            EventManager.Instance.Post(new ShooterData.ItemInfoEvent(res, ShooterData.ItemInfoEvent.Type.NotEnough));
            return false;
        }
        ShooterData.Instance.UpdateItemInfo("Use", currency, -price, true, true);
        return true;
    }
}
