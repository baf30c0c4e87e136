/*
 * Keeps the print layout of the tax summary table: a width and a header caption for each column,
 * plus a split-tax-rate flag. The constructor builds the top bar and wires the Save and Default
 * commands. It then sets the default captions and lays any stored JSON from PrintingService over
 * them, so stored values win; reversing that order would let the defaults overwrite saved
 * captions. Save turns the object into JSON, hands it back to PrintingService, and navigates back
 * once the success popup closes.
 */
using Controller.Printing.Services;
using Newtonsoft.Json;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class Config_GSTSumViewModel : INotifyPropertyChanged
    {
        TopBarMenuMasterViewModel _topMenu;
        /// <summary>
        /// TopMenu is kept out of the JSON, so the saved config holds only column settings and
        /// PopulateObject never replaces the top bar.
        /// </summary>
        [JsonIgnore]
        public TopBarMenuMasterViewModel TopMenu
        {
            get { return _topMenu; }
            set { _topMenu = value; onPropertyChanged(nameof(TopMenu)); }
        }

        // Column widths
        public int HsnLength { get; set; }
        public string HsnCaption { get; set; }
        /// <summary>
        /// No width is set by setDefaults: widths start at 0 until stored JSON supplies them, and
        /// the Default command leaves the current widths unchanged.
        /// </summary>
        public int GstRateLength { get; set; }
        public string GstRateCaption { get; set; }
        public int MainQtyLength { get; set; }
        public string MainQtyCaption { get; set; }
        public int MainUqcLength { get; set; }
        public string MainUqcCaption { get; set; }
        public int AltQtyLength { get; set; }
        public string AltQtyCaption { get; set; }
        public int AltUqcLength { get; set; }
        public string AltUqcCaption { get; set; }
        public int TaxableAmtLength { get; set; }
        public string TaxableAmtCaption { get; set; }
        /// <summary>
        /// setDefaults leaves this flag alone too, so it stays false unless a saved config sets it.
        /// </summary>
        public bool IsSplitTaxRate { get; set; }
        public int CgstRateLength { get; set; }
        public string CgstRateCaption { get; set; }
        public int CgstAmtLength { get; set; }
        public string CgstAmtCaption { get; set; }
        public int SgstRateLength { get; set; }
        public string SgstRateCaption { get; set; }
        public int SgstAmtLength { get; set; }
        public string SgstAmtCaption { get; set; }
        public int IgstRateLength { get; set; }
        public string IgstRateCaption { get; set; }
        public int IgstAmtLength { get; set; }
        public string IgstAmtCaption { get; set; }
        public int CessLength { get; set; }
        public string CessCaption { get; set; }
        public int AddCessLength { get; set; }
        public string AddCessCaption { get; set; }

        // Commands
        [JsonIgnore]
        public RelayCommand SaveCommand { get; }
        /// <summary>
        /// The commands are also left out of the JSON, so saving and restoring deal only with the
        /// column properties.
        /// </summary>
        [JsonIgnore]
        public RelayCommand DefaultCommand { get; }

        public Config_GSTSumViewModel()
        {
            _topMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Tax Summary Print Config",
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                UsedForListing = false
            };

            // Both commands get a null predicate, so no can-execute condition is supplied.
            SaveCommand = new RelayCommand(parameter => save(), (Predicate<object>)null);
            DefaultCommand = new RelayCommand(parameter => setDefaults(), (Predicate<object>)null);

            // Initialize default captions
            setDefaults();
            // The kept configuration (its widths and captions, by these property names) comes back over the defaults.
            string kept = new PrintingService().loadTaxSummaryConfig();
            // An empty or missing stored string keeps the defaults. PopulateObject overwrites only
            // the members present in the JSON, so a config saved without some caption keeps that
            // caption's default.
            if (!string.IsNullOrEmpty(kept)) JsonConvert.PopulateObject(kept, this);
        }

        /// <summary>
        /// Keeps every column's width and caption (the JSON of these properties), which the printed documents'
        /// tax summary follows.
        /// </summary>
        private void save()
        {
            // The width, caption and flag properties are written, but TopMenu and the commands are
            // skipped because of their JsonIgnore marks.
            new PrintingService().saveTaxSummaryConfig(JsonConvert.SerializeObject(this));
            // Navigation back happens only when the success popup is closed, not straight after
            // the save call.
            PopupService.Instance.ShowSuccess("Success", "Tax summary configuration saved successfully!", onClose: () => NavigationService.Instance.GoBack());
        }

        /// <summary>
        /// Resets only the fifteen captions and raises PropertyChanged for each one. The
        /// constructor and the Default command both call it.
        /// </summary>
        private void setDefaults()
        {
            HsnCaption = "HSN / SAC";
            GstRateCaption = "GST Rate";
            MainQtyCaption = "Main Qty";
            MainUqcCaption = "UQC";
            AltQtyCaption = "Alt Qty";
            AltUqcCaption = "UQC";
            TaxableAmtCaption = "Taxable Amt.";
            CgstRateCaption = "CGST (%)";
            CgstAmtCaption = "CGST Amt.";
            SgstRateCaption = "SGST (%)";
            SgstAmtCaption = "SGST Amt.";
            IgstRateCaption = "IGST (%)";
            IgstAmtCaption = "IGST Amt.";
            CessCaption = "Cess";
            AddCessCaption = "Add. Cess";

            // The auto-properties raise no notification of their own, so each caption is announced
            // here. Values loaded from JSON or widths set elsewhere raise none.
            onPropertyChanged(nameof(HsnCaption));
            onPropertyChanged(nameof(GstRateCaption));
            onPropertyChanged(nameof(MainQtyCaption));
            onPropertyChanged(nameof(MainUqcCaption));
            onPropertyChanged(nameof(AltQtyCaption));
            onPropertyChanged(nameof(AltUqcCaption));
            onPropertyChanged(nameof(TaxableAmtCaption));
            onPropertyChanged(nameof(CgstRateCaption));
            onPropertyChanged(nameof(CgstAmtCaption));
            onPropertyChanged(nameof(SgstRateCaption));
            onPropertyChanged(nameof(SgstAmtCaption));
            onPropertyChanged(nameof(IgstRateCaption));
            onPropertyChanged(nameof(IgstAmtCaption));
            onPropertyChanged(nameof(CessCaption));
            onPropertyChanged(nameof(AddCessCaption));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every call here passes nameof explicitly; CallerMemberName fills in the caller's name
        /// only when the argument is left out.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string p = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
        }
    }
}
