/*
 * Code-behind for the soft-lock OTP registration page. It builds the view model with the optional
 * onValidateOtp callback and sets the type and length limits of the four input boxes. Once loaded,
 * it puts focus in the mobile field.
 */
using System;
using Presentation.Controls;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmSoftLockOTPReg.xaml
    /// </summary>
    public partial class frmSoftLockOTPReg : Page
    {
        private frmSoftLockOTPRegViewModel vm;

        /// <summary>
        /// onValidateOtp defaults to null and is passed to the view model unchanged.
        /// </summary>
        public frmSoftLockOTPReg(Action onValidateOtp = null)
        {
            InitializeComponent();
            this.DataContext = new frmSoftLockOTPRegViewModel(onValidateOtp);
            vm = (frmSoftLockOTPRegViewModel)this.DataContext;

            // Called after InitializeComponent, because the named boxes exist only from then on.
            initializeControls();

            this.Loaded += (s, e) =>
            {
                // Deferred to Input priority on Loaded so focus is set after the page has finished
                // appearing.
                this.Dispatcher.BeginInvoke(
                    new Action(() => { TxtMobile.Focus(); }),
                    System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        private void initializeControls()
        {
            TxtMobile.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            // Limits: mobile 15 and email 100 as text; both OTP boxes are numeric with 6
            // characters.
            TxtMobile.MaxChar = 15;

            TxtEmail.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtEmail.MaxChar = 100;

            TxtMobileOtp.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            TxtMobileOtp.MaxChar = 6;

            TxtEmailOtp.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            TxtEmailOtp.MaxChar = 6;
        }
    }
}
