using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// ItemMastViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class ItemMast : Page
    {
        private readonly ItemMastViewModel vm;

        public ItemMast(int mode, string itemName = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new ItemMastViewModel(mode, itemName);
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.FocusRequested += (s, e) => TxtName.Focus();
            vm.RequestFocusField = field => FieldFocus.To(this, field, TxtName);
            // After a save the form is cleared for the next item.
            vm.SaveCompleted += (s, e) => TxtName.Focus();
            // Item categories open in the page's popup frame; closing it moves the validation chain on.
            vm.RequestGetTagMasterSeriesDet += () => AccountMasterPopups.ShowCategories(2, vm.ItemCatCol,
                col => { vm.ItemCatCol = col; vm.ItemCatEntryDone = true; }, p => vm.OpenPopup(p), vm.ClosePopup);
            vm.RequestEnlargeImage += (s, path) => FrmImagePreview.OpenFor(path);
            // The image menu opens only where the view model offers it, with the image's stored state read afresh.
            BdrImage.ContextMenuOpening += (s, e) => { if (!vm.IsImageMenuAvailable) e.Handled = true; else vm.refreshImageInDbCache(); };
            Loaded += (s, e) => TxtName.Focus();
        }

        /// <summary>Prefills the form from an item of the cloud-sync import (frmImportVchFromCloudSync).</summary>
        public void LoadFromCloudSyncDTO(Controller.DTOs.ItemDTO dto, string originalJson, int autoCode, int masterCode, int selectedIndex)
            => vm.LoadFromCloudSyncDTO(dto, originalJson, autoCode, masterCode, selectedIndex);

        /// <summary>Calls onSaved(autoCode, masterCode, selectedIndex) when the view model saves a cloud-sync item.</summary>
        public void SubscribeToCloudSyncSaveEvent(System.Action<int, int, int> onSaved) => vm.OnCloudSyncMasterSaved += onSaved;
    }
}
