using System.Collections;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels.Reports
{
    // The GST return file checks the option screen's custom actions call.
    // A saved return file is a GeneralDTO whose I1 is the
    // financial month it covers (quarterly files sit on the quarter's last month, 3/6/9/12, as the
    // save screen FrmSaveGSTR2A lists them).
    public partial class RepOptionsViewModel
    {
        /// <summary>Opens the screen that downloads / saves the return files of recType (GSTR-2A 135, 3B 138, 2B 143, ...).</summary>
        private void navigateToSaveGSTR2AFormSync(int recType, string mode)
        {
            NavigationService.Instance.NavigateTo(new FrmSaveGSTR2A(recType, mode));
        }

        /// <summary>
        /// True when files holds a saved file for every financial month from startMonth to endMonth.
        /// Otherwise the first missing month is named, the user may open the save screen, and false
        /// is returned.
        /// </summary>
        private bool checkMonthWiseFileExists(IEnumerable files, int startMonth, int endMonth, string caption, int recType, string mode)
        {
            var months = (files ?? new object[0]).OfType<GeneralDTO>().Select(f => (int)f.I1).ToList();
            for (int m = startMonth; m <= endMonth; m++)
            {
                if (months.Contains(m)) continue;
                string monthName = CommonFnc.GetFullMonthStr(CommonFnc.Fin2ActualMonth(m, CompSettings.BegDate, 0));
                if (PopupService.Instance.AskYesNo(
                        $"{caption} JSON file for {monthName} not found. Do you want to download/save now?", "JSON Files Not Found!!"))
                    navigateToSaveGSTR2AFormSync(recType, mode);
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when files holds a saved file for every quarter from startQuarter to endQuarter (the
        /// file of quarter q is kept under financial month 3q). Otherwise as checkMonthWiseFileExists.
        /// </summary>
        private bool checkQuarterWiseFileExists(IEnumerable files, int startQuarter, int endQuarter, string caption, int recType, string mode)
        {
            var months = (files ?? new object[0]).OfType<GeneralDTO>().Select(f => (int)f.I1).ToList();
            for (int q = startQuarter; q <= endQuarter; q++)
            {
                if (months.Contains(q * 3)) continue;
                if (PopupService.Instance.AskYesNo(
                        $"{caption} JSON file for the {CommonFnc.QuarterNo2Name(q)} quarter not found. Do you want to download/save now?", "JSON Files Not Found!!"))
                    navigateToSaveGSTR2AFormSync(recType, mode);
                return false;
            }
            return true;
        }
    }
}
