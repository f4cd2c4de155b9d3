using System.Collections.Generic;

namespace Jalrinor.Excel
{
    /// <summary>
    /// A weapon and the level of each of its parts.
    /// </summary>
    public class WeaponInfo
    {
        public string ID;
        public bool isOwned;
        public Dictionary<string, int> levels = new Dictionary<string, int> { { "PART_ATT", 1 }, { "PART_CRI", 1 }, { "PART_RLD", 1 }, { "PART_ACC", 1 } };
    }
}
