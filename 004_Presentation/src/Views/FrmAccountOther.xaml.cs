using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// FrmAccountOtherViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class FrmAccountOther : Page
    {
        private readonly FrmAccountOtherViewModel vm;

        public FrmAccountOther(string title, int mode, string accountName = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmAccountOtherViewModel(title, mode, accountName);
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.FocusRequested += (s, e) => TxtName.Focus();
            vm.RequestFocusField = field => FieldFocus.To(this, field, TxtName);
            // The popups of the group's validation chain open in the page's popup frame; closing
            // one (ClosePopup) moves the chain on. The TDS popups the view model opens itself.
            vm.RequestShowNotes += () => vm.OpenNotes();
            vm.RequestShowDepreciation += () => vm.OpenDepreciation();
            vm.RequestShowCreditLimits += showCreditLimits;
            vm.RequestShowBBDetails += showBBDetails;
            vm.RequestShowScheduleIIITagging += showScheduleIIITagging;
            vm.RequestShowCostCentreInfo += (titles, values) => AccountMasterPopups.ShowOptions(titles, values, "Cost Centre",
                v => { if (v.Count > 0 && v[0] is bool on) vm.CostCenterApplicable = on; }, vm.OpenPopup, vm.ClosePopup);
            vm.RequestShowTagMasterSeries += () => AccountMasterPopups.ShowCategories(1, vm.AccCatCol,
                col => { vm.AccCatCol = col; vm.ConfirmTagMasterSeries(); }, vm.OpenPopup, vm.ClosePopup);
            vm.RequestShowDateWiseHSN += (s, e) => showDateWiseHSN();
            vm.RequestOpenGSTINValidation += showGSTINDetails;
            vm.RequestEnlargeImage += (s, path) => FrmImagePreview.OpenFor(path);
            // The image menu opens only where the view model offers it, with the image's stored state read afresh.
            BdrImage.ContextMenuOpening += (s, e) => { if (!vm.IsImageMenuAvailable) e.Handled = true; else vm.refreshImageInDbCache(); };
            // Leaving the group box for another field of the page checks the group and runs its prompts.
            CmbGroup.LostKeyboardFocus += (s, e) =>
            {
                if (!(e.NewFocus is System.Windows.Media.Visual to) || !IsAncestorOf(to) || CmbGroup.IsKeyboardFocusWithin || vm.IsPopupOpen) return;
                if (vm.validateGroup(true)) vm.ValidateGroup();
            };
            Loaded += (s, e) => TxtName.Focus();
        }

        /// <summary>The credit limit of a party or bank OD account (FrmCreditLimits); OK keeps it, either button goes on.</summary>
        private void showCreditLimits()
        {
            var page = new FrmCreditLimits();
            page.ViewModel.SetData(vm.DefineCreditLimit ? "Y" : "N", vm.MaxCrdtLmt.ToString("F2"));
            page.ViewModel.SaveRequested += (s, d) =>
            {
                vm.DefineCreditLimit = d.WantToSetCreditLimit == "Y";
                vm.MaxCrdtLmt = double.TryParse(d.MaximumCreditAllowed, out double max) ? max : 0;
                vm.ClosePopup();
            };
            page.ViewModel.CloseRequested += (s, e) => vm.ClosePopup();
            vm.OpenPopup(page);
        }

        /// <summary>The bills of the opening balance (FrmBBDetOfOpBal); a save replaces the account's, any close confirms.</summary>
        private void showBBDetails()
        {
            var bills = vm.GetBBDetailsData();
            int.TryParse(vm.DrCr == "D" ? vm.CreditDaysSale : vm.CreditDaysPurchase, out int creditDays);
            var page = new FrmBBDetOfOpBal(bills != null && bills.Count > 0 ? bills : null, vm.GetConfigI30Name(), creditDays);
            var pageVm = (FrmBBDetOfOpBalViewModel)page.DataContext;
            pageVm.OriginalTotalAmount = vm.OpBal ?? "0.00";
            pageVm.OriginalTotalDC = vm.DrCr == "D" ? "D" : "C";
            pageVm.setHeaderInfo(vm.Name, (vm.DrCr == "D" ? -1 : 1) * (double.TryParse(vm.OpBal, out double opBal) ? opBal : 0), vm.BranchwiseBalReq == "Y", 0L);
            pageVm.RequestClose += (s, e) =>
            {
                if (e.IsSaved && e.BBDetails != null) vm.SetBBDetailsData(e.BBDetails);
                vm.ConfirmBBDetails();
                vm.ClosePopup();
            };
            vm.OpenPopup(page);
        }

        /// <summary>The account's Schedule III heads (FrmTaggingScheduleIIIAccounts); closing keeps the tagging shown.</summary>
        private void showScheduleIIITagging()
        {
            var page = new FrmTaggingScheduleIIIAccounts(0);
            var pageVm = (FrmTaggingScheduleIIIAccountsViewModel)page.DataContext;
            if (!string.IsNullOrEmpty(vm.SchIIIBalanceSheet) || !string.IsNullOrEmpty(vm.SchIIIProfitLoss))
                pageVm.SetInitialValues(vm.SchIIIBalanceSheet, vm.SchIIIProfitLoss);
            pageVm.CloseRequested += (s, e) =>
            {
                vm.SchIIIBalanceSheet = pageVm.GetBalanceSheetTaggingInt();
                vm.SchIIIProfitLoss = pageVm.GetProfitLossTaggingInt();
                vm.ConfirmScheduleIIITagging();
                vm.ClosePopup();
            };
            vm.OpenPopup(page);
        }

        /// <summary>The HSN codes by date (HSN Browse): a confirmed, valid list replaces the account's.</summary>
        private void showDateWiseHSN()
        {
            var page = new frmDateWiseHSN();
            var pageVm = (frmDateWiseHSNViewModel)page.DataContext;
            pageVm.IsPopupMode = true;
            page.setData(vm.DateWiseHSNData, vm.HSNCode ?? "", vm.Name ?? "", 2);
            pageVm.RequestClose += (s, e) =>
            {
                if (pageVm.IsConfirmed)
                {
                    if (!page.validateData()) return;
                    vm.DateWiseHSNData = page.getData();
                }
                vm.ClosePopup();
            };
            vm.OpenPopup(page);
        }

        /// <summary>
        /// The GSTIN's details (Validate GSTIN): info holds the account's values by position (1 name,
        /// 2 GSTIN, ...). Update &amp; Back puts the details shown into the account (name when blank,
        /// address, state, type of dealer).
        /// </summary>
        private void showGSTINDetails(int ledgerCode, int typeOfDealer, Microsoft.VisualBasic.Collection info)
        {
            var page = new frmGSTINDet { UsedFromAccMaster = true, AccDetCol = info, m_DealerType1 = typeOfDealer };
            page.m_GSTIN = info != null && info.Count >= 2 ? info[2]?.ToString() ?? "" : vm.GSTIN ?? "";
            page.ViewModel.RequestCloseWithoutData += () => vm.ClosePopup();
            page.ViewModel.RequestClose += (s, e) =>
            {
                var col = page.GetDataCol();
                if (col.Count > 0 && col[1] is Controller.DTOs.udtGeneral d)
                {
                    if (string.IsNullOrWhiteSpace(vm.Name) && !string.IsNullOrWhiteSpace(d.S1)) vm.Name = d.S1;
                    if (!string.IsNullOrWhiteSpace(d.S2)) vm.Address = CommonFunctions.combineAddress(d.S2, d.S3, d.S4, d.S5);
                    if (!string.IsNullOrWhiteSpace(d.S6)) vm.State = d.S6;
                    if (d.I2 != 0) vm.GSTType = Controller.Helpers.CommonFnc.getDealerStr(d.I2);
                }
                vm.ClosePopup();
            };
            vm.OpenPopup(page);
        }

        /// <summary>Fills a new account form from a cloud-sync master (frmImportVchFromCloudSync).</summary>
        public void LoadFromCloudSyncDTO(Controller.DTOs.AccountDTO dto, string originalJson, int autoCode, int masterCode, int selectedIndex)
            => vm.LoadFromCloudSyncDTO(dto, originalJson, autoCode, masterCode, selectedIndex);

        /// <summary>Calls onSaved(autoCode, masterCode, selectedIndex) when the view model saves a cloud-sync master.</summary>
        public void SubscribeToCloudSyncSaveEvent(Action<int, int, int> onSaved) => vm.OnCloudSyncMasterSaved += onSaved;
    }
}
