// Stand-in for the e-invoice / e-way bill utility SreeGSTR2 (another program, not in this tree), which the report
// options screen hands over to after its GST error grid (RepOptionsViewModel.GstReturnChecks.cs showGSTErrorList). Plain placeholders
// with only the members that screen calls: its pages say the utility is not available; nothing is generated or saved.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SreeGSTR2.Views
{
    internal static class Placeholder
    {
        internal static object Content(string what) => new TextBlock
        {
            Text = what + " is not available in this build.",
            Margin = new Thickness(20),
            FontSize = 14
        };
    }

    /// <summary>E-invoice page of the utility (credit / debit note variant when isCNote). Placeholder.</summary>
    public class EInvPage : Page
    {
        public EInvPage(bool isCNote = false)
        {
            DataContext = new EInvViewModel();
            Content = Placeholder.Content(isCNote ? "The E-Invoice utility (credit/debit notes)" : "The E-Invoice utility");
        }
    }

    /// <summary>E-way bill page of the utility. Placeholder.</summary>
    public class EWayBill : Page
    {
        public EWayBill()
        {
            DataContext = new EWayBillViewModel3();
            Content = Placeholder.Content("The E-Way Bill utility");
        }
    }

    /// <summary>View model of the e-invoice page: saving the voucher's e-invoice / e-way bill details. Placeholder: saves nothing.</summary>
    public class EInvViewModel
    {
        public Task SaveBillEwbDetails(object repOptions) => Task.FromResult(0);
    }

    /// <summary>View model of the e-way bill page. Placeholder: saves nothing.</summary>
    public class EWayBillViewModel3
    {
        public Task SaveBillEwbDetails(object repOptions) => Task.FromResult(0);
    }

    /// <summary>The utility's voucher error report (refresh of the error grid). Placeholder: no rows.</summary>
    public class SaleEinvoiceReportHandler
    {
        public Task<DataTable> GetVchReportAsync(List<object> vchInfo) => Task.FromResult(new DataTable("EwbEinvErrors"));
    }

    /// <summary>Voucher type names of the utility.</summary>
    public static class FetchHandler
    {
        /// <summary>Name of an engine voucher type number: its enum name in words ("Credit Note", "Debit Note", ...); "" if unknown.</summary>
        public static string BusyVchType2Str(int vchType)
        {
            if (!Enum.IsDefined(typeof(Domain.Enums.VchType), vchType)) return "";
            string name = Enum.GetName(typeof(Domain.Enums.VchType), vchType) ?? "";
            return string.Concat(name.Select((c, i) => i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]) ? " " + c : c.ToString()));
        }
    }

    /// <summary>The utility's connection settings: the title of its report window.</summary>
    public static class DbConnectionDTO
    {
        public static string ReportWindowTitle { get; set; } = "";
    }

    /// <summary>The utility's local settings: the buyer e-mail prefilled on its e-invoice page.</summary>
    public static class LocalConfig
    {
        public static string Sender_BuyerEmail { get; set; } = "";
    }

    /// <summary>The utility's ledger balance holder: the ledger shown, with its mail ids.</summary>
    public static class BalanceHandler
    {
        public class LedgerInfo
        {
            public List<string> MailIdsCol { get; set; } = new List<string>();
        }

        public static LedgerInfo Balance_Ledger { get; set; } = new LedgerInfo();
    }
}
