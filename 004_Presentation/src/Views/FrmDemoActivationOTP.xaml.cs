using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.ViewModels;

namespace Presentation.Views
{
	/// <summary>
	/// OTP activation page: Mobile + Pin Code, then the OTP received on the mobile,
	/// with a resend timer and buttons to resend or validate the OTP.
	/// </summary>
	public partial class FrmDemoActivationOTP : Page
	{
		public FrmDemoActivationOTP()
		{
			InitializeComponent();

			DataContext = new FrmDemoActivationOTPViewModel();

			// Auto-focus on Mobile field when page loads
			Loaded += (s, e) =>
			{
				// Deferred to Input priority so focus is requested after the pending Loaded work
				// has run.
				Dispatcher.BeginInvoke(new Action(() =>
				{
					TxtMobile.Focus();
				}), DispatcherPriority.Input);
			};
		}

		private void TxtPinCode_MyPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Only the first character is checked. A non-digit cancels the whole input.
			if (!char.IsDigit(e.Text[0]))
			{
				e.Handled = true;
			}
		}
	}
}
