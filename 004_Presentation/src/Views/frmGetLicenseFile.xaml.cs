/*
 * Sets up the license file request page. It binds a new frmGetLicenseFileViewModel and gives the
 * serial, email and OTP boxes the All box type with MaxChar 50, 100 and 10. Once the page has
 * loaded, it queues focus into the serial number box at Input priority, so focus lands after
 * pending layout and render work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmGetLicenseFile : Page
    {
        private frmGetLicenseFileViewModel vm;

        public frmGetLicenseFile()
        {
            InitializeComponent();

            vm = new frmGetLicenseFileViewModel();
            DataContext = vm;

            initializeControls();

            this.Loaded += (s, e) =>
            {
                // Defer focus until pending input processing is done
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        txtSerialNo.Focus();
                    }),
                    System.Windows.Threading.DispatcherPriority.Input
                );
            };
        }

        private void initializeControls()
        {
            txtSerialNo.BoxType = QuaraNex.BoxTypes.All;
            txtSerialNo.MaxChar = 50;

            txtEmail.BoxType = QuaraNex.BoxTypes.All;
            txtEmail.MaxChar = 100;

            txtOTP.BoxType = QuaraNex.BoxTypes.All;
            txtOTP.MaxChar = 10;
        }
    }
}
