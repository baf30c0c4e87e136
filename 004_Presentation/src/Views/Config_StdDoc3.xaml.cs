/*
 * Code-behind for a WPF page that sets a length and a caption for each of many named fields, with
 * values bound through a Config_StdDoc3ViewModel that serves as the DataContext. Every constructor
 * runs through the vchRepId constructor, which builds the XAML tree, creates the view model, hooks
 * keyboard handling and sets limits on the input boxes. The constructors that take an
 * InvoiceCompInfoDTO then pass it to LoadFromDto on that same view model. F2 runs the view model's
 * save command when it can execute, and Escape asks for confirmation before closing the page.
 */
using Domain.DTOs;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.Controls;

namespace Presentation.Views
{
    public partial class Config_StdDoc3 : Page
    {
        /// <summary>
        /// Assigned once in the vchRepId constructor, before any other member reads it, so the key
        /// handler and the DTO constructors can use it without a null check.
        /// </summary>
        private Config_StdDoc3ViewModel vm;

        /// <summary>
        /// Chains with 0 as vchRepId, so a page built this way gets the same setup as any other,
        /// with the view model created for id 0.
        /// </summary>
        public Config_StdDoc3() : this(0)
        {
        }

        /// <summary>
        /// Every other constructor ends up here, so any setup step added to this body applies to
        /// all ways of creating the page.
        /// </summary>
        public Config_StdDoc3(int vchRepId)
        {
            // Must run first, because the named Txt... controls used in initializeControls stay
            // null until the XAML is loaded.
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new Config_StdDoc3ViewModel(vchRepId);

            // Bindings declared in the XAML resolve against this view model, so it has to exist
            // before this assignment.
            this.DataContext = vm;

            // PreviewKeyDown tunnels from the page down, so F2 and Escape reach this handler
            // before the focused QuaraNex can consume them.
            this.PreviewKeyDown += Page_PreviewKeyDown;
            // Runs after InitializeComponent, so the boxes exist, and before any LoadFromDto call,
            // so the limits are set before DTO values are loaded.
            initializeControls();
        }

        /// <summary>
        /// The chained this(0) call has already created vm, which makes this LoadFromDto call
        /// valid. The page therefore holds the DTO's data with vchRepId 0.
        /// </summary>
        public Config_StdDoc3(InvoiceCompInfoDTO existingData) : this(0)
        {
            vm.LoadFromDto(existingData);
        }

        /// <summary>
        /// Same as the DTO-only constructor, except the view model is created with the given
        /// vchRepId before LoadFromDto fills it.
        /// </summary>
        public Config_StdDoc3(InvoiceCompInfoDTO existingData, int vchRepId) : this(vchRepId)
        {
            vm.LoadFromDto(existingData);
        }

        /// <summary>
        /// Registered on PreviewKeyDown, so it sees F2 and Escape before the focused element does.
        /// Other keys pass through untouched.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // If SaveCommand is null, the null-conditional yields null, which is not equal to
                // true, so nothing runs. Save also does not run while CanExecute returns false.
                if (vm.SaveCommand?.CanExecute(null) == true)
                    vm.SaveCommand.Execute(null);

                // F2 is marked handled whether or not the save ran, so it never reaches the
                // focused box.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // The page closes only on a yes answer. On no, the form stays open with its
                // current values.
                bool confirmed = PopupService.Instance.AskYesNo("Would you like to close the form?", "Confirm");
                if (confirmed)
                {
                    // Closes the page by passing its type rather than this instance.
                    Presentation.Services.NavigationService.Instance.ClosePage(typeof(Config_StdDoc3));
                }
                // Escape is consumed for either answer, so a declined close does not also act on
                // the focused control.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each field has a pair of boxes. The ...Length box is a VeryVeryShort box limited to 3
        /// characters, for example "120", and the ...Caption box is a Long box limited to 30
        /// characters. A new field row needs both settings here, or its boxes keep whatever
        /// defaults QuaraNex gives them.
        /// </summary>
        private void initializeControls()
        {
            // Sets the box type and the character cap separately, so changing one does not change
            // the other.
            TxtSNLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtSNLength.MaxChar = 3;
            TxtSNCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtSNCaption.MaxChar = 30;
            TxtItemAliasLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtItemAliasLength.MaxChar = 3;
            TxtItemAliasCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtItemAliasCaption.MaxChar = 30;
            TxtItemNameLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtItemNameLength.MaxChar = 3;
            TxtItemNameCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtItemNameCaption.MaxChar = 30;
            TxtItemPrintNameLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtItemPrintNameLength.MaxChar = 3;
            TxtItemPrintNameCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtItemPrintNameCaption.MaxChar = 30;
            TxtItemGroupLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtItemGroupLength.MaxChar = 3;
            TxtItemGroupCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtItemGroupCaption.MaxChar = 30;
            TxtHSNSACLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtHSNSACLength.MaxChar = 3;
            TxtHSNSACCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtHSNSACCaption.MaxChar = 30;
            TxtOptField1Length.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtOptField1Length.MaxChar = 3;
            TxtOptField1Caption.BoxType = QuaraNex.BoxTypes.Long;
            TxtOptField1Caption.MaxChar = 30;
            TxtOptField2Length.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtOptField2Length.MaxChar = 3;
            TxtOptField2Caption.BoxType = QuaraNex.BoxTypes.Long;
            TxtOptField2Caption.MaxChar = 30;
            TxtTaxRateRowLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtTaxRateRowLength.MaxChar = 3;
            TxtTaxRateRowCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtTaxRateRowCaption.MaxChar = 30;
            TxtMRPLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtMRPLength.MaxChar = 3;
            TxtMRPCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtMRPCaption.MaxChar = 30;
            // The quantity and unit rows for main, alt and package use the same 3-character and
            // 30-character limits as every other row.
            TxtQtyMainLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtQtyMainLength.MaxChar = 3;
            TxtQtyMainCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtQtyMainCaption.MaxChar = 30;
            TxtUnitMainLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtUnitMainLength.MaxChar = 3;
            TxtUnitMainCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtUnitMainCaption.MaxChar = 30;
            TxtQtyAltLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtQtyAltLength.MaxChar = 3;
            TxtQtyAltCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtQtyAltCaption.MaxChar = 30;
            TxtUnitAltLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtUnitAltLength.MaxChar = 3;
            TxtUnitAltCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtUnitAltCaption.MaxChar = 30;
            TxtQtyPkgLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtQtyPkgLength.MaxChar = 3;
            TxtQtyPkgCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtQtyPkgCaption.MaxChar = 30;
            TxtUnitPkgLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtUnitPkgLength.MaxChar = 3;
            TxtUnitPkgCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtUnitPkgCaption.MaxChar = 30;
            TxtConversionLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtConversionLength.MaxChar = 3;
            TxtConversionCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtConversionCaption.MaxChar = 30;
            TxtListPriceLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtListPriceLength.MaxChar = 3;
            TxtListPriceCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtListPriceCaption.MaxChar = 30;
            TxtDiscPercentLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtDiscPercentLength.MaxChar = 3;
            TxtDiscPercentCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtDiscPercentCaption.MaxChar = 30;
            TxtDiscAmtUnitLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtDiscAmtUnitLength.MaxChar = 3;
            TxtDiscAmtUnitCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtDiscAmtUnitCaption.MaxChar = 30;
            TxtTotalDiscLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtTotalDiscLength.MaxChar = 3;
            TxtTotalDiscCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtTotalDiscCaption.MaxChar = 30;
            TxtMarkupPercentLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtMarkupPercentLength.MaxChar = 3;
            TxtMarkupPercentCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtMarkupPercentCaption.MaxChar = 30;
            TxtMkpAmtUnitLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtMkpAmtUnitLength.MaxChar = 3;
            TxtMkpAmtUnitCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtMkpAmtUnitCaption.MaxChar = 30;
            TxtTotalMkpLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtTotalMkpLength.MaxChar = 3;
            TxtTotalMkpCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtTotalMkpCaption.MaxChar = 30;
            TxtNettPriceLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtNettPriceLength.MaxChar = 3;
            TxtNettPriceCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtNettPriceCaption.MaxChar = 30;
            TxtTaxableAmtLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtTaxableAmtLength.MaxChar = 3;
            TxtTaxableAmtCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtTaxableAmtCaption.MaxChar = 30;
            // The CGST, SGST, IGST, cess and additional-cess rows each have separate percent and
            // amount pairs, so each of them gets its own pair of settings.
            TxtCGSTPercentLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtCGSTPercentLength.MaxChar = 3;
            TxtCGSTPercentCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtCGSTPercentCaption.MaxChar = 30;
            TxtCGSTAmtLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtCGSTAmtLength.MaxChar = 3;
            TxtCGSTAmtCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtCGSTAmtCaption.MaxChar = 30;
            TxtSGSTPercentLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtSGSTPercentLength.MaxChar = 3;
            TxtSGSTPercentCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtSGSTPercentCaption.MaxChar = 30;
            TxtSGSTAmtLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtSGSTAmtLength.MaxChar = 3;
            TxtSGSTAmtCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtSGSTAmtCaption.MaxChar = 30;
            TxtIGSTPercentLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtIGSTPercentLength.MaxChar = 3;
            TxtIGSTPercentCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtIGSTPercentCaption.MaxChar = 30;
            TxtIGSTAmtLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtIGSTAmtLength.MaxChar = 3;
            TxtIGSTAmtCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtIGSTAmtCaption.MaxChar = 30;
            TxtCessPercentLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtCessPercentLength.MaxChar = 3;
            TxtCessPercentCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtCessPercentCaption.MaxChar = 30;
            TxtCessAmtLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtCessAmtLength.MaxChar = 3;
            TxtCessAmtCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtCessAmtCaption.MaxChar = 30;
            TxtAddCessPercentLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtAddCessPercentLength.MaxChar = 3;
            TxtAddCessPercentCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtAddCessPercentCaption.MaxChar = 30;
            TxtAddCessAmtLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtAddCessAmtLength.MaxChar = 3;
            TxtAddCessAmtCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtAddCessAmtCaption.MaxChar = 30;
            // The amount row is the last pair configured. Any box not named in this method keeps
            // its QuaraNex defaults.
            TxtAmountLength.BoxType = QuaraNex.BoxTypes.VeryVeryShort;
            TxtAmountLength.MaxChar = 3;
            TxtAmountCaption.BoxType = QuaraNex.BoxTypes.Long;
            TxtAmountCaption.MaxChar = 30;
        }
    }
}
