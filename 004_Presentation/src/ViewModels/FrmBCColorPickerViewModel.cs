/*
 * Holds a colour as three channel fields and keeps a hex text field in step with them, so editing
 * either side updates the other and the preview. Channel setters clamp to 0–255 and rebuild the
 * hex text. Hex edits are parsed and copied into the channels only when they form six hex digits.
 * Swatch clicks and the constructor go through applyHex, which sets all four fields at once and
 * normalises the text. OK reports a "#RRGGBB" string built from the channels through Completed.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Colour picker logic: Red / Green / Blue channel properties, the Hex Code
    /// property, live preview, and the "#RRGGBB" result.
    /// </summary>
    public class FrmBCColorPickerViewModel : ViewModelBase
    {
        // ---- Guard against recursive RGB <-> Hex updates ---------------------

        private bool _syncing;

        // ---- Color channel state ---------------------------------------------

        private int _red;
        private int _green;
        private int _blue;
        private string _hexCode = "#000000";

        /// <summary>
        /// A null or blank initialHex is replaced by black here, and any other text that
        /// tryParseHex rejects also ends as black inside applyHex, so the picker always opens on a
        /// valid colour.
        /// </summary>
        public FrmBCColorPickerViewModel(string initialHex)
        {
            // Fixed swatch palette.
            Swatches = new ObservableCollection<string>
            {
                "#000000", "#FFFFFF", "#7F7F7F", "#C3C3C3",
                "#FF0000", "#00FF00", "#0000FF", "#FFFF00",
                "#FF00FF", "#00FFFF", "#800000", "#008000",
                "#000080", "#808000", "#800080", "#008080",
                "#FFA500", "#A52A2A", "#FFC0CB", "#4B0082"
            };

            // The parameter is expected to be a swatch string; any other type becomes null and
            // onSelectSwatch ignores it.
            SelectSwatchCommand = new RelayCommand(p => onSelectSwatch(p as string));
            OkCommand = new RelayCommand(_ => onOk());
            CancelCommand = new RelayCommand(_ => Cancelled?.Invoke(this, EventArgs.Empty));

            applyHex(string.IsNullOrWhiteSpace(initialHex) ? "#000000" : initialHex);
        }

        // ---- Events to host -------------------------------------------------

        /// <summary>Colour confirmed — returns the "#RRGGBB" hex code string.</summary>
        public event EventHandler<string> Completed;

        public event EventHandler Cancelled;

        // ---- Palette ---------------------------------------------------------

        public ObservableCollection<string> Swatches { get; }

        // ---- Commands --------------------------------------------------------

        public ICommand SelectSwatchCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        // ---- Red / Green / Blue channel properties ---------------------------
        // Assigning a channel rebuilds Hex Code.

        public int Red
        {
            get => _red;
            // clampChannel runs before SetProperty, so 300 is stored as 255 and -5 as 0.
            // onChannelChanged runs only when SetProperty returns true.
            set { if (SetProperty(ref _red, clampChannel(value))) onChannelChanged(); }
        }

        public int Green
        {
            get => _green;
            set { if (SetProperty(ref _green, clampChannel(value))) onChannelChanged(); }
        }

        public int Blue
        {
            get => _blue;
            set { if (SetProperty(ref _blue, clampChannel(value))) onChannelChanged(); }
        }

        // ---- Hex Code property -----------------------------------------------

        public string HexCode
        {
            get => _hexCode;
            // The text is stored exactly as typed, even when incomplete such as "#12"; onHexEdited
            // then decides whether it can drive the channels.
            set { if (SetProperty(ref _hexCode, value)) onHexEdited(); }
        }

        // ---- Preview colour --------------------------------------------------

        public Brush PreviewBrush => new SolidColorBrush(
            Color.FromRgb((byte)_red, (byte)_green, (byte)_blue));

        // ---- Helpers ---------------------------------------------------------

        private static int clampChannel(int v) => v < 0 ? 0 : (v > 255 ? 255 : v);

        private void onChannelChanged()
        {
            try
            {
                if (_syncing) return;
                _syncing = true;

                // Formats each channel as two uppercase hex digits, e.g. Red 255, Green 128, Blue
                // 0 gives "#FF8000". The backing field is written directly, so the HexCode setter
                // and onHexEdited do not run.
                _hexCode = $"#{_red:X2}{_green:X2}{_blue:X2}";
                OnPropertyChanged(nameof(HexCode));
                OnPropertyChanged(nameof(PreviewBrush));
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "FrmBCColorPickerViewModel.onChannelChanged", $"error : {ex.Message}", ex);
            }
            finally
            {
                _syncing = false;
            }
        }

        private void onHexEdited()
        {
            try
            {
                if (_syncing) return;

                // For example "#1A2B3C" yields 26, 43 and 60, while "#1A2B" fails the six-digit
                // check.
                if (!tryParseHex(_hexCode, out byte r, out byte g, out byte b))
                    return; // incomplete hex text — keep channels as-is

                _syncing = true;
                // Backing fields are written directly, so the clamping setters and
                // onChannelChanged do not run and the user's hex text stays as typed instead of
                // being reformatted mid-edit.
                _red   = r;
                _green = g;
                _blue  = b;
                OnPropertyChanged(nameof(Red));
                OnPropertyChanged(nameof(Green));
                OnPropertyChanged(nameof(Blue));
                OnPropertyChanged(nameof(PreviewBrush));
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "FrmBCColorPickerViewModel.onHexEdited", $"error : {ex.Message}", ex);
            }
            finally
            {
                _syncing = false;
            }
        }

        /// <summary>Applies a "#RRGGBB" hex string to all three channel properties.</summary>
        private void applyHex(string hex)
        {
            // Unparseable text falls back to black rather than keeping the previous colour.
            if (!tryParseHex(hex, out byte r, out byte g, out byte b))
                r = g = b = 0;

            _syncing = true;
            _red   = r;
            _green = g;
            _blue  = b;
            // Unlike onHexEdited, this rewrites the text in canonical form, so " ff0000" becomes
            // "#FF0000".
            _hexCode = $"#{r:X2}{g:X2}{b:X2}";
            _syncing = false;

            // Notifications go out only after all four fields hold the new colour, so listeners
            // never read a mix of old and new values.
            OnPropertyChanged(nameof(Red));
            OnPropertyChanged(nameof(Green));
            OnPropertyChanged(nameof(Blue));
            OnPropertyChanged(nameof(HexCode));
            OnPropertyChanged(nameof(PreviewBrush));
        }

        private static bool tryParseHex(string hex, out byte r, out byte g, out byte b)
        {
            r = g = b = 0;
            if (string.IsNullOrWhiteSpace(hex))
                return false;

            // Trim removes outer whitespace and TrimStart removes every leading '#', so "#ABCDEF",
            // "ABCDEF" and "##ABCDEF" all reach the length check.
            var body = hex.Trim().TrimStart('#');
            if (body.Length != 6)
                return false;

            if (byte.TryParse(body.Substring(0, 2), System.Globalization.NumberStyles.HexNumber,
                       System.Globalization.CultureInfo.InvariantCulture, out r)
                && byte.TryParse(body.Substring(2, 2), System.Globalization.NumberStyles.HexNumber,
                       System.Globalization.CultureInfo.InvariantCulture, out g)
                && byte.TryParse(body.Substring(4, 2), System.Globalization.NumberStyles.HexNumber,
                       System.Globalization.CultureInfo.InvariantCulture, out b))
                return true;

            // The outputs are zeroed again because a failed chain may already have filled r or g.
            r = g = b = 0;
            return false;
        }

        private void onSelectSwatch(string hex)
        {
            if (!string.IsNullOrWhiteSpace(hex))
                applyHex(hex);
        }

        private void onOk()
        {
            try
            {
                // Built from the channels rather than HexCode, so a half-typed hex box still
                // returns the last valid colour in uppercase form.
                var result = $"#{_red:X2}{_green:X2}{_blue:X2}";
                Completed?.Invoke(this, result);
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "FrmBCColorPickerViewModel.onOk", $"error : {ex.Message}", ex);
            }
        }
    }
}
