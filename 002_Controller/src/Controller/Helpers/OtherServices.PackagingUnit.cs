using Controller.BusyObjects;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>
        /// A quantity of the item (in its main unit) as its packing units read it, for the current-stock captions of the
        /// voucher screens; the accounting engine converts it by the item's packing factor.
        /// </summary>
        public string getPackagingUnitStr(long itemCode, double qtyInMainUnit, string mainUnitName, string packingUnitName)
        {
            object text = BusyObj.os.GetPackagingUnitStr(itemCode, qtyInMainUnit, mainUnitName, packingUnitName);
            return text == null ? "" : text.ToString();
        }
    }
}
