using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// HSN Validation (multiple HSN): loads the HSN/SAC codes of all items or of one item group through the GST
    /// repository (optionally with the items that have no HSN), filters them by status, validates the ticked codes
    /// on the portals (GSTFunc.ValidateHSNCodes), shows a code's description and looks codes up (frmSearchHSN).
    /// F2 loads, Esc goes back.
    /// </summary>
    public class HSNValidationViewModel : INotifyPropertyChanged
    {
        public const string OPT_ALL_ITEMS = "All Items";
        public const string OPT_GROUP = "Group Wise";
        public const string STATUS_ALL = "All";
        public const string STATUS_NOT_VALIDATED = "Not Validated";

        private const int ITEM_GROUP_MASTER_TYPE = MasterConstants.IGRP_MAST;
        private const int KEY_ESCAPE = 27;   // System.Windows.Forms.Keys.Escape
        private const int KEY_F2 = 113;      // System.Windows.Forms.Keys.F2

        private string _selectedOptionToLoadHSN = OPT_ALL_ITEMS;
        private string _selectedGroup = "";
        private bool _includeItemsWithBlankHSN;
        private string _selectedShowStatus = STATUS_ALL;
        private bool _isPopupOverlayOpen;
        private object _currentPopupPage;
        private List<HSNValidationItemViewModel> _loaded = new List<HSNValidationItemViewModel>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        public ObservableCollection<string> OptionToLoadHSNList { get; } = new ObservableCollection<string> { OPT_ALL_ITEMS, OPT_GROUP };
        public ObservableCollection<string> ShowStatusList { get; } = new ObservableCollection<string> { STATUS_ALL, STATUS_NOT_VALIDATED };
        public ObservableCollection<HSNValidationItemViewModel> HSNItems { get; } = new ObservableCollection<HSNValidationItemViewModel>();

        public ICommand LoadDataCommand { get; }
        public ICommand ShowDescriptionCommand { get; }
        public ICommand ValidateOnlineCommand { get; }
        public ICommand SearchHSNSACCodeCommand { get; }

        public HSNValidationViewModel()
        {
            LoadDataCommand = new RelayCommand(_ => loadData());
            ShowDescriptionCommand = new RelayCommand(o => showDescription(o as HSNValidationItemViewModel));
            ValidateOnlineCommand = new RelayCommand(_ => validateOnline());
            SearchHSNSACCodeCommand = new RelayCommand(_ => searchHSNSACCode());
        }

        private bool _selectAll;
        /// <summary>Ticks or clears every row shown.</summary>
        public bool SelectAll
        {
            get => _selectAll;
            set { _selectAll = value; onPropertyChanged(); foreach (var r in HSNItems) r.IsSelected = value; }
        }

        public string SelectedOptionToLoadHSN
        {
            get => _selectedOptionToLoadHSN;
            set { _selectedOptionToLoadHSN = value; onPropertyChanged(); onPropertyChanged(nameof(IsGroupEnabled)); }
        }

        public bool IsGroupEnabled => string.Equals(_selectedOptionToLoadHSN, OPT_GROUP, StringComparison.OrdinalIgnoreCase);

        public string SelectedGroup
        {
            get => _selectedGroup;
            set { _selectedGroup = value; onPropertyChanged(); }
        }

        public bool IncludeItemsWithBlankHSN
        {
            get => _includeItemsWithBlankHSN;
            set { _includeItemsWithBlankHSN = value; onPropertyChanged(); }
        }

        public string SelectedShowStatus
        {
            get => _selectedShowStatus;
            set { _selectedShowStatus = value; onPropertyChanged(); applyStatusFilter(); }
        }

        public string NoOfRecordsText => "No. of Records : " + HSNItems.Count;

        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set { _isPopupOverlayOpen = value; onPropertyChanged(); }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; onPropertyChanged(); }
        }

        /// <summary>Key handling of the page (Windows Forms key codes): F2 loads, Esc goes back.</summary>
        public void HandleKeyDown(int keyCode)
        {
            if (keyCode == KEY_F2) loadData();
            else if (keyCode == KEY_ESCAPE) NavigationService.Instance.GoBack();
        }

        public void ClosePopup()
        {
            IsPopupOverlayOpen = false;
            CurrentPopupPage = null;
        }

        private void loadData()
        {
            long groupCode = 0;
            if (IsGroupEnabled)
            {
                groupCode = MasterHelper.MasterName2CodeIfExist((SelectedGroup ?? "").Trim(), ITEM_GROUP_MASTER_TYPE);
                if (groupCode <= 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Specify a valid Item Group.");
                    return;
                }
            }

            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(2));
            try
            {
                List<GeneralDTO> rows = ServiceRegistry.Resolve<IGSTRepository>().getHSNDataForBulk(groupCode) ?? new List<GeneralDTO>();
                int sno = 1;
                _loaded = rows
                    .Where(r => IncludeItemsWithBlankHSN || !string.IsNullOrWhiteSpace(r.S1))
                    .Select(r => new HSNValidationItemViewModel
                    {
                        SNo = sno++,
                        HSNCode = (r.S1 ?? "").Trim(),
                        Description = (r.S2 ?? "").Trim(),
                        UnitCode = r.L1
                    }).ToList();
                applyStatusFilter();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("HSN Validation", ex.Message);
            }
            finally
            {
                CompleteProgressRequested?.Invoke();
            }
        }

        /// <summary>
        /// Validate Online: the ticked rows' codes go to the portals (GSTFunc.ValidateHSNCodes); a code the answer
        /// holds is "Valid" when all three portals (GST I1, e-way bill I2, e-invoice I3) take it, else "Invalid";
        /// a code it does not hold keeps its status, and an unfinished validation is told.
        /// </summary>
        private async void validateOnline()
        {
            var rows = HSNItems.Where(r => r.IsSelected && !string.IsNullOrWhiteSpace(r.HSNCode)).ToList();
            if (rows.Count == 0)
            {
                PopupService.Instance.ShowWarning("Can't Proceed !!", "Please select HSN/SAC code(s) to validate.");
                return;
            }
            var hsnDetCol = new Dictionary<string, GeneralDTO>();
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(5));
            try
            {
                bool done = await new GSTFunc().ValidateHSNCodes(rows.Select(r => r.HSNCode).Distinct().ToList(), 0, hsnDetCol, false);
                foreach (var r in rows)
                    if (hsnDetCol.TryGetValue(r.HSNCode, out GeneralDTO det))
                        r.Status = det.I1 == 1 && det.I2 == 1 && det.I3 == 1 ? "Valid" : "Invalid";
                if (!done)
                    PopupService.Instance.ShowWarning("HSN Validation", "HSN/SAC code(s) could not be validated online. Kindly re-validate after sometime.");
                applyStatusFilter();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("HSN Validation", ex.Message);
            }
            finally
            {
                CompleteProgressRequested?.Invoke();
            }
        }

        /// <summary>Search HSN/SAC Code: the search page in the overlay, to look a code up; choosing one or closing it shuts the overlay.</summary>
        private void searchHSNSACCode()
        {
            var page = new Views.frmSearchHSN();
            if (page.DataContext is frmSearchHSNViewModel search)
            {
                search.RequestClose += (s, e) => ClosePopup();
                search.HSNSelected += (s, code) => ClosePopup();
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void applyStatusFilter()
        {
            HSNItems.Clear();
            bool notValidatedOnly = string.Equals(SelectedShowStatus, STATUS_NOT_VALIDATED, StringComparison.OrdinalIgnoreCase);
            foreach (var r in _loaded)
                if (!notValidatedOnly || string.IsNullOrEmpty(r.Status)) HSNItems.Add(r);
            onPropertyChanged(nameof(NoOfRecordsText));
        }

        private void showDescription(HSNValidationItemViewModel item)
        {
            if (item == null) return;
            PopupService.Instance.ShowInfo("HSN/SAC : " + item.HSNCode,
                string.IsNullOrEmpty(item.Description) ? "No description saved for this code." : item.Description);
        }

        private void onPropertyChanged([CallerMemberName] string name = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
