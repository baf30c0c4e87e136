using Controller.Interfaces;
using Controller.Services;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// Both dependencies are null until set.
        /// </summary>
        private GWSService _gwsService;

        private IGSTRepository _gstRepository;

        private static readonly string[] CancelReasons = { "Duplicate", "Order Cancelled", "Data Entry Mistake", "Others" };

        /// <summary>
        /// Portal code of an e-way bill / e-invoice cancellation reason: 1 Duplicate, 2 Order
        /// Cancelled, 3 Data Entry Mistake, 4 Others (case ignored); 0 for any other text.
        /// </summary>
        public static int EWayEInvoiceReasonStr2Num(string reason)
        {
            string r = (reason ?? string.Empty).Trim();
            for (int i = 0; i < CancelReasons.Length; i++)
                if (string.Equals(CancelReasons[i], r, System.StringComparison.OrdinalIgnoreCase)) return i + 1;
            return 0;
        }

        private IGSTRepository gstRepository()
        {
            return _gstRepository ?? (_gstRepository = Controller.Registry.ServiceRegistry.Resolve<IGSTRepository>());
        }

        /// <summary>
        /// Date of the latest e-way bill downloaded for the open financial year (the screens of both
        /// histories, self and others, pass their recType; the year's table keeps the downloads of
        /// both), DateTime.MinValue when none.
        /// </summary>
        public System.DateTime GetLastGeneratedEWayBill(int recType)
        {
            return gstRepository().getLastGeneratedEWayBillDate(Controller.Constants.GlobalVars.curFy);
        }

        /// <summary>
        /// Folder for exported GST files as the accounting engine gives it; when the engine gives
        /// none the program's folder is used. A failure of the engine is reported in errStr.
        /// </summary>
        public static string GetAppPathForExport(out string errStr)
        {
            errStr = string.Empty;
            string path = null;
            try
            {
                path = (string)Controller.BusyObjects.BusyObj.fi1.GetAppPathForExport();
            }
            catch (System.Exception ex)
            {
                errStr = ex.Message;
            }
            return CommonFnc.BlankStr(path) ? System.AppDomain.CurrentDomain.BaseDirectory : path;
        }
    }
}
