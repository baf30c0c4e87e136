/*
 * Code-behind for a page that collects either an email address or a mobile number for an account,
 * depending on the mode flag.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views 
{
    public partial class frmAskEmail : Page
    {
        /// <summary>
        /// With no arguments the page opens in email mode with an empty account name.
        /// </summary>
        public frmAskEmail(string accountName = "", bool forEmail = true)
        {
            InitializeComponent();

            // The view model receives the same mode flag, so it and the text box switch together.
            DataContext = new frmAskEmailViewModel(accountName, forEmail);

            if (!forEmail)
            {
                // Mobile mode — change placeholder and max char
                TxtEmailId.Hint = "Enter mobile no.";
                TxtEmailId.MaxChar = 40;
            }

            // Focus TxtEmailId when page loads
            this.Loaded += (s, e) => TxtEmailId.Focus();

        }
    }

}
