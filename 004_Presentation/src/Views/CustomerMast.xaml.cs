using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// CustomerMastViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class CustomerMast : Page
    {
        private readonly CustomerMastViewModel vm;

        public CustomerMast(string title, int mode, string modifyAccName = "", int? groupCode = null, int AccountType = 0)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new CustomerMastViewModel(title, mode, modifyAccName, groupCode ?? (AccountType != 0 ? AccountType : (int?)null));
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.FocusRequested += (s, field) => TxtName.Focus();
            vm.MultiAliasPopupClosed += (s, e) => TxtName.Focus();
            // The popups of the group's validation chain open in the page's popup frame; closing
            // one (ClosePopup) moves the chain on.
            vm.RequestShowNotes += () => vm.OpenNotesPopup();
            vm.RequestShowCostCentreInfo += (titles, values) => AccountMasterPopups.ShowOptions(titles, values, "Cost Centre",
                v => { if (v.Count > 0 && v[0] is bool on) vm.CostCenterApplicable = on; }, p => vm.OpenPopup(p), vm.ClosePopup);
            vm.RequestShowTagMasterSeries += () => AccountMasterPopups.ShowCategories(1, vm.AccCatCol,
                col => { vm.AccCatCol = col; vm.ConfirmTagMasterSeries(); }, p => vm.OpenPopup(p), vm.ClosePopup);
            vm.RequestApplyGSTINUpdate += data => vm.ApplyGSTINUpdate(data);
            vm.RequestEnlargeImage += (s, path) => FrmImagePreview.OpenFor(path);
            // The image menu opens only where the view model offers it, with the image's stored state read afresh.
            BdrImage.ContextMenuOpening += (s, e) => { if (!vm.IsImageMenuAvailable) e.Handled = true; else vm.refreshImageInDbCache(); };

            Loaded += (s, e) => TxtName.Focus();
        }

        /// <summary>Fills a new account form from a cloud-sync master (frmImportVchFromCloudSync).</summary>
        public void LoadFromCloudSyncDTO(Controller.DTOs.AccountDTO dto, string originalJson, int autoCode, int masterCode, int selectedIndex)
            => vm.LoadFromCloudSyncDTO(dto, originalJson, autoCode, masterCode, selectedIndex);

        /// <summary>Calls onSaved(autoCode, masterCode, selectedIndex) when the view model saves a cloud-sync master.</summary>
        public void SubscribeToCloudSyncSaveEvent(System.Action<int, int, int> onSaved) => vm.OnCloudSyncMasterSaved += onSaved;
    }
}
