/*
 * Shows a popup page where a status is picked from a list and saved through
 * FrmIMSInvoiceTaggingViewModel. The view model drives the page through two hooks: CloseRequested,
 * which raises FormClosed and closes the popup, and RequestFocusField, which moves focus by
 * control name. Key presses are handled at page level: F2 and Escape go to the view model as
 * numeric codes, and Enter in the status box confirms the selection, validates and saves. The
 * caller reads the outcome through GetData and DataSaved.
 */
using Controller.DTOs;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class FrmIMSInvoiceTagging : Page
    {
        private FrmIMSInvoiceTaggingViewModel viewModel;

        public event EventHandler FormClosed;

        public FrmIMSInvoiceTagging()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = new FrmIMSInvoiceTaggingViewModel();
            DataContext = viewModel;
            InitializeControls();
            viewModel.CloseRequested += (s, e) =>
            {
                // Subscribers to FormClosed are notified before the popup is closed.
                FormClosed?.Invoke(this, EventArgs.Empty);
                PopupService.Instance.Close();
            };
            // Only "TxtStatus" is recognised; any other name leaves focus where it is.
            viewModel.RequestFocusField = (fieldName) => setFocusToField(fieldName);
            PreviewKeyDown += Page_PreviewKeyDown;
            Loaded += Page_Loaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Queued at Input priority so the focus call runs after the load pass finishes.
            Dispatcher.BeginInvoke(new Action(() => { TxtStatus.Focus(); }), DispatcherPriority.Input);
        }

        /// <summary>
        /// The form type argument is not used; this behaves like the parameterless constructor.
        /// </summary>
        public FrmIMSInvoiceTagging(IMSInvoiceTaggingFormType formType) : this()
        {
        }

        public FrmIMSInvoiceTagging(IMSTaggingDataDTO inputData) : this()
        {
            // Runs after this() has created the view model.
            viewModel.SetData(inputData);
        }

        private void InitializeControls()
        {
            LstStatus.Visibility = Visibility.Visible;
            TxtStatus.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtStatus.MaxChar = 20;
            TxtStatus.ShowListAtStartup = true;
            LstStatus.Items.Clear();
            // Items are copied once here, so later changes to StatusList do not appear in the
            // list.
            foreach (var item in viewModel.StatusList)
            {
                LstStatus.Items.Add(item);
            }
            TxtStatus.UpdateListBox(LstStatus, PopupStatus);
        }

        private void setFocusToField(string fieldName)
        {
            switch (fieldName)
            {
                case "TxtStatus":
                    TxtStatus.Focus();
                    break;
            }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // 113 and 27 are the Windows virtual-key codes for F2 and Escape.
                viewModel.HandleKeyDown(113);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // With the status popup open, Escape is left unhandled and is not passed to the
                // view model.
                if (PopupStatus.IsOpen) return;
                viewModel.HandleKeyDown(27);
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                // Enter is handled only while the status box has focus; elsewhere it passes
                // through.
                if (TxtStatus.IsFocused || TxtStatus.IsKeyboardFocusWithin)
                {
                    if (LstStatus.SelectedItem != null)
                    {
                        TxtStatus.Text = LstStatus.SelectedItem.ToString();
                    }
                    PopupStatus.IsOpen = false;
                    if (viewModel.ValidateEntry())
                    {
                        viewModel.SaveRec();
                    }
                    // Enter is consumed even when validation fails and nothing is saved.
                    e.Handled = true;
                }
            }
        }

        public IMSTaggingResultDTO GetData()
        {
            return viewModel.GetData();
        }

        public bool DataSaved
        {
            get { return viewModel.DataSaved; }
        }
    }
}
