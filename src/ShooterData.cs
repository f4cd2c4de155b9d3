using System.Collections.Generic;
using Jalrinor.Excel;

/// <summary>
/// The player's data; a new player starts with full energy, 500 cash ("item01") and 1000 gold
/// ("item02"), and owns the first two of three weapons.
/// </summary>
public class ShooterData {
    private static ShooterData instance;
    public List<ItemInfo> items = new List<ItemInfo> {
        new ItemInfo { ID = "energy", count = 5, count_limit = 5 },
        new ItemInfo { ID = "item01", count = 500 },
        new ItemInfo { ID = "item02", count = 1000 }
    };
    public List<WeaponInfo> weapons = new List<WeaponInfo> {
        new WeaponInfo { ID = "weapon01", isOwned = true },
        new WeaponInfo { ID = "weapon02", isOwned = true },
        new WeaponInfo { ID = "weapon03" }
    };
    public int missionGroups = 3;

    public static ShooterData Instance {
        get { return instance ?? (instance = new ShooterData()); }
    }

    /// <summary>
    /// An item the player has never had is a new ItemInfo of count 0.
    /// </summary>
    public ItemInfo GetItemInfo(string id) {
        return items.Find(item => item.ID == id) ?? new ItemInfo { ID = id };
    }

    public ItemInfo GetEnergyInfo() {
        return GetItemInfo("energy");
    }

    public void UpdateItemInfo(string reason, string id, int count, bool save, bool notify) {
        ItemInfo item = GetItemInfo(id);
        if(!items.Contains(item))
            items.Add(item);
        item.count += count;
    }

    /// <summary>
    /// The first weapon the player does not own.
    /// </summary>
    public WeaponInfo GetSpecialSaleWeapon() {
        return weapons.Find(weapon => !weapon.isOwned);
    }

    public class ItemInfoEvent {
        public ItemInfo itemInfo;
        public Type type;

        public ItemInfoEvent(ItemInfo itemInfo, Type type) {
            this.itemInfo = itemInfo;
            this.type = type;
        }

        public enum Type {
            Success,
            NotEnough
        }
    }
}
