/*
 * Sets up the input boxes of a page bound to a frmDNDViewModel, giving each box its kind (combo,
 * text or spin) and its character and decimal limits, and drives the popup list behind the Type
 * box. The Type popup opens when TxtType gets focus. It closes on focus loss unless keyboard focus
 * has moved into the list, and picking an entry writes it to vm.Type and closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmDND : Page
    {
        /// <summary>
        /// Created once in the constructor and used as the DataContext; LstType_SelectionChanged
        /// writes into it.
        /// </summary>
        private frmDNDViewModel vm;

        /// <summary>
        /// InitializeComponent must run first, because initializeControls reads the named controls
        /// it creates.
        /// </summary>
        public frmDND()
        {
            InitializeComponent();
            vm = new frmDNDViewModel();
            this.DataContext = vm;
            initializeControls();
        }

        /// <summary>
        /// Only limits and box kinds are set here; values come through the bindings to the view
        /// model.
        /// </summary>
        private void initializeControls()
        {
            // melakukan inisialisasi control
            TxtType.BoxType = CustomTextBoxType.ComboBox;
            TxtType.MaxChar = 20;
            TxtType.ShowListAtStartup = true;

            // The five fixed entries are added before UpdateListBox, so the list already holds
            // them when it is linked to TxtType.
            LstType.Items.Clear();
            LstType.Items.Add("Barcode");
            LstType.Items.Add("QR Code");
            LstType.Items.Add("Data Field");
            LstType.Items.Add("Image");
            LstType.Items.Add("Plain Text");
            TxtType.UpdateListBox(LstType);

            // Value, Angle, Placement, Alignment, FontName and FontStyle are combo boxes, but no
            // list is filled for them here.
            TxtValue.BoxType = CustomTextBoxType.ComboBox;
            TxtValue.MaxChar = 50;

            TxtCaption.BoxType = CustomTextBoxType.TextBox;
            TxtCaption.MaxChar = 500;

            // MaxDecimal 0 and AllowNegative false keep this box to whole, non-negative numbers;
            // MaxChar, MaxDecimal and AllowNegative are set the same way on the MaxChar, Decimal
            // and Size boxes.
            TxtBarWidth.BoxType = CustomTextBoxType.SpinBox;
            TxtBarWidth.MaxChar = 2;
            TxtBarWidth.MaxDecimal = 0;
            TxtBarWidth.AllowNegative = false;

            TxtCaptionWidth.BoxType = CustomTextBoxType.TextBox;
            TxtCaptionWidth.MaxChar = 50;

            TxtAngle.BoxType = CustomTextBoxType.ComboBox;
            TxtAngle.MaxChar = 3;

            // Top, Left, Height and Width share the same limits: 8 characters, 3 decimals, no
            // negatives.
            TxtTop.BoxType = CustomTextBoxType.SpinBox;
            TxtTop.MaxChar = 8;
            TxtTop.MaxDecimal = 3;
            TxtTop.AllowNegative = false;

            TxtLeft.BoxType = CustomTextBoxType.SpinBox;
            TxtLeft.MaxChar = 8;
            TxtLeft.MaxDecimal = 3;
            TxtLeft.AllowNegative = false;

            TxtHeight.BoxType = CustomTextBoxType.SpinBox;
            TxtHeight.MaxChar = 8;
            TxtHeight.MaxDecimal = 3;
            TxtHeight.AllowNegative = false;

            TxtWidth.BoxType = CustomTextBoxType.SpinBox;
            TxtWidth.MaxChar = 8;
            TxtWidth.MaxDecimal = 3;
            TxtWidth.AllowNegative = false;

            TxtPlacement.BoxType = CustomTextBoxType.ComboBox;
            TxtPlacement.MaxChar = 12;

            TxtAlignment.BoxType = CustomTextBoxType.ComboBox;
            TxtAlignment.MaxChar = 12;

            TxtMaxChar.BoxType = CustomTextBoxType.SpinBox;
            TxtMaxChar.MaxChar = 2;
            TxtMaxChar.MaxDecimal = 0;
            TxtMaxChar.AllowNegative = false;

            TxtDecimal.BoxType = CustomTextBoxType.SpinBox;
            TxtDecimal.MaxChar = 2;
            TxtDecimal.MaxDecimal = 0;
            TxtDecimal.AllowNegative = false;

            TxtFontName.BoxType = CustomTextBoxType.ComboBox;
            TxtFontName.MaxChar = 50;

            TxtFontStyle.BoxType = CustomTextBoxType.ComboBox;
            TxtFontStyle.MaxChar = 12;

            TxtSize.BoxType = CustomTextBoxType.SpinBox;
            TxtSize.MaxChar = 2;
            TxtSize.MaxDecimal = 0;
            TxtSize.AllowNegative = false;

            // This box allows more decimals than any other box on the page, 6 within 10
            // characters.
            TxtMultiplierValue.BoxType = CustomTextBoxType.SpinBox;
            TxtMultiplierValue.MaxChar = 10;
            TxtMultiplierValue.MaxDecimal = 6;
            TxtMultiplierValue.AllowNegative = false;
        }

        #region Events

        ///<summary>membuka list type saat textbox type mendapat fokus</summary>
        private void TxtType_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opening on focus makes the list appear as soon as the user tabs or clicks into the
            // box.
            PopupType.IsOpen = true;
        }

        ///<summary>menutup list type saat textbox type kehilangan fokus</summary>
        private void TxtType_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check is deferred to Background priority so that a focus move into LstType has
            // finished first; checked at once, a click on the list would close the popup before
            // the selection registered.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstType.IsKeyboardFocusWithin)
                {
                    PopupType.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        ///<summary>menyinkronkan nilai listbox ke textbox type</summary>
        private void LstType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, leaving SelectedItem
            // null; in that case the view model and popup are left as they are.
            if (LstType.SelectedItem != null)
            {
                // The items are plain strings, so ToString yields the entry text, for example "QR
                // Code".
                vm.Type = LstType.SelectedItem.ToString();
                PopupType.IsOpen = false;
            }
        }

        #endregion
    }
}
