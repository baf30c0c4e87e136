namespace Controller.Constants
{
    /// <summary>
    /// Input box kinds (QuaraNex.BoxType) under the names the screens use. The values were derived from the
    /// callers and the box's own codes (BT_NUM 1, BT_DATE 2, BT_BROWSE1 5): an amount is a number box, and a
    /// string label is picked from a master browse list.
    /// </summary>
    public enum EnumBoxType : short
    {
        Amount = 1,
        Date = 2,
        StringLabel = 5
    }
}
