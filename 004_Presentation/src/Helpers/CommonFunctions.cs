/*
 * Static helpers for the presentation layer. Most of them read company settings (CompSettings) or
 * session state and turn a voucher type, transaction type and item data into pricing, unit and
 * discount decisions, or check dates against the current financial year. Several methods split
 * vouchers into sales and purchase with the same test: MATERIAL_ISSUE with tranType 3 and
 * MATERIAL_RECEIPT with tranType 4 count as sales, and the reverse pairs count as purchase. Other
 * methods show popups and return true to let a modify, delete or cancel go ahead, open modal
 * dialogs, or attach input filters to QuaraNex controls. The class keeps no state except the
 * compiled regexes those filters share.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.Dynamic;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Services;
using Presentation.Views;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Core;
namespace Presentation.Helpers
{
    public static partial class CommonFunctions
    {
        /// <summary>True when keyboard focus is inside a QuaraNex that has a master attached (MasterType &gt; 0), e.g. item name — excludes free-text QuaraNex (MasterType = 0).</summary>
        public static bool focusedQuaraNexHasMaster()
        {
            // Keyboard.FocusedElement is an IInputElement. The cast gives null when nothing has
            // focus or the element is not a DependencyObject, and both cases answer false.
            var start = Keyboard.FocusedElement as DependencyObject;
            if (start == null)
                return false;
            // The focused element is often a part inside the QuaraNex template rather than the
            // control itself, so when it is not a QuaraNex the parent chain is searched.
            var bt = start as Presentation.Controls.QuaraNex ?? findAncestorQuaraNex(start);
            // A QuaraNex that is found but has a MasterType of 0 or below also answers false.
            return bt != null && bt.MasterType > 0;
        }

        /// <summary>
        /// Walks upward from child and returns the first QuaraNex parent, or null once no parent is
        /// left. Each parent is tested but child itself is not, which is why the caller tests the
        /// focused element first.
        /// </summary>
        private static Presentation.Controls.QuaraNex findAncestorQuaraNex(DependencyObject child)
        {
            while (child != null)
            {
                // The visual parent is preferred. When it is null, the logical Parent of a
                // FrameworkElement is tried, so elements that sit only in the logical tree still
                // lead upward.
                var parent = System.Windows.Media.VisualTreeHelper.GetParent(child);
                if (parent == null)
                {
                    if (child is FrameworkElement fe)
                        parent = fe.Parent;
                }
                if (parent is Presentation.Controls.QuaraNex bt)
                    return bt;
                // When neither a visual nor a logical parent exists, parent is null here and the
                // loop ends with null.
                child = parent;
            }
            return null;
        }

        // Get current year from registry (for VB6 compatibility)
        public static int GetCurYearFromReg(string p_CompName)
        {
            // Returns 0 for every failure: a missing key, a missing or empty value, text Text2Int
            // cannot parse, or any registry exception. Otherwise it returns the stored text as an
            // int, so a value written by SetCurYearToReg(name, 2024) reads back as 2024.
            try
            {
                string keyPath = @"Software\VB and VBA Program Settings\SyteRia\CurYear";
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
                {
                    if (key == null)
                    {
                        return 0;
                    }
                    // The "" default in GetValue covers a value name that is absent. The ?. and ??
                    // operators still cover a null result.
                    string value = key.GetValue(p_CompName, "")?.ToString() ?? "";
                    if (string.IsNullOrEmpty(value))
                    {
                        return 0;
                    }
                    return Text2Int(value);
                }
            }
            catch
            {
                return 0;
            }
        }

        // Set current year to registry (for VB6 compatibility)
        public static void SetCurYearToReg(string p_CompName, int p_Year)
        {
            // p_CompName becomes the registry value name, so a null or empty name writes nothing
            // and the call returns silently.
            if (string.IsNullOrEmpty(p_CompName))
            {
                return;
            }

            try
            {
                string keyPath = @"Software\VB and VBA Program Settings\SyteRia\CurYear";
                // CreateSubKey opens the key, or creates it when it is absent, so the first save
                // also works on a fresh profile. The year is stored as text, which is the form
                // GetCurYearFromReg reads back.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
                {
                    key?.SetValue(p_CompName, p_Year.ToString(), RegistryValueKind.String);
                }
            }
            catch
            {
                // Ignore registry errors
            }
        }



        /// <summary>
        /// Reads the whole server file and splits it on ';'. Fields 1, 2 and 3 become the server,
        /// user and password, and field 0 is ignored, so "a;srv;usr;pw" gives "srv", "usr" and
        /// "pw". The values are not trimmed. A file with fewer than four fields throws
        /// IndexOutOfRangeException at the assignments below.
        /// </summary>
        public static void getSqlCredentials(ref string serverName, ref string userName, ref string password)
        {

            string filePath = @"C:\SyteRia\System\Server.txt";

            string[] lines;
            // A missing file is reported by an exception rather than by empty values, so callers
            // must be ready to catch it.
            if (!File.Exists(filePath))
                throw new FileNotFoundException("Config file not found: " + filePath);

            string fileContent = File.ReadAllText(filePath);
            lines = fileContent.Split(';');


            serverName = lines[1];
            userName = lines[2];
            password = lines[3];
        }



        // =============================================
        // BLANK STRING OPERATIONS
        // =============================================

        public static bool toBool(string input)
        {
            // Only "Y", in either case, gives true. "N", "" and every other text give false, so
            // the N case changes nothing but names the pair.
            switch (input.ToUpper())
            {
                case "Y":
                    return true;
                case "N":
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Convert.ToInt32 returns 0 for null and throws on text such as "12.5", "abc" or a number
        /// beyond int range. Each of those failures also returns 0, so a result of 0 cannot tell a
        /// stored zero from bad input.
        /// </summary>
        public static int Text2Int(string p_Text)
        {
            try
            {
                return Convert.ToInt32(p_Text);
            }
            catch
            {
                return 0;
            }
        }

        // Capitalise first letter of each word, rest lowercase
        public static string ToTitleCase(string input)
        {
            // Null, empty or whitespace-only input returns "", not null.
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            // The text is lowercased first because TextInfo.ToTitleCase leaves words that are
            // entirely uppercase unchanged. With this step, "NEW DELHI" becomes "New Delhi".
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(input.ToLower());
        }

        /// <summary>
        /// Null counts as "". Both sides are trimmed and, unless p_CaseSensitive is set,
        /// uppercased, so " abc" and "ABC " compare as 0. Unequal strings are ordered with
        /// culture-sensitive string.Compare and the result is reduced to -1 or 1.
        /// </summary>
        public static int CompareStr(string p_Str1, string p_Str2, bool p_CaseSensitive = false)
        {
            string s1 = p_Str1 ?? string.Empty;
            string s2 = p_Str2 ?? string.Empty;

            if (!p_CaseSensitive)
            {
                s1 = s1.Trim().ToUpper();
                s2 = s2.Trim().ToUpper();
            }
            else
            {
                s1 = s1.Trim();
                s2 = s2.Trim();
            }

            if (s1 == s2)
                return 0;
            if (string.Compare(s1, s2) < 0)
                return -1;
            return 1;
        }

        /// <summary>
        /// True for null, for "" and for text made only of whitespace.
        /// </summary>
        public static bool BlankStr(string p_Str)
        {
            return string.IsNullOrEmpty(p_Str?.Trim());
        }

        // =============================================
        // PRICING STRING OPERATIONS
        // =============================================

        public static int PricingStr2Type(string p_Str)
        {
            // Matching uses the trimmed, uppercased text, so " alt. unit " returns 1. Any text not
            // listed, including "Main Unit", returns 0.
            string str = (p_Str ?? "").ToUpper().Trim();
            if (str == "ALTERNATE UNIT" || str == "ALT. UNIT")
                return 1;
            else if (str == "BOTH UNIT" || str == "BOTH")
                return 2;
            else
                return 0;
        }

        /// <summary>
        /// Works the other way from PricingStr2Type. 1 and 2 give long names that PricingStr2Type
        /// maps back to 1 and 2. Every other value, negatives included, gives "Main Unit".
        /// </summary>
        public static string PricingType2Str(int p_PricingType)
        {
            switch (p_PricingType)
            {
                case 1:
                    return "Alternate Unit";
                case 2:
                    return "Both Unit";
                default:
                    return "Main Unit";
            }
        }

        public static int GetSpecifyTypeStr2No(string p_Str)
        {
            // The text is lowercased and trimmed before matching, so "Specify In Vch." returns 2.
            // Null counts as "".
            string str = (p_Str ?? "").ToLower().Trim();
            if (str == "specify here")
                return 1;
            else if (str == "specify in vch.")
                return 2;
            else
                return 0; // "not reqd." or default
        }

        // =============================================
        // MODEL SELECTION
        // =============================================

        public static void SetModelFromParameter(string p_Param)
        {
            // Each recognised code sets forceModel and the three mode flags. provider is 1 except
            // for sc/s4, pc and ec/e4 (2), sp and ep (3), and sy and ey (4). singleUser is true
            // only for s, ul, bs/b1, ss/s1, ps, es/e1 and ns; dualUser is true only for bd/b3,
            // sd/s3 and ed/e3. Matching goes through CompareStr, so case and surrounding spaces
            // are ignored. Null or an unknown code leaves every GlobalVars value unchanged.
            if (CompareStr("s", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = true;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("m", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("ul", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = true;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("bs", p_Param) == 0 || CompareStr("b1", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = true;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("bd", p_Param) == 0 || CompareStr("b3", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = true;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("bm", p_Param) == 0 || CompareStr("b2", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("ss", p_Param) == 0 || CompareStr("s1", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = true;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("sd", p_Param) == 0 || CompareStr("s3", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = true;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("sm", p_Param) == 0 || CompareStr("s2", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("ps", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = true;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("pm", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("es", p_Param) == 0 || CompareStr("e1", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = true;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("ed", p_Param) == 0 || CompareStr("e3", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = true;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("em", p_Param) == 0 || CompareStr("e2", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }

            if (CompareStr("sc", p_Param) == 0 || CompareStr("s4", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 2;
                return;
            }
            if (CompareStr("pc", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 2;
                return;
            }
            if (CompareStr("ec", p_Param) == 0 || CompareStr("e4", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 2;
                return;
            }

            if (CompareStr("ns", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = true;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }
            if (CompareStr("nm", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 1;
                return;
            }

            if (CompareStr("sp", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 3;
                return;
            }
            if (CompareStr("ep", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 3;
                return;
            }

            if (CompareStr("sy", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 4;
                return;
            }
            if (CompareStr("ey", p_Param) == 0)
            {
                GlobalVars.forceModel = true;
                GlobalVars.singleUser = false;
                GlobalVars.dualUser = false;
                GlobalVars.provider = 4;
                return;
            }
        }

        // =============================================
        // MESSAGE BOX HELPERS
        // =============================================

        public static void NavigateToUpdateMasterBalances(int recType = 0, int masterType = 0)
        {
            try
            {
                // act stays false for every recType other than 4.
                var act = false;
                // Show confirmation for Update Vouchers (recType = 4)
                if (recType == 4)
                {
                    var result = MessageBox.Show(
                        "Choose update type:\n\nYes = Complete Update\nNo = Partial Update\nCancel = Abort",
                        "Update Vouchers",
                        MessageBoxButton.YesNoCancel,
                        MessageBoxImage.Question);

                    // Only Cancel stops here. No selects a partial update, which sets act.
                    if (result == MessageBoxResult.Cancel)
                        return;
                    act = (result == MessageBoxResult.No);
                }

                // The view is built with its parameterless constructor and set up through its
                // DataContext. If that DataContext is not a FrmUpdateMasterBalancesViewModel, the
                // view is still shown but Initialize is never called.
                var updateView = new Presentation.Views.FrmUpdateMasterBalances();
                if (updateView.DataContext is Presentation.ViewModels.FrmUpdateMasterBalancesViewModel viewModel)
                {
                    viewModel.Initialize(recType, masterType, act);
                }
                // Any exception from building, initialising or navigating is caught below and
                // shown as an error popup, so callers never receive it.
                NavigationService.Instance.NavigateTo(updateView);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError(
                    "Navigation Error",
                    "Error navigating to Update Master Balances: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards with recType 8. Only recType 4 prompts, so this path asks no question.
        /// </summary>
        public static void NavigateToRegenerateHelpFiles(int masterType)
        {
            // recType = 8 for Help File Regeneration
            NavigateToUpdateMasterBalances(8, masterType);
        }

        public static void showUpdateMasterBalances(int recType = 0, int masterType = 0)
        {
            try
            {
                // This path differs from NavigateToUpdateMasterBalances in two ways: recType,
                // masterType and act go straight to the view constructor, and recType 11 forces
                // act to true.
                var act = false;

                // Show confirmation for Update Vouchers (recType = 4)
                if (recType == 4)
                {
                    var result = Services.PopupService.Instance.ShowMessageWithResultSync(
                        ViewModels.MessageBoxType.Information,
                        "Update Vouchers  !",
                        "Update Vouchers ",
                        "Complete",
                        "Partial"
                    );
                    // ShowMessageWithResultSync returns an int here. 0 aborts, 2 sets act, and any
                    // other value, such as 1, leaves act false for a complete update.
                    if (result == 0) return; // Cancel button
                    act = (result == 2); // Partial (act=True)
                }
                else if (recType == 11) // Trigger Execution
                {
                    act = true;
                }

                // The view receives its values through the constructor, not through a view-model
                // call, so no DataContext type check is needed here.
                var updateView = new Presentation.Views.FrmUpdateMasterBalances(recType, masterType, act);
                NavigationService.Instance.NavigateTo(updateView);
            }
            catch (Exception ex)
            {
                Services.PopupService.Instance.ShowError(
                    "Navigation Error", "Error: " + ex.Message);
            }
        }

        // =============================================
        // INPUT DIALOG HELPERS
        // =============================================

        public static string GetModifiedNarration(string currentNarration)
        {
            // The dialog's answer is used when it is not null. Otherwise the current narration is
            // kept, and a null narration becomes "", so the result is never null.
            return Views.frmGetText.ShowDialog(GetTextFormType.ModificationNarration, currentNarration ?? "")
                ?? currentNarration ?? "";
        }

        // =============================================
        // ADDRESS HELPERS
        // =============================================

        public static string combineAddress(string ad1, string ad2, string ad3, string ad4)
        {
            // A part is kept only when it has visible text, and the kept parts are joined with
            // Environment.NewLine. ("A", " ", null, "D") gives "A" and "D" on two lines, and four
            // blank parts give "".
            var addresses = new List<string>();

            if (!string.IsNullOrWhiteSpace(ad1))
                addresses.Add(ad1);
            if (!string.IsNullOrWhiteSpace(ad2))
                addresses.Add(ad2);
            if (ad3 != null && !string.IsNullOrWhiteSpace(ad3))
                addresses.Add(ad3);
            if (ad4 != null && !string.IsNullOrWhiteSpace(ad4))
                addresses.Add(ad4);

            return string.Join(Environment.NewLine, addresses);
        }

        // =============================================
        // PRICING MODE HELPERS
        // =============================================

        /// <summary>
        /// Returns PricingModeApplicableTo for sales vouchers (vchType 9,3,12,26 or PO(11,tranType3)/PPLN(4,tranType4)).
        /// Returns PricingModeApplicableToForPurc for purchase vouchers (vchType 2,10,13,27 or POR(11,tranType4)/ChallanIn(4,tranType3)).
        /// Returns 0 otherwise.
        /// </summary>
        public static int GetPricingModeApplicableToVal(int vchType, int tranType = 0)
        {
            // Sales voucher types or PO (tranType3) / PPLN (tranType4)
            if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.SALE_QUOTATION ||
                (vchType == VoucherConstants.MATERIAL_ISSUE && (tranType == 3)) || (vchType == VoucherConstants.MATERIAL_RECEIPT && (tranType == 4)))
                return CompSettings.PricingModeApplicableTo;

            // Purchase voucher types or POR (tranType4) / ChallanIn (tranType3)
            if (vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_RETURN || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.PURCHASE_QUOTATION ||
                (vchType == VoucherConstants.MATERIAL_ISSUE && (tranType == 4)) || (vchType == VoucherConstants.MATERIAL_RECEIPT && (tranType == 3)))
                return CompSettings.PricingModeApplicableToForPurc;

            // Reached for every other voucher type, and for MATERIAL_ISSUE or MATERIAL_RECEIPT
            // with a tranType other than 3 or 4, including the default 0.
            return 0;
        }

        /// <summary>
        /// Returns whether a broker/salesman field should be relevant for a voucher.
        /// vchType is the voucher type of the transaction being edited.
        /// tranType is any transaction type variable on that transaction.
        /// Returns false for voucher types / transaction types where no voucher needs a broker.
        /// </summary>
        public static bool IsSalesmanEnabledForVchType(int vchType, int tranType = 0)
        {
            // EnableChallan changes how material vouchers are split. When it is off, every
            // MATERIAL_ISSUE counts as sales and every MATERIAL_RECEIPT as purchase, whatever the
            // tranType. When it is on, an issue with tranType 3 or a receipt with tranType 4 is
            // sales, and a receipt with 3 or an issue with 4 is purchase. For example, with
            // challan off, MATERIAL_RECEIPT with tranType 4 fails the sales test and returns
            // BrokerageEnableInpurchase.
            bool enableChallan = CompSettings.EnableChallan;
            // Sales voucher types or PO (tranType3) / PPLN (tranType4)
            if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.SALE_QUOTATION ||
                (vchType == VoucherConstants.MATERIAL_ISSUE && (!enableChallan || tranType == 3)) || (vchType == VoucherConstants.MATERIAL_RECEIPT && enableChallan && (tranType == 4)))
                return CompSettings.BrokerageEnableInSales;

            // Purchase voucher types or POR (tranType4) / ChallanIn (tranType3)
            if (vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_RETURN || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.PURCHASE_QUOTATION || vchType == VoucherConstants.PURCHASE_INDENT ||
                (vchType == VoucherConstants.MATERIAL_RECEIPT && (!enableChallan || tranType == 3)) || (vchType == VoucherConstants.MATERIAL_ISSUE && enableChallan && (tranType == 4)))
                return CompSettings.BrokerageEnableInpurchase;

            // PURCHASE_INDENT is grouped with purchase above, which the pricing helpers do not do.
            // Other types, and material vouchers with challan on and any other tranType, return
            // false.
            return false;
        }

        /// <summary>
        /// Calculates the pricing mode for the selected voucher type.
        /// Returns PricingMode for the sales voucher types or PO(11,tranType3)/PPLN(4,tranType4); PricingModeForPurc for the purchase voucher types or POR(11,tranType4)/ChallanIn(4,tranType3); 0 otherwise.
        /// </summary>
        /// <param name="vchType">Type of the voucher.</param>
        /// <param name="tranType">Type of the transaction.</param>
        /// <param name="consignmentType">If the tranType is '12' (ChallanOut), then consignment type is used to segregate sales from purchase return.</param>
        public static int GetPricingMode(int vchType, int tranType, int consignmentType = 0)
        {
            // consignmentType matters only for SALE_ORDER. A value of 1 or 2 moves it to the
            // purchase group below; any other value, including the default 0, keeps it here. So
            // GetPricingMode(SALE_ORDER, 0, 2) returns PricingModeForPurc.
            if ((vchType == VoucherConstants.SALE) || // Sales
                 (vchType == VoucherConstants.SALE_RETURN) || // ExpDisp
                 ((vchType == VoucherConstants.SALE_ORDER) && !(consignmentType == 2 || consignmentType == 1)) || // ChallanOut
                 (vchType == VoucherConstants.SALE_QUOTATION) || // Estimate
                 ((vchType == VoucherConstants.MATERIAL_ISSUE) && (tranType == 3)) || //PO
                 ((vchType == VoucherConstants.MATERIAL_RECEIPT) && (tranType == 4))) //PPLN
                return CompSettings.PricingMode;

            if ((vchType == VoucherConstants.PURCHASE) || // Purchase
                      (vchType == VoucherConstants.PURCHASE_RETURN) || // ImpExp
                      ((vchType == VoucherConstants.SALE_ORDER) && (consignmentType == 2 || consignmentType == 1)) || // PrincipalChallan
                      (vchType == VoucherConstants.PURCHASE_ORDER) || // Purchase Order
                      ((vchType == VoucherConstants.MATERIAL_RECEIPT) && (tranType == 3)) || //Chnin
                      ((vchType == VoucherConstants.MATERIAL_ISSUE) && (tranType == 4)) || //POR
                      (vchType == VoucherConstants.PURCHASE_QUOTATION)) // jobwork
                return CompSettings.PricingModeForPurc;

            // Returned for voucher types in neither group, and for material vouchers whose
            // tranType is not 3 or 4.
            return 0;
        }

        /// <summary>
        /// Returns RefPricePickingMode applied for particular reference.
        /// </summary>
        public static int GetRefPricePickingMode(int refType, int vchType)
        {

            // Stays 0 for any refType other than 3, 4 or 5, and for refType 5 with a voucher type
            // outside the six listed.
            int pricingMode = 0;

            switch (refType)
            {
                case 4: // PurcOrder 
                    pricingMode = CompSettings.OrderRefPricePickingMode;
                    break;

                case 3: // Challan                            
                    pricingMode = CompSettings.ChallanRefPricePickingMode;
                    break;

                case 5: // Quotation
                    // For a quotation reference, the setting follows the voucher's side. Sale,
                    // sale order and material issue read the sales quotation mode; purchase,
                    // purchase order and material receipt read the purchase one. No tranType is
                    // checked.
                    switch (vchType)
                    {
                        case VoucherConstants.SALE:
                        case VoucherConstants.SALE_ORDER:
                        case VoucherConstants.MATERIAL_ISSUE:
                            pricingMode = CompSettings.SaleQtnRefPricePickingMode;
                            break;

                        case VoucherConstants.PURCHASE:
                        case VoucherConstants.PURCHASE_ORDER:
                        case VoucherConstants.MATERIAL_RECEIPT:
                            pricingMode = CompSettings.PurcQtnRefPricePickingMode;
                            break;
                    }

                    break;

            }

            return pricingMode;
        }


        /// <summary>
        /// Checks if pricing mode entry was found on voucher based on wather pricing mode 
        /// from value to rate / disc / both.
        /// Checks if based on the pricing mode specified.
        /// </summary>
        public static bool CheckIfPricingModeEntryFound(int pricingModeVal, PricingInfo pricingInfo)
        {
            // Starts true and becomes false only when every field checked for the mode is zero or
            // blank. A single non-zero value, such as an MRP under mode 2 with everything else
            // empty, counts as an entry found. Mode 2 checks the four price fields, mode 1 the
            // discount and markup fields, and any other mode checks all of them together.
            bool ret = true;

            if (pricingModeVal == 2) // Both 
            {
                if (CommonFnc.IfZero(pricingInfo.MRP) && CommonFnc.IfZero(pricingInfo.Price) && CommonFnc.IfZero(pricingInfo.PriceDU) && CommonFnc.IfZero(pricingInfo.PricePU))
                    ret = false;
            }
            else if (pricingModeVal == 1) // Disc/Markup
            {
                if (CommonFnc.IfZero(pricingInfo.DiscAmt) && CommonFnc.IfZero(pricingInfo.DiscPercentage) && BlankCompDiscStr(pricingInfo.CompoundDisc) &&
                    CommonFnc.IfZero(pricingInfo.MarkupAmt) && CommonFnc.IfZero(pricingInfo.MarkupPercentage) && BlankCompDiscStr(pricingInfo.CompoundMarkup))
                    ret = false;
            }
            else // mixed or combined
            {
                if (CommonFnc.IfZero(pricingInfo.MRP) && CommonFnc.IfZero(pricingInfo.Price) && CommonFnc.IfZero(pricingInfo.PriceDU) && CommonFnc.IfZero(pricingInfo.PricePU)
                    && CommonFnc.IfZero(pricingInfo.DiscAmt) && CommonFnc.IfZero(pricingInfo.DiscPercentage) && BlankCompDiscStr(pricingInfo.CompoundDisc) &&
                    CommonFnc.IfZero(pricingInfo.MarkupAmt) && CommonFnc.IfZero(pricingInfo.MarkupPercentage) && BlankCompDiscStr(pricingInfo.CompoundMarkup))
                    ret = false;
            }

            return ret;
        }

        /// <summary>
        /// returns pricing mode is applicable to discount column or not.
        /// </summary>
        public static bool IfPricingModeApplicableToDisc(int vchType, int tranType)
        {
            // True only when the applicable-to setting for the voucher's side is 1. Types on
            // neither side get 0 and so return false.
            return (GetPricingModeApplicableToVal(vchType, tranType) == 1);
        }

        /// <summary>
        /// Check if passed compound disc/markup str is blank.
        /// </summary>
        public static bool BlankCompDiscStr(string str)
        {
            // Null, empty or whitespace strings count as blank.
            if (string.IsNullOrWhiteSpace(str))
                return true;

            // Each '+' stage is read with Text2Dbl and the stages are summed. The string is blank
            // when the total is zero, so "0+0" is blank while "5+10" (15) is not.
            string[] arr = str.Split('+');

            double val = 0;

            for (int i = 0; i < arr.Length; i++)
                val += CommonFnc.Text2Dbl(arr[i]);

            return CommonFnc.IfZero(val);
        }

        public static bool ValidateCompoundDiscount(string compDisc, ref string errMsg)
        {
            // Forwards to CommonFnc. errMsg is passed by ref, so any message set there reaches the
            // caller.
            return CommonFnc.ValidateCompoundDiscount(compDisc, ref errMsg);
        }

        /// <summary>
        /// Checks if compound disc/markup has stages of different nature.
        /// </summary>
        public static bool CheckIfCompoundDiscDiffNature(string compoundDisc)
        {
            return CommonFnc.CheckIfCompoundDiscDiffNature(compoundDisc);
        }

        /// <summary>
        /// Gets pricing category based on transaction type and voucher type. (Input PC With Item/Party)
        /// 0 - Not needed.
        /// 1 - For item master keep pricing info as it is.
        /// 2 - For item master keep only Qty/Unit/Rate Info.
        /// </summary>
        public static int GetPricingCategory(int vchType, int tranType, bool pcWithParty)
        {
            // Sales voucher types or PO (tranType3) / PPLN (tranType4)
            if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.SALE_QUOTATION ||
                (vchType == VoucherConstants.MATERIAL_ISSUE && (tranType == 3)) || (vchType == VoucherConstants.MATERIAL_RECEIPT && (tranType == 4)))
            {
                // For an item (pcWithParty false), InputPCWithItem set gives 1. For a party the
                // flag is inverted: InputPCWithParty set gives 0 and unset gives 1. The purchase
                // branch below follows the same pattern with the ForPurc settings.
                if (pcWithParty == false)
                    return CompSettings.InputPCWithItem ? 1 : 0;
                else
                    return CompSettings.InputPCWithParty ? 0 : 1;
            }

            // Purchase voucher types or POR (tranType4) / ChallanIn (tranType3)
            if (vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_RETURN || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.PURCHASE_QUOTATION ||
                (vchType == VoucherConstants.MATERIAL_ISSUE && (tranType == 4)) || (vchType == VoucherConstants.MATERIAL_RECEIPT && (tranType == 3)))
            {
                if (pcWithParty == false)
                    return CompSettings.InputPCWithItemForPurc ? 1 : 0;
                else
                    return CompSettings.InputPCWithPartyForPurc ? 0 : 1;
            }

            // Voucher types on neither side get category 0.
            return 0;
        }

        /// <summary>
        /// Returns simple discount from compound discount after resolving compound disc with same nature.
        /// </summary>
        public static double GetSimpleDiscFromCompoundDiscWithSameNature(int discType, string compoundDisc, int discBasis, int discPercentBasis)
        {
            // Forwards the four arguments unchanged to CommonFnc.
            return CommonFnc.GetSimpleDiscFromCompoundDiscWithSameNature(discType, compoundDisc, discBasis, discPercentBasis);
        }

        /// <summary>
        /// Interchanges disc/markup variables. (discount percentage, datagridCol value and compound disc str)
        /// </summary>
        public static void InterChangeDiscountAndMarkupVariable(ref double discount, ref double discAmt, ref string compoundDisc)
        {
            CommonFnc.InterChangeDiscountAndMarkupVariable(ref discount, ref discAmt, ref compoundDisc);
        }

        public static PricingInfo GetBasePricingInfoFromItemMast(ItemDTO itemMast, int vchType, int tranType, out int baseVchType)
        {
            // Builds default pricing from the item master for the voucher's side. baseVchType
            // reports the side used: SALE for sales-side types and PURCHASE for every other type.
            // It keeps the passed vchType only when itemMast is null, in which case an empty
            // PricingInfo is returned.
            var result = new PricingInfo();
            baseVchType = vchType;

            if (itemMast == null)
                return result;
            if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.SALE_QUOTATION ||
                   (vchType == VoucherConstants.MATERIAL_ISSUE && tranType == 3) || (vchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 4))
            {
                baseVchType = VoucherConstants.SALE;

                // DefaultPricesAppliedOnSales selects which default prices are copied: 2 copies
                // both Price and PriceDU, 1 copies only PriceDU, and any other value copies only
                // Price. The price not copied is set to 0.
                if (itemMast.DefaultPricesAppliedOnSales == 2)
                {
                    result.Price = itemMast.SalePrice;
                    result.PriceDU = itemMast.SalePriceDU;
                }
                else if (itemMast.DefaultPricesAppliedOnSales == 1)
                {
                    result.Price = 0;
                    result.PriceDU = itemMast.SalePriceDU;
                }
                else
                {
                    result.Price = itemMast.SalePrice;
                    result.PriceDU = 0;
                }

                result.PricePU = itemMast.SalePricePU;
                result.MRP = itemMast.MRP;
                result.DiscPercentage = itemMast.SalesDiscount;
                // The discount string is cleared when its stages sum to zero. The markup string on
                // the following line is cleared only when it is blank or whitespace.
                result.CompoundDisc = BlankCompDiscStr(itemMast.CompoundSalesDisc) ? "" : itemMast.CompoundSalesDisc;
                result.MarkupPercentage = itemMast.SaleMarkup;
                result.CompoundMarkup = string.IsNullOrWhiteSpace(itemMast.CompoundSalesMarkup) ? "" : itemMast.CompoundSalesMarkup;
            }
            else
            {
                // Every voucher type that fails the sales test lands here, not only purchase
                // types.
                baseVchType = VoucherConstants.PURCHASE;

                if (itemMast.DefaultPricesAppliedOnPurc == 2)
                {
                    result.Price = itemMast.PurchasePrice;
                    result.PriceDU = itemMast.PurchasePriceDU;
                }
                else if (itemMast.DefaultPricesAppliedOnPurc == 1)
                {
                    result.Price = 0;
                    result.PriceDU = itemMast.PurchasePriceDU;
                }
                else
                {
                    result.Price = itemMast.PurchasePrice;
                    result.PriceDU = 0;
                }

                result.PricePU = itemMast.PurcPricePU;
                result.MRP = itemMast.MRP;
                result.DiscPercentage = itemMast.PurcDiscount;
                result.CompoundDisc = BlankCompDiscStr(itemMast.CompoundPurcDisc) ? "" : itemMast.CompoundPurcDisc;
                result.MarkupPercentage = itemMast.PurcMarkup;
                result.CompoundMarkup = string.IsNullOrWhiteSpace(itemMast.CompoundPurcMarkup) ? "" : itemMast.CompoundPurcMarkup;
            }

            double tmpDiscPercentageVal = result.DiscPercentage;
            double tmpDiscAmt = result.DiscAmt;
            string tmpCompoundDisc = result.CompoundDisc;
            // Properties cannot be passed by ref, so each group of three values is copied into
            // locals, passed through InterChangeDiscountAndMarkupVariable and written back.
            // Without the write-back, its changes would be lost. Nothing above sets DiscAmt or
            // MarkupAmt, so they start at whatever a new PricingInfo holds.
            InterChangeDiscountAndMarkupVariable(ref tmpDiscPercentageVal, ref tmpDiscAmt, ref tmpCompoundDisc);
            result.DiscPercentage = tmpDiscPercentageVal;
            result.DiscAmt = tmpDiscAmt;
            result.CompoundDisc = tmpCompoundDisc;

            double tmpMarkupPercentageVal = result.MarkupPercentage;
            double tmpMarkupAmt = result.MarkupAmt;
            string tmpCompoundMarkup = result.CompoundMarkup;
            InterChangeDiscountAndMarkupVariable(ref tmpMarkupPercentageVal, ref tmpMarkupAmt, ref tmpCompoundMarkup);
            result.MarkupPercentage = tmpMarkupPercentageVal;
            result.MarkupAmt = tmpMarkupAmt;
            result.CompoundMarkup = tmpCompoundMarkup;

            return result;
        }

        public static void SetBasePrice2PricingInfo(PricingInfo basePricingInfo, PricingInfo pricingInfo)
        {
            // The three prices are taken from the base only as a group, and only when all three
            // are zero. A line with just PricePU set therefore keeps its zero Price and PriceDU.
            if (CommonFnc.IfZero(pricingInfo.Price) && CommonFnc.IfZero(pricingInfo.PriceDU) && CommonFnc.IfZero(pricingInfo.PricePU))
            {
                pricingInfo.Price = basePricingInfo.Price;
                pricingInfo.PriceDU = basePricingInfo.PriceDU;
                pricingInfo.PricePU = basePricingInfo.PricePU;
            }

            // Each remaining field is filled on its own: a zero or blank value on the line takes
            // the base value, and a non-zero value is kept.
            if (CommonFnc.IfZero(pricingInfo.DiscPercentage))
                pricingInfo.DiscPercentage = basePricingInfo.DiscPercentage;

            if (CommonFnc.IfZero(pricingInfo.DiscAmt))
                pricingInfo.DiscAmt = basePricingInfo.DiscAmt;

            if (CommonFnc.BlankStr(pricingInfo.CompoundDisc))
                pricingInfo.CompoundDisc = basePricingInfo.CompoundDisc;

            if (CommonFnc.IfZero(pricingInfo.MarkupPercentage))
                pricingInfo.MarkupPercentage = basePricingInfo.MarkupPercentage;

            if (CommonFnc.IfZero(pricingInfo.MarkupAmt))
                pricingInfo.MarkupAmt = basePricingInfo.MarkupAmt;

            if (CommonFnc.BlankStr(pricingInfo.CompoundMarkup))
                pricingInfo.CompoundMarkup = basePricingInfo.CompoundMarkup;

            if (CommonFnc.IfZero(pricingInfo.MRP))
                pricingInfo.MRP = basePricingInfo.MRP;
        }

        public static double GetUCFactorForUnit(string itemName, string unitName, ItemDTO itemMast, bool forRate = true)
        {
            // Returns the factor for unitName measured against the main unit. It is 1 for the main
            // unit, a null item, an unknown unit or a zero factor. For the alternate unit it is
            // divideNum(1, factor); for the packing unit it is the factor itself.
            if (itemMast == null)
                return 1;

            // Display names are preferred, with the unit fields used when a name is null or empty.
            // unitName is compared against whichever value results.
            string mainUnitName = !string.IsNullOrEmpty(itemMast.MainUnitName) ? itemMast.MainUnitName : itemMast.MainUnit;
            string altUnitName = !string.IsNullOrEmpty(itemMast.AltUnitName) ? itemMast.AltUnitName : itemMast.AltUnit;

            // The main unit is tested first, so if the alternate or packing name equals the main
            // one, the result is 1.
            if (CommonFnc.CompareStr(unitName, mainUnitName) == 0)
                return 1;
            else if (CompSettings.AlternateUnit && itemMast.AltUnitReq && CommonFnc.CompareStr(unitName, altUnitName) == 0)
            {
                // ConFactor is used when it is positive; otherwise ConversionFactor is used. The
                // alternate branch also needs both the AlternateUnit setting and AltUnitReq on the
                // item.
                double conFactor = itemMast.ConFactor > 0 ? itemMast.ConFactor : itemMast.ConversionFactor;

                if (CommonFnc.IfZero(conFactor))
                    return 1;

                return CommonFnc.divideNum(1, conFactor);
            }
            else if (CompSettings.PackagingUnit && itemMast.PackingUnitReq && CommonFnc.CompareStr(unitName, itemMast.PackingUnitName) == 0)
            {
                // The packing branch needs both the PackagingUnit setting and PackingUnitReq on
                // the item. Its factor is returned as it is, not inverted as in the alternate
                // branch.
                double conFactor = itemMast.ConFactorPU;

                if (CommonFnc.IfZero(conFactor))
                    return 1;

                return conFactor;
            }
            return 1;
        }

        public static void GetItemMastUnitDetailsByCode(ItemDTO itemMast,
            out long mainUnitCode, out long altUnitCode, out long packUnitCode, out bool altUnitReq, out bool packUnitReq)
        {
            // A null item gives zero codes and false flags. packUnitCode is set to 0 whether or
            // not an item is given.
            mainUnitCode = itemMast?.tmpMainUnitCode ?? 0;
            altUnitCode = itemMast?.tmpAltUnitCode ?? 0;
            packUnitCode = 0;
            altUnitReq = itemMast?.AltUnitReq ?? false;
            packUnitReq = itemMast?.PackingUnitReq ?? false;
        }



        public static DateTime GetZeroDate()
        {
            return new DateTime(1900, 1, 1);
        }

        public static bool ValidDateInCurFY(DateTime date, string dateTypeStr, out string errMsg)
        {
            // errMsg is "" whenever the date is accepted.
            errMsg = "";

            bool ret = true;

            // Compare Date With Current FY.
            if (date < CompSettings.CurFY)
                ret = false;

            // Compare Year In Current FY .
            if (ret == true)
            {
                // The date and the books' beginning date are broken into parts using the same
                // DateType. The check then allows a two-year window: dyYear equal to beginMonth
                // with dyMonth at least beginDay, or dyYear equal to beginMonth + 1 with dyMonth
                // below beginDay. For example, if beginMonth held 2024 and beginDay held 4, dyYear
                // 2025 with dyMonth 3 passes and dyMonth 4 fails.
                int beginDay, beginMonth, beginYear, dyMonth, dyYear, dyDay;
                CommonFnc.GetDayMonthYear(out dyDay, out beginDay, out beginMonth, CompSettings.BegDate, CompSettings.DateType);
                CommonFnc.GetDayMonthYear(out dyDay, out dyMonth, out dyYear, date, CompSettings.DateType);

                if (dyYear == beginMonth)
                {
                    if (dyMonth >= beginDay)
                        ret = true;
                    else
                        ret = false;
                }
                else if (dyYear == (beginMonth + 1))
                {
                    if (dyMonth < beginDay)
                        ret = true;
                    else
                        ret = false;
                }
                else
                    ret = false;
            }

            if (!ret)
            {
                // The books-commencing message applies only to dates on or after CurFY but before
                // BooksStart. Every other rejection gets the general text built from dateTypeStr.
                if (date >= CompSettings.CurFY && date < CompSettings.BooksStart)
                    errMsg = string.Format("{0:dd-MM-yyyy} is before the books commencing date ( {1:dd-MM-yyyy} ).", date, CompSettings.BooksStart);
                else
                    errMsg = dateTypeStr + " is out of range in current financial year.";
            }

            return ret;
        }

        public static bool ValidDateInCurFY(DateTime date)
        {
            string dummyStr;
            // Runs the same check and discards the message, for callers that need only the answer.
            return ValidDateInCurFY(date, "", out dummyStr);
        }

        /// <summary>
        /// Validates the document date of an attached scanned file against the current FY.
        /// A file dated outside it cannot be attached. Empty / default dates are passed through.
        /// </summary>
        public static bool OcrDocDateInCurFY(DateTime docDate)
        {
            // default(DateTime) equals DateTime.MinValue, so both tests match the same value. An
            // unset date is accepted without a warning.
            if (docDate == DateTime.MinValue || docDate == default(DateTime))
                return true;

            if (ValidDateInCurFY(docDate))
                return true;

            // The warning is shown here, so callers only need to stop when the result is false.
            PopupService.Instance.ShowWarning(
                "Scan & Create",
                "Date of attached document does not belong to current FY. Please select relevant FY and process again.");
            return false;
        }

        public static bool ValidDemoVchDate(DateTime vchDate, out string errMsg)
        {
            errMsg = null;
            // Outside a demo copy every date is accepted and errMsg stays null, not "".
            if (!GlobalVars.DEMO_COPY)
                return true;

            int allowedDays = 15;

            DateTime firstVchDateInFirstDb;
            try
            {
                // If the call or the cast to DateTime throws, the date is accepted.
                firstVchDateInFirstDb = (DateTime)BusyObj.ts.GetFirstVchDate();
            }
            catch
            {
                return true;
            }

            // A first voucher date in 1900 or earlier applies no limit.
            if (firstVchDateInFirstDb.Year > 1900)
            {
                // Dates are compared without their time part. With a first voucher on day 1, a
                // voucher on day 15 passes and one on day 16 (1 + 15) or later fails.
                if (vchDate.Date >= firstVchDateInFirstDb.Date.AddDays(allowedDays))
                {
                    errMsg = "You are using a Demo copy and can feed data for " + allowedDays + " days only.";
                    return false;
                }
            }

            return true;
        }

        public static int SearchStr2Type(string p_str)
        {
            // Matching is exact and case-sensitive after trimming. Null and every unknown label
            // fall back to 1, the same result as "Having (As it is)".
            string str = (p_str ?? "").Trim();
            if (str == "Having (As it is)")
                return 1;
            if (str == "Exact Match")
                return 2;
            if (str == "Having (Any Word)")
                return 3;
            if (str == "Having (All Word)")
                return 4;
            return 1;
        }

        /// <summary>
        /// True when p_Compareto contains the search text. A single word is looked up as given;
        /// several words match when any one is found, or only when all are found if p_SearchAll is
        /// set. Null or empty input on either side, or search text made only of spaces, gives
        /// false.
        /// </summary>
        public static bool WildSearch(string p_str, string p_Compareto, int p_Method, bool p_SearchAll = false)
        {
            if (string.IsNullOrEmpty(p_str) || string.IsNullOrEmpty(p_Compareto))
                return false;

            int cnt = 0;
            string[] searchArray = p_str.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (searchArray.Length == 0) return false;
            // Method 1 compares ordinally and with case. Any other value ignores case.
            StringComparison comparison = (p_Method == 1) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            if (searchArray.Length > 1)
            {
                // Without p_SearchAll, the loop stops at the first word found and leaves pos at
                // its index; if no word is found, pos holds the last miss, -1. With p_SearchAll,
                // every found word is counted. For example, "red box" in "Big Red Box" with method
                // 2 and p_SearchAll finds both words and returns true; with method 1, neither
                // lowercase word is found and the result is false.
                int pos = -1;
                for (int i = 0; i < searchArray.Length; i++)
                {
                    pos = p_Compareto.IndexOf(searchArray[i], comparison);
                    if (pos >= 0)
                    {
                        if (!p_SearchAll) break;
                        cnt++;
                    }
                }
                return p_SearchAll ? (cnt == searchArray.Length) : (pos >= 0);
            }
            else
            {
                // A single word is searched with p_str itself, not with the split entry.
                return p_Compareto.IndexOf(p_str, comparison) >= 0;
            }
        }

        /// <summary>
        /// Maps a two-digit code to "code-name" and sets p_StateName to the name alone. The code
        /// must match exactly, leading zero included, so "7" or " 07" returns "" and leaves
        /// p_StateName empty. A null code also falls to the default case.
        /// </summary>
        public static string POSAsPerGSTReporting(string p_TinDigit, ref string p_StateName)
        {
            string ret = "";
            p_StateName = "";

            switch (p_TinDigit)
            {
                case "01":
                    p_StateName = "Jammu and Kashmir"; ret = "01-Jammu and Kashmir"; break;
                case "02":
                    p_StateName = "Himachal Pradesh"; ret = "02-Himachal Pradesh"; break;
                case "03":
                    p_StateName = "Punjab"; ret = "03-Punjab"; break;
                case "04":
                    p_StateName = "Chandigarh"; ret = "04-Chandigarh"; break;
                case "05":
                    p_StateName = "Uttarakhand"; ret = "05-Uttarakhand"; break;
                case "06":
                    p_StateName = "Haryana"; ret = "06-Haryana"; break;
                case "07":
                    p_StateName = "Delhi"; ret = "07-Delhi"; break;
                case "08":
                    p_StateName = "Rajasthan"; ret = "08-Rajasthan"; break;
                case "09":
                    p_StateName = "Uttar Pradesh"; ret = "09-Uttar Pradesh"; break;
                case "10":
                    p_StateName = "Bihar"; ret = "10-Bihar"; break;
                case "11":
                    p_StateName = "Sikkim"; ret = "11-Sikkim"; break;
                case "12":
                    p_StateName = "Arunachal Pradesh"; ret = "12-Arunachal Pradesh"; break;
                case "13":
                    p_StateName = "Nagaland"; ret = "13-Nagaland"; break;
                case "14":
                    p_StateName = "Manipur"; ret = "14-Manipur"; break;
                case "15":
                    p_StateName = "Mizoram"; ret = "15-Mizoram"; break;
                case "16":
                    p_StateName = "Tripura"; ret = "16-Tripura"; break;
                case "17":
                    p_StateName = "Meghalaya"; ret = "17-Meghalaya"; break;
                case "18":
                    p_StateName = "Assam"; ret = "18-Assam"; break;
                case "19":
                    p_StateName = "West Bengal"; ret = "19-West Bengal"; break;
                case "20":
                    p_StateName = "Jharkhand"; ret = "20-Jharkhand"; break;
                case "21":
                    p_StateName = "Odisha"; ret = "21-Odisha"; break;
                case "22":
                    p_StateName = "Chhattisgarh"; ret = "22-Chhattisgarh"; break;
                case "23":
                    p_StateName = "Madhya Pradesh"; ret = "23-Madhya Pradesh"; break;
                case "24":
                    p_StateName = "Gujarat"; ret = "24-Gujarat"; break;
                case "25":
                    p_StateName = "Daman and Diu"; ret = "25-Daman and Diu"; break;
                case "26":
                    p_StateName = "Dadra and Nagar Haveli"; ret = "26-Dadra and Nagar Haveli"; break;
                case "27":
                    p_StateName = "Maharashtra"; ret = "27-Maharashtra"; break;
                case "28":
                    p_StateName = "Andhra Pradesh (Old)"; ret = "28-Andhra Pradesh (Old)"; break;
                case "29":
                    p_StateName = "Karnataka"; ret = "29-Karnataka"; break;
                case "30":
                    p_StateName = "Goa"; ret = "30-Goa"; break;
                case "31":
                    p_StateName = "Lakshadweep"; ret = "31-Lakshadweep"; break;
                case "32":
                    p_StateName = "Kerala"; ret = "32-Kerala"; break;
                case "33":
                    p_StateName = "Tamil Nadu"; ret = "33-Tamil Nadu"; break;
                case "34":
                    p_StateName = "Puducherry"; ret = "34-Puducherry"; break;
                case "35":
                    p_StateName = "Andaman and Nicobar Islands"; ret = "35-Andaman and Nicobar Islands"; break;
                case "36":
                    p_StateName = "Telangana"; ret = "36-Telangana"; break;
                case "37":
                    p_StateName = "Andhra Pradesh (New)"; ret = "37-Andhra Pradesh (New)"; break;
                case "38":
                    p_StateName = "Ladakh"; ret = "38-Ladakh"; break;
                case "97":
                    p_StateName = "Other Territory"; ret = "97-Other Territory"; break;
                default:
                    p_StateName = ""; ret = ""; break;
            }
            return ret;
        }

        /// <summary>
        /// It returns true if discount column will be shown and if tot discount / discount 
        /// per unit will be applied on voucher items.
        /// </summary>
        public static bool CheckForDiscountUpdation(int vchType, int tranType)
        {
            // GetPricingMode is called without consignmentType, so a SALE_ORDER is always treated
            // as sales here.
            int priceMode = GetPricingMode(vchType, tranType);
            // Only modes 1 and 5 can return true. Mode 1 reads the party last-price-unit-wise
            // setting and mode 5 reads the item one, each with a separate flag for the sales and
            // purchase sides.
            if (priceMode == 1 || priceMode == 5)
            {
                if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.SALE_QUOTATION ||
                (vchType == VoucherConstants.MATERIAL_ISSUE && tranType == 3) || (vchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 4)) // For sales voucher types
                {
                    if (priceMode == 1)
                    {
                        if (CompSettings.ShowPartyLastPriceUnitWise)
                            return true;
                    }
                    else if (priceMode == 5)
                    {
                        if (CompSettings.ShowItemLastPriceUnitWise)
                            return true;
                    }
                }
                else if (vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_RETURN || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.PURCHASE_QUOTATION ||
                (vchType == VoucherConstants.MATERIAL_ISSUE && tranType == 4) || (vchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 3)) // For purchase voucher types
                {
                    if (priceMode == 1)
                    {
                        if (CompSettings.ShowPartyLastPriceUnitWiseForPurc)
                            return true;
                    }
                    else if (priceMode == 5)
                    {
                        if (CompSettings.ShowItemLastPriceUnitWiseForPurc)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns compound discount from simple discount percent and amt.
        /// </summary>
        public static string GetCompoundDiscFromSimpleDisc(DSMastDTO discStructure, double discPercent, double discAmt)
        {
            // Returns "" when there is no structure or it has no natures.
            string compoundDisc = "";

            if (discStructure == null || discStructure.DSNatures == null || discStructure.DSNatures.Count == 0)
                return compoundDisc;

            // Only the first nature's DiscountBasis decides the format. Basis 1 formats
            // discPercent with ItemwiseDiscDecimal places. Bases 0, 2, 3 and 5 format discAmt in
            // width 16 with CurDecimal places. Any other basis formats discPercent as basis 1
            // does, whatever DSType is.
            int discBasis = discStructure.DSNatures[0].DiscountBasis;

            if (discBasis == 1) // On % Value
                compoundDisc = CommonFnc.FormatNum(discPercent,
                    (4 + CompSettings.ItemwiseDiscDecimal), CompSettings.ItemwiseDiscDecimal, true);
            else if (discBasis == 2 || discBasis == 3 || discBasis == 5 || discBasis == 0) // On Net or MRP Amt or At Rate/MRP Applicable
                compoundDisc = CommonFnc.FormatNum(discAmt,
                    (16), CompSettings.CurDecimal, true);
            else
            {
                if (discStructure.DSType == 2) // Purc Disc Schm
                    compoundDisc = CommonFnc.FormatNum(discPercent,
                        (4 + CompSettings.ItemwiseDiscDecimal), CompSettings.ItemwiseDiscDecimal, true);
                else
                    compoundDisc = CommonFnc.FormatNum(discPercent,
                        (4 + CompSettings.ItemwiseDiscDecimal), CompSettings.ItemwiseDiscDecimal, true);
            }

            // The result is trimmed, and a null from FormatNum becomes "".
            return (compoundDisc ?? "").Trim();
        }

        #region Functions to check bank reco / ITC claimed / E-invoice / E-Way Bill status while modify/delete/cancel voucher
        /// <summary>
        /// Checks if voucher needs modification for bank reco status and asks warning if bank reco entries
        /// wants to modify/delete.
        /// </summary>
        public static bool askForBankRecoWarning(long vchCode, string vchDetail = "")
        {
            // With bank reconciliation off, no lookup is made and the change is allowed.
            if (!CompSettings.EnableBankReco)
                return true;

            var invService = new InvoiceService();

            // Any non-zero clearing status counts as reconciled. The user's Yes returns true and
            // lets the caller continue; No returns false.
            int isVoucherCleared = invService.getVchClearingStatus(vchCode);

            if (isVoucherCleared != 0)
            {
                bool ok = PopupService.Instance.AskYesNo(
                    "Bank entry " + vchDetail + " has been reconciled. Would you like to continue?",
                    "Bank Reconciled Entries!!");
                return ok;
            }
            return true;
        }

        /// <summary>
        /// Checks if voucher needs modification on ITC Status ("Itc Claimed"/"Ineligible for Cliam" / "Excess Cliam")
        /// and asks warning if try to modified/deleted voucher with ITC tagged.
        /// </summary>
        public static bool askForITCStatusWarningForDelete(long vchCode, string vchDetail = "")
        {
            if (!CompSettings.ITCTaggingReq)
                return true;

            var invService = new InvoiceService();

            // Same pattern as the bank check: any non-zero ITC status asks the user. A zero
            // status, or ITC tagging switched off, passes without a prompt.
            int itcClaimedStatus = invService.getITCClaimedStatus(vchCode);
            if (itcClaimedStatus != 0)
            {
                bool ok = PopupService.Instance.AskYesNo(
                    "It is advised not to Delete this voucher " + vchDetail + " as 'ITC Status' has already been tagged and any changes may disturb Input Claimed data. " +
                    "Do you want to continue?",
                    "ITC Status Tagged!!");
                return ok;
            }
            return true;
        }

        /// <summary>
        /// Checks if voucher can be deleted or modified. Warning will be issued based on sub-user criteria and
        /// e-invoice or e-way bill status is Generated.
        /// </summary>
        public static bool chkIfVchCanBeModifyDeleteIfEInvEWBGen(long vchCode, int vchType, string vchDetail = "")
        {
            // Orders and quotations skip the check and are allowed without a prompt.
            if (vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.SALE_QUOTATION || vchType == VoucherConstants.PURCHASE_QUOTATION) // ignore this check for these voucher types
                return true;

            // A missing session, user context or profile counts as not a super user.
            bool isSuperUser = Domain.Users.Core.UserSession.userContext?.profile?.isSuperUser ?? false;

            var invService = new InvoiceService();

            (string eInvoiceStatus, DateTime? eInvoiceDate, string ewayBillStatus, DateTime? ewayBillDate) eInvAndEWBStatus = invService.getEInvoiceEWayBillDetsFromVchCode(vchCode);

            // The test is only whether each status string is empty; the dates in the tuple are not
            // used. The e-invoice is handled before the e-way bill, so a super user may be asked
            // twice and must answer Yes both times to continue.
            if (!string.IsNullOrEmpty(eInvAndEWBStatus.eInvoiceStatus))
            {
                // A sub user is blocked only when the matching restriction is on. With the
                // restriction off, the sub user passes without any prompt.
                if (!isSuperUser && CompSettings.RestrictSubUsersToModifyDeleteEInvoice)
                {
                    PopupService.Instance.ShowError("Can't Modify/Delete!", "This Voucher " + vchDetail + " cannot be Modified/Deleted as its E-Invoice has been generated. " +
                                    "Please contact your Administrator.");
                    return false;
                }
                else if (isSuperUser)
                {
                    bool ok = PopupService.Instance.AskYesNo(
                        "E-Invoice has been generated for this voucher " + vchDetail + ". Do you still want to continue?",
                        "E-Invoice Generated!");
                    if (ok == false)
                        return false;
                }
            }

            if (!string.IsNullOrEmpty(eInvAndEWBStatus.ewayBillStatus))
            {
                if (!isSuperUser && CompSettings.RestrictSubUsersToModifyDeleteEWayBill)
                {
                    PopupService.Instance.ShowError("Can't Modify/Delete!", "This Voucher " + vchDetail + " cannot be Modified/Deleted as its E-Way Bill has been generated. " +
                                     "Please contact your Administrator.");
                    return false;
                }
                else if (isSuperUser)
                {
                    bool ok = PopupService.Instance.AskYesNo(
                        "E-Way Bill has been generated for this voucher " + vchDetail + ". Do you still want to continue?",
                        "E-Way Bill Generated!");
                    if (ok == false)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if voucher can be cancelled or not. Warning will be issued based on sub-user criteria and
        /// e-invoice or e-way bill status is Generated.
        /// </summary>
        public static bool chkIfVchCanBeCancelledIfEInvEWBGen(long vchCode)
        {
            // When the GST India setting is off, cancellation is allowed without a lookup.
            if (!CompSettings.ApplicableGSTIndia)
                return true;

            bool isSuperUser = Domain.Users.Core.UserSession.userContext?.profile?.isSuperUser ?? false;

            // Super users cancel with no prompt, unlike the modify/delete check, which asks them.
            if (isSuperUser)
                return true;

            var invService = new InvoiceService();

            (string eInvoiceStatus, DateTime? eInvoiceDate, string ewayBillStatus, DateTime? ewayBillDate) eInvAndEWBStatus = invService.getEInvoiceEWayBillDetsFromVchCode(vchCode);

            // A status blocks a sub user only when its restriction setting is on. The message
            // names whichever of the two applies.
            bool eInvPresentAndReq = CompSettings.RestrictSubUsersToModifyDeleteEInvoice && !string.IsNullOrEmpty(eInvAndEWBStatus.eInvoiceStatus);
            bool ewbPresentAndReq = CompSettings.RestrictSubUsersToModifyDeleteEWayBill && !string.IsNullOrEmpty(eInvAndEWBStatus.ewayBillStatus);

            if (!eInvPresentAndReq && !ewbPresentAndReq)
                return true;

            string msg = "";
            if (eInvPresentAndReq && ewbPresentAndReq)
                msg = "As E-Invoice / E-Way Bill for this voucher has been generated. You are not allowed to cancel this voucher.";
            else if (eInvPresentAndReq)
                msg = "As E-Invoice for this voucher has been generated. You are not allowed to cancel this voucher.";
            else
                msg = "As E-Way Bill for this voucher has been generated. You are not allowed to cancel this voucher.";

            PopupService.Instance.ShowError("Can't Cancel!", msg);
            return false;
        }
        #endregion






        public static LicenseDetDTO getLicenseDet()
        {
            // Fills the DTO from three MachineIdentifierService calls. validLicense is set to true
            // here unconditionally.
            var machineIdSvc = new Heimdall.Licensing.MachineIdentifierService();

            return new LicenseDetDTO
            {
                hddNoNew = machineIdSvc.GetHDSerialNoNew(),
                machineIdNew = machineIdSvc.GetMachineIDNew(),
                ipInfo = machineIdSvc.GetIPInfoForSoftlock(),
                validLicense = true
            };
        }
        /// <summary>
        /// VB6 GetSels equivalent - Modal dialog for master selection
        /// </summary>
        /// <param name="masterType">Type of master (1=AccGroups, 2=Accounts, 6=Items, 19=Brokers, etc.)</param>
        /// <param name="nameOrAliasType">0=Name, 1=Alias</param>
        /// <param name="selectedCodes">Reference to selected codes list (will be modified)</param>
        /// <returns>True if selections were saved, False if cancelled</returns>
        public static bool GetSelectedMasters(int masterType, int nameOrAliasType, List<long> selectedCodes)
        {
            // Create SelectMast view with parameters (revType = 0, nameType = nameOrAliasType)
            var selectMastView = new Views.SelectMast(masterType, selectedCodes, 0, nameOrAliasType);
            // The ViewModel is read before the dialog is shown so that the close handler below can
            // be attached to it.
            var viewModel = selectMastView.ViewModel;

            // Determine dialog title based on master type
            string dialogTitle;
            // Named titles cover master types 1, 2, 6 and 19; any other type gets a general title.
            switch (masterType)
            {
                case 2: // Account Master
                    dialogTitle = "List of Accounts";
                    break;
                case 6: // Item Master
                    dialogTitle = "List of Items";
                    break;
                case 19: // Broker Master
                    dialogTitle = "List of Brokers";
                    break;
                case 1: // Account Group Master
                    dialogTitle = "List of Account Groups";
                    break;
                default:
                    dialogTitle = "Select Masters";
                    break;
            }

            // Host the page in a Frame inside the dialog.
            var frame = new System.Windows.Controls.Frame { Content = selectMastView, NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };

            // Create modal dialog as child of the application main window.
            Window activeWindow = Application.Current.MainWindow;
            // The main window becomes the owner only when it exists and is loaded. Otherwise the
            // dialog has no owner and is centred on the screen.
            var isOwnerValid = activeWindow != null && activeWindow.IsLoaded;
            var dialog = new Window
            {
                Content = frame,
                Title = dialogTitle,
                Width = 500,
                Height = 650,
                WindowStartupLocation = isOwnerValid ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.SingleBorderWindow
            };

            // Set owner to main window for proper modal behavior
            if (isOwnerValid)
            {
                // With an owner set, the dialog stays above the main window and is centred on it.
                dialog.Owner = activeWindow;
            }

            // Track if OK was clicked (to distinguish from Cancel)
            bool saved = false;

            // Handle modal close request from ViewModel (OK/Cancel buttons)
            viewModel.RequestModalClose += (sender, success) =>
            {
                // Only on success is the caller's list emptied and refilled in place, so the
                // caller sees the new codes through the same reference. On Cancel the list is left
                // as it was.
                if (success)
                {
                    // OK clicked - get selected codes and update the list
                    var newCodes = viewModel.GetSelectedCodes();
                    selectedCodes.Clear();
                    selectedCodes.AddRange(newCodes);
                    saved = true;
                }
                // Cancel clicked - discard changes
                dialog.Close();
            };

            // Show modal and return result
            dialog.ShowDialog();
            // ShowDialog blocks until the window closes, so saved holds its final value here.
            // Closing the window any way other than through RequestModalClose with success leaves
            // it false.
            return saved;
        }

        // ============================================================================
        // GSTIN / PAN / Pincode Input Filters (QuaraNex)
        // These attach preview-input and paste handlers that enforce the allowed characters
        // and max-length truncation on paste.
        // ============================================================================

        private static readonly Regex GstinAlphanumericOnly = new Regex("^[A-Za-z0-9]+$", RegexOptions.Compiled);
        /// <summary>
        /// The anchored pattern checks that typed text is wholly alphanumeric; this unanchored
        /// class finds each character to strip from pasted text. The PAN filter reuses both. They
        /// are built once as static fields and shared by every attached control.
        /// </summary>
        private static readonly Regex GstinNonAlphanumeric = new Regex("[^A-Za-z0-9]", RegexOptions.Compiled);

        /// <summary>
        /// The same pair for digits: the anchored pattern checks typed text, and the class strips
        /// non-digits from pastes.
        /// </summary>
        private static readonly Regex PincodeDigitsOnly = new Regex("^[0-9]+$", RegexOptions.Compiled);
        private static readonly Regex PincodeNonDigits = new Regex("[^0-9]", RegexOptions.Compiled);

        /// <summary>
        /// Attaches input filter to a GSTIN input QuaraNex (alphanumeric only, max 15, truncated on paste).
        /// </summary>
        public static void AttachGSTINInputFilter(Presentation.Controls.QuaraNex quaraNex)
        {
            // A null control is ignored.
            if (quaraNex == null) return;

            // MaxChar is set on the control. The paste handler below enforces the same
            // 15-character limit itself.
            quaraNex.MaxChar = 15;

            quaraNex.MyPreviewTextInput += (s, e) =>
            {
                // Empty input text is let through untouched.
                if (string.IsNullOrEmpty(e.Text)) return;

                // Block the incoming character(s) if any are non-alphanumeric.
                if (!GstinAlphanumericOnly.IsMatch(e.Text))
                    e.Handled = true;
            };

            DataObject.AddPastingHandler(quaraNex, (s, e) =>
            {
                // A paste without Unicode text, such as an image, is cancelled outright.
                if (!e.DataObject.GetDataPresent(System.Windows.DataFormats.UnicodeText))
                {
                    e.CancelCommand();
                    return;
                }

                string text = (string)e.DataObject.GetData(System.Windows.DataFormats.UnicodeText) ?? string.Empty;
                string filtered = GstinNonAlphanumeric.Replace(text, string.Empty);

                // Truncate to the remaining capacity given the current content + filtered paste.
                int currentLength = (quaraNex.Text ?? string.Empty).Length - ((e.OriginalSource as System.Windows.Controls.TextBox)?.SelectionLength ?? 0);
                // The room left is measured against the current text less any selected text
                // the paste would replace. Example: 12 characters already
                // typed leave 3, so pasting "27ab-cd12" becomes "27abcd12" and is cut to "27a".
                int remaining = 15 - currentLength;
                // remaining is clamped at 0 so Substring never receives a negative length when the
                // box already holds more than the limit.
                if (remaining < 0) remaining = 0;

                if (filtered.Length > remaining)
                    filtered = filtered.Substring(0, remaining);

                // If nothing survives filtering, or there is no room left, the paste is cancelled
                // rather than inserting "".
                if (filtered.Length == 0)
                {
                    e.CancelCommand();
                    return;
                }

                // The data object is replaced only when filtering changed the text; otherwise the
                // original paste goes ahead unchanged.
                if (filtered != text)
                {
                    var dataObject = new DataObject();
                    dataObject.SetData(System.Windows.DataFormats.UnicodeText, filtered);
                    e.DataObject = dataObject;
                }
            });
        }

        /// <summary>
        /// Attaches input filter to a PAN input QuaraNex (alphanumeric only, max 10, truncated on paste).
        /// </summary>
        public static void AttachPANInputFilter(Presentation.Controls.QuaraNex quaraNex)
        {
            if (quaraNex == null) return;

            // The same filter as GSTIN with a 10-character limit, except that pasted text is also
            // uppercased. Typed characters are checked here but not uppercased.
            quaraNex.MaxChar = 10;

            quaraNex.MyPreviewTextInput += (s, e) =>
            {
                if (string.IsNullOrEmpty(e.Text)) return;

                // Block the incoming character(s) if any are non-alphanumeric.
                if (!GstinAlphanumericOnly.IsMatch(e.Text))
                    e.Handled = true;
            };

            DataObject.AddPastingHandler(quaraNex, (s, e) =>
            {
                if (!e.DataObject.GetDataPresent(System.Windows.DataFormats.UnicodeText))
                {
                    e.CancelCommand();
                    return;
                }

                string text = (string)e.DataObject.GetData(System.Windows.DataFormats.UnicodeText) ?? string.Empty;
                // Uppercasing makes the result differ from lowercase pasted text, so such a paste
                // is always replaced below. "abcde-1234f" pasted into an empty box becomes
                // "ABCDE1234F".
                string filtered = GstinNonAlphanumeric.Replace(text, string.Empty).ToUpper();

                // Truncate to the remaining capacity given the current content + filtered paste.
                int currentLength = (quaraNex.Text ?? string.Empty).Length - ((e.OriginalSource as System.Windows.Controls.TextBox)?.SelectionLength ?? 0);
                int remaining = 10 - currentLength;
                if (remaining < 0) remaining = 0;

                if (filtered.Length > remaining)
                    filtered = filtered.Substring(0, remaining);

                if (filtered.Length == 0)
                {
                    e.CancelCommand();
                    return;
                }

                if (filtered != text)
                {
                    var dataObject = new DataObject();
                    dataObject.SetData(System.Windows.DataFormats.UnicodeText, filtered);
                    e.DataObject = dataObject;
                }
            });
        }

        /// <summary>
        /// Attaches input filter to a Pincode input QuaraNex (digits only, max 6, truncated on paste).
        /// </summary>
        public static void AttachPincodeInputFilter(Presentation.Controls.QuaraNex quaraNex)
        {
            if (quaraNex == null) return;

            // Digits only, with a 6-character limit.
            quaraNex.MaxChar = 6;

            quaraNex.MyPreviewTextInput += (s, e) =>
            {
                if (string.IsNullOrEmpty(e.Text)) return;

                // Block the incoming character(s) if any are non-digits.
                if (!PincodeDigitsOnly.IsMatch(e.Text))
                    e.Handled = true;
            };

            DataObject.AddPastingHandler(quaraNex, (s, e) =>
            {
                if (!e.DataObject.GetDataPresent(System.Windows.DataFormats.UnicodeText))
                {
                    e.CancelCommand();
                    return;
                }

                string text = (string)e.DataObject.GetData(System.Windows.DataFormats.UnicodeText) ?? string.Empty;
                string filtered = PincodeNonDigits.Replace(text, string.Empty);

                // Truncate to the remaining capacity given the current content + filtered paste.
                int currentLength = (quaraNex.Text ?? string.Empty).Length - ((e.OriginalSource as System.Windows.Controls.TextBox)?.SelectionLength ?? 0);
                // For example, with "5600" already typed and no selection, remaining is 2, so
                // pasting "560 034" is stripped to "560034" and "56" is inserted.
                int remaining = 6 - currentLength;
                if (remaining < 0) remaining = 0;

                if (filtered.Length > remaining)
                    filtered = filtered.Substring(0, remaining);

                if (filtered.Length == 0)
                {
                    e.CancelCommand();
                    return;
                }

                if (filtered != text)
                {
                    var dataObject = new DataObject();
                    dataObject.SetData(System.Windows.DataFormats.UnicodeText, filtered);
                    e.DataObject = dataObject;
                }
            });
        }
    }
}
