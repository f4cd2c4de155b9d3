namespace Jalrinor.Excel
{
    /// <summary>
    /// An item the player holds; price names the currency it is paid with.
    /// </summary>
    public class ItemInfo
    {
        public string ID;
        public int count;
        public int count_limit;
        public string price;
    }
}
