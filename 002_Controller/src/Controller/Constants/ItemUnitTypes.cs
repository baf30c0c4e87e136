namespace Controller.Constants
{
    /// <summary>
    /// Unit an item quantity is given in (the codes of CommonFnc.iutNo2Str): main unit 0, alternate
    /// unit 1; the packaging unit is 5, as the voucher configuration lists it.
    /// </summary>
    public static class ItemUnitTypes
    {
        public const int Primary = 0;
        public const int Alternate = 1;
        public const int Packaging = 5;
    }
}
