/*
 * Backs a dialog that offers voucher series for data freezing and reports whether the user saved
 * or quit. The constructor fills the series options once. A positive voucher type loads that
 * type's series and a case-insensitive name-to-code map. Otherwise it loads every series and
 * leaves the map empty. Save first calls the optional ValidateBeforeSave hook, then raises
 * CloseRequested(true). Quit and the top bar's back button raise CloseRequested(false). The host
 * must subscribe to CloseRequested to close the window. IsPopupMode hides the top bar when true.
 */
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class frmDataFreezeSelectedViewModel : INotifyPropertyChanged
    {
        private string _voucherTypeName;
        private bool _isPopupMode;
        private readonly int _vchType;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<bool> CloseRequested;

        public frmDataFreezeSelectedViewModel(string voucherTypeName, int vchType = 0)
        {
            _voucherTypeName = voucherTypeName;
            _vchType = vchType;

            // A value of zero or below takes the all-series branch, where SeriesNameToCode stays
            // empty, so name-to-code lookups find nothing.
            if (vchType > 0)
            {
                VoucherSeriesOptions = new InvoiceService().GetSeriesList(vchType) ?? new List<string>();

                var vchSeries = ServiceRegistry.Resolve<IMasterServiceRepository>().loadAllVchSeries(vchType) ?? new List<VchSeriesIDDTO>();
                // Empty names are dropped. Names that differ only by case collapse to one key
                // holding the first entry's TmpCode, e.g. "Main" then "MAIN" both resolve to
                // Main's code.
                SeriesNameToCode = vchSeries
                    .Where(e => !string.IsNullOrEmpty(e.SeriesName))
                    .GroupBy(e => e.SeriesName, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First().TmpCode, StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                VoucherSeriesOptions = loadAllVoucherSeries();
                SeriesNameToCode = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            }

            SaveCommand = new RelayCommand(_ =>
            {
                // With no hook set, Save always closes. A hook returning false leaves the dialog
                // open and raises no event.
                if (ValidateBeforeSave != null && !ValidateBeforeSave())
                {
                    return;
                }

                RaiseClose(true);
            });

            QuitCommand = new RelayCommand(_ => RaiseClose(false));

            // The back button behaves exactly like Quit, closing with saved set to false.
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = TitleText,
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(_ => RaiseClose(false))
            };
        }

        public string TitleText => "Series-wise Data Freezing";

        public bool IsPopupMode
        {
            get { return _isPopupMode; }
            set
            {
                _isPopupMode = value;
                // ShowTopBar is computed from _isPopupMode, so its change must be announced too,
                // or a bound top bar would not update.
                onPropertyChanged(nameof(IsPopupMode));
                onPropertyChanged(nameof(ShowTopBar));
            }
        }

        public bool ShowTopBar => !_isPopupMode;

        public TopBarMenuMasterViewModel TopMenu { get; }

        public string VoucherTypeCaption => "Voucher Type : " + _voucherTypeName;

        public int VchType => _vchType;

        public List<string> VoucherSeriesOptions { get; }

        public IDictionary<string, int> SeriesNameToCode { get; }

        public ICommand SaveCommand { get; }

        public ICommand QuitCommand { get; }

        public Func<bool> ValidateBeforeSave { get; set; }

        public void RaiseClose(bool saved)
        {
            // With no subscriber this does nothing and the dialog stays open.
            CloseRequested?.Invoke(this, saved);
        }

        private List<string> loadAllVoucherSeries()
        {
            try
            {
                // Any exception is swallowed and yields an empty list, so the dialog still opens
                // with no series to choose.
                return OtherServices.getMasterNamesList(MasterConstants.SERIES_MAST, 0) ?? new List<string>();
            }
            catch
            {
                return new List<string>();
            }
        }

        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
