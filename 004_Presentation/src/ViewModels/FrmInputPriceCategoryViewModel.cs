/*
 * Edits a price category held as a number from 1 to 26 and shown as a letter. SetData turns the
 * number into a letter, or blank when out of range. Ok turns the first character back into a
 * number, with 0 for anything else, then marks the dialog confirmed and raises RequestClose. Back
 * and Cancel raise RequestClose only. The caller reads IsConfirmed and GetData after the close.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for FrmInputPriceCategory (Price Category).
    /// Single letter A–Z; Ok confirms and closes; Back/Cancel closes without confirming.
    /// </summary>
    public class FrmInputPriceCategoryViewModel : ViewModelBase
    {
        private string _priceCategoryText;
        private string _caption;
        public string PriceCategoryText
        {
            get => _priceCategoryText;
            set
            {
                _priceCategoryText = value;
                OnPropertyChanged(nameof(PriceCategoryText));
            }
        }

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        /// Stored by SetData and exposed, but not read anywhere in this class.
        /// </summary>
        public int VchType { get; private set; }

        /// <summary>
        /// Starts true and SetData sets it true again; its setter is private and nothing here sets
        /// it false.
        /// </summary>
        private bool _canBeChanged = true;
        public bool CanBeChanged
        {
            get => _canBeChanged;
            private set
            {
                _canBeChanged = value;
                OnPropertyChanged(nameof(CanBeChanged));
            }
        }

        /// <summary>
        /// 0 means no valid letter was entered.
        /// </summary>
        public int Result { get; private set; }

        /// <summary>True when user confirmed with Ok; false when cancelled (Back/Cancel).</summary>
        public bool IsConfirmed { get; private set; }

        public ICommand OkCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand CancelCommand { get; }

        public event EventHandler RequestClose;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public FrmInputPriceCategoryViewModel()
        {
            OkCommand = new RelayCommand(_ => commit());
            BackCommand = new RelayCommand(_ => cancel());
            CancelCommand = new RelayCommand(_ => cancel());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Input Price Category",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = BackCommand
                }
            };
        }

        public void SetData(int priceCategory, int vchType, string caption)
        {
            VchType = vchType;
            // A null caption falls back to the default title.
            Caption = caption ?? "Input Price Category";
            if (priceCategory >= 1 && priceCategory <= 26)
            {
                // Example: priceCategory 3 gives 'A' + 2 = "C". Values such as 0 or 27 leave the
                // box empty.
                PriceCategoryText = ((char)('A' + priceCategory - 1)).ToString();
            }
            else
            {
                PriceCategoryText = string.Empty;
            }
            CanBeChanged = true;
        }

        public int GetData()
        {
            return Result;
        }

        private void commit()
        {
            // Example: " b " becomes "B", which yields 2.
            string s = (PriceCategoryText ?? string.Empty).Trim().ToUpperInvariant();
            if (string.IsNullOrEmpty(s))
            {
                Result = 0;
            }
            else
            {
                // Only the first character counts: "AB" gives 1 and "1" gives 0.
                char c = s[0];
                if (c >= 'A' && c <= 'Z')
                    Result = c - 'A' + 1;
                else
                    Result = 0;
            }
            // Set even when Result is 0, so confirming with a blank box returns 0 as a confirmed
            // value.
            IsConfirmed = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void cancel()
        {
            // Result and IsConfirmed are left untouched, so they keep whatever an earlier Ok
            // stored.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
