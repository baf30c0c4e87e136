/*
 * Backs a sales invoice header configuration screen, exposing bindable format text, header
 * information and a colour code, plus a set of commands. Five of the commands (print styles,
 * fields available, load default, advance usage and preview) only show an information box. The
 * colour command writes the picked colour into ColorCode as hex text. Save and the top menu's back
 * button both raise CloseRequested, so closing the screen depends on the hosting view subscribing
 * to that event. setFormatName may be called after construction to replace the initial format
 * text.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class Config_PRRep1ViewModel : ViewModelBase
    {
        // ── Top Menu ──────────────────────────────────────────────────
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Bindable Properties ───────────────────────────────────────
        private string _formatText;
        /// <summary>
        /// Holds the whole label, prefix included. setFormatName adds the "Format : " prefix, but a
        /// direct set does not.
        /// </summary>
        public string FormatText
        {
            get => _formatText;
            set => SetProperty(ref _formatText, value);
        }

        private string _headerInformation;
        public string HeaderInformation
        {
            get => _headerInformation;
            set => SetProperty(ref _headerInformation, value);
        }

        private string _colorCode;
        /// <summary>
        /// Empty until a colour is picked. onPickColor then sets it to "#" followed by six
        /// uppercase hex digits for red, green and blue, with no alpha part.
        /// </summary>
        public string ColorCode
        {
            get => _colorCode;
            set => SetProperty(ref _colorCode, value);
        }

        // ── Commands ──────────────────────────────────────────────────
        public ICommand PrintStylesCommand { get; }
        public ICommand FieldsAvailableCommand { get; }
        public ICommand LoadDefaultCommand { get; }
        public ICommand PickColorCommand { get; }
        public ICommand AdvanceUsageCommand { get; }
        public ICommand PreviewCommand { get; }
        public ICommand SaveCommand { get; }

        // ── Close event ───────────────────────────────────────────────
        public event EventHandler CloseRequested;

        // ── Constructor ───────────────────────────────────────────────
        public Config_PRRep1ViewModel()
        {
            // Top Menu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // A single top menu entry. Its BackCommand is bound to backCommandExecute, so
                    // the arrow button raises CloseRequested.
                    TitleText          = "Configure Sales Invoice - Header",
                    UsedForListing     = false,
                    StarSource         = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource  = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand        = new RelayCommand(backCommandExecute)
                }
            };

            // Shown until setFormatName supplies a real format name.
            FormatText   = "Format : XXXX";
            HeaderInformation = string.Empty;
            ColorCode    = string.Empty;

            // Each lambda discards the command parameter, because the handlers take none.
            PrintStylesCommand    = new RelayCommand(_ => onPrintStyles());
            FieldsAvailableCommand = new RelayCommand(_ => onFieldsAvailable());
            LoadDefaultCommand    = new RelayCommand(_ => onLoadDefault());
            PickColorCommand      = new RelayCommand(_ => onPickColor());
            AdvanceUsageCommand   = new RelayCommand(_ => onAdvanceUsage());
            PreviewCommand        = new RelayCommand(_ => onPreview());
            SaveCommand           = new RelayCommand(_ => onSave());
        }

        // ── Command Handlers ──────────────────────────────────────────
        private void backCommandExecute(object obj)
        {
            // The null-conditional call makes this a no-op when nothing is subscribed, so the
            // screen stays open unless the view listens.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void onPrintStyles() =>
            MessageBox.Show("Print Styles functionality",
                "Print Styles", MessageBoxButton.OK, MessageBoxImage.Information);

        private void onFieldsAvailable() =>
            MessageBox.Show("Fields Available functionality",
                "Fields Available", MessageBoxButton.OK, MessageBoxImage.Information);

        private void onLoadDefault() =>
            MessageBox.Show("Load Default functionality",
                "Load Default", MessageBoxButton.OK, MessageBoxImage.Information);

        private void onPickColor()
        {
            // Show native color dialog
            var dialog = new System.Windows.Forms.ColorDialog();
            // ColorCode changes only on OK. Cancelling leaves the previous value in place.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var c = dialog.Color;
                // Example: R=255, G=128, B=0 gives "#FF8000". The X2 format pads each channel to
                // two digits, so 5 becomes "05", and any alpha value of the colour is dropped.
                ColorCode = $"#{c.R:X2}{c.G:X2}{c.B:X2}";
            }
        }

        private void onAdvanceUsage() =>
            MessageBox.Show("Advance Usage functionality",
                "Advance Usage", MessageBoxButton.OK, MessageBoxImage.Information);

        private void onPreview() =>
            MessageBox.Show("Preview functionality",
                "Preview", MessageBoxButton.OK, MessageBoxImage.Information);

        private void onSave()
        {
            // MessageBox.Show is modal, so CloseRequested is raised only after the user dismisses
            // this box.
            MessageBox.Show("Configuration saved successfully.",
                "Save", MessageBoxButton.OK, MessageBoxImage.Information);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        // ── Helpers ───────────────────────────────────────────────────
        public void setFormatName(string formatName)
        {
            // Example: "A4" gives "Format : A4". A null argument gives "Format : " with nothing
            // after it.
            FormatText = $"Format : {formatName}";
        }
    }
}
