namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>Type-of-dealer code of its text (the same table as getDealerType).</summary>
        public static int GetDealerType(string text) => getDealerType(text);
    }
}
