/*
 * Code-behind for a column-mapping page with five dropdowns, for date, narration, reference,
 * deposit and withdrawal. Each dropdown pairs a text control with a themed list box fed by one of
 * the view model's option collections. After the initial setup, a PropertyChanged handler keeps
 * each list's selection matched to its column text. The same handler relabels the preview grid
 * headers whenever a property whose name begins with "Hdr" changes. Close requests are forwarded
 * as the page's RequestClose, and validation messages from the view model appear as warning
 * popups.
 */
using Controller.Helpers;
using Presentation.ViewModels;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class frmAIBankRecoMapping : Page
    {
        private readonly frmAIBankRecoMappingViewModel viewModel;

        public event EventHandler<bool> RequestClose;
        public frmAIBankRecoMappingViewModel ViewModel => viewModel;

        public frmAIBankRecoMapping(frmAIBankRecoMappingViewModel vm)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupDateColCard);        ThemeManager.Attach(LstDateCol);
            ThemeManager.Attach(PopupNarrationColCard);   ThemeManager.Attach(LstNarrationCol);
            ThemeManager.Attach(PopupRefColCard);         ThemeManager.Attach(LstRefCol);
            ThemeManager.Attach(PopupDepositColCard);     ThemeManager.Attach(LstDepositCol);
            ThemeManager.Attach(PopupWithdrawalColCard);  ThemeManager.Attach(LstWithdrawalCol);

            viewModel = vm;
            DataContext = viewModel;

            initDropdown(TxtDateCol, LstDateCol, viewModel.DateColOptions);
            initDropdown(TxtNarrationCol, LstNarrationCol, viewModel.NarrationColOptions);
            initDropdown(TxtRefCol, LstRefCol, viewModel.RefColOptions);
            initDropdown(TxtDepositCol, LstDepositCol, viewModel.DepositColOptions);
            initDropdown(TxtWithdrawalCol, LstWithdrawalCol, viewModel.WithdrawalColOptions);

            // Run once here because the PropertyChanged handler is attached only below, so values
            // the view model already holds would otherwise not show.
            applyPreviewHeaders();
            syncAllListSelections();

            viewModel.PropertyChanged += (s, e) =>
            {
                // A null name, which by INotifyPropertyChanged convention means all properties
                // changed, triggers no refresh here.
                if (e.PropertyName == null) return;
                // Any property with the case-sensitive prefix "Hdr" rewrites all five headers at
                // once rather than just the one that changed.
                if (e.PropertyName.StartsWith("Hdr", StringComparison.Ordinal)) { applyPreviewHeaders(); return; }
                switch (e.PropertyName)
                {
                    case nameof(viewModel.DateColText): syncListSelection(LstDateCol, viewModel.DateColText); break;
                    case nameof(viewModel.NarrationColText): syncListSelection(LstNarrationCol, viewModel.NarrationColText); break;
                    case nameof(viewModel.RefColText): syncListSelection(LstRefCol, viewModel.RefColText); break;
                    case nameof(viewModel.DepositColText): syncListSelection(LstDepositCol, viewModel.DepositColText); break;
                    case nameof(viewModel.WithdrawalColText): syncListSelection(LstWithdrawalCol, viewModel.WithdrawalColText); break;
                }
            };

            viewModel.RequestClose += (s, ok) => RequestClose?.Invoke(this, ok);
            // The sender is ignored; every validation message uses the same "Map Columns" title.
            viewModel.ValidationError += (s, msg) =>
                PopupService.Instance.ShowWarning("Map Columns", msg, null);
        }

        // Keep the DataGrid column headers in sync with the viewmodel labels.
        private void applyPreviewHeaders()
        {
            // Headers are assigned by position, so the grid's first five columns must stay in this
            // order; with fewer than five, or no grid yet, nothing is changed.
            if (GrdPreview == null || GrdPreview.Columns.Count < 5) return;
            GrdPreview.Columns[0].Header = viewModel.HdrTxnDate;
            GrdPreview.Columns[1].Header = viewModel.HdrAccountName;
            GrdPreview.Columns[2].Header = viewModel.HdrRefNo;
            GrdPreview.Columns[3].Header = viewModel.HdrDeposit;
            GrdPreview.Columns[4].Header = viewModel.HdrWithdrawal;
        }

        private void syncAllListSelections()
        {
            syncListSelection(LstDateCol, viewModel.DateColText);
            syncListSelection(LstNarrationCol, viewModel.NarrationColText);
            syncListSelection(LstRefCol, viewModel.RefColText);
            syncListSelection(LstDepositCol, viewModel.DepositColText);
            syncListSelection(LstWithdrawalCol, viewModel.WithdrawalColText);
        }

        private static void syncListSelection(ListBox lst, string? value)
        {
            if (lst == null) return;
            // A blank value clears the selection instead of searching.
            if (CommonFnc.BlankStr(value))
            {
                lst.SelectedIndex = -1;
                return;
            }
            for (int i = 0; i < lst.Items.Count; i++)
            {
                // Each item's ToString is compared case-insensitively and the first match wins, so
                // "date" selects an item "Date"; if nothing matches, the selection is cleared
                // below.
                if (string.Equals(lst.Items[i]?.ToString(), value,
                        StringComparison.OrdinalIgnoreCase))
                {
                    lst.SelectedIndex = i;
                    return;
                }
            }
            lst.SelectedIndex = -1;
        }

        private void initDropdown(
            Controls.QuaraNex txt, ListBox lst,
            System.Collections.ICollection? options)
        {
            lst.Visibility = Visibility.Visible;
            // Clearing ItemsSource first makes the list rebind even when the same collection
            // instance is assigned again.
            lst.ItemsSource = null; // force refresh
            txt.BoxType = 4;
            txt.MaxChar = 50;
            // A null options collection gives MaxElmt 0 and an empty list.
            txt.MaxElmt = options != null ? options.Count : 0;
            lst.ItemsSource = options;
            txt.UpdateListBox(lst);
            txt.ShowListAtStartup = true;
        }

        private void Dropdown_GotFocus(object sender, RoutedEventArgs e) { }
        private void Dropdown_LostFocus(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// The null-conditional call means the close button does nothing when the view model has no
        /// QuitCommand.
        /// </summary>
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e) =>
            viewModel.QuitCommand?.Execute(null);
    }
}
