/*
 * Hosts the images-and-notes options page for a given form type, creating its view model and using
 * it as the data context. Both constructors set up the two max-characters boxes, move keyboard
 * focus to the page once it has loaded, and map F2 to the view model's OK command. Only the
 * constructor without a popup flag also navigates back when the view model asks to close.
 */
using Controller;
using CrossCutting;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class OptionsImagesNotes : Page
    {
        private readonly OptionsImagesNotesViewModel viewModel;

        /// <summary>
        /// Passes false for popup mode; a call with only a form type, or with no arguments,
        /// resolves here and defaults to Item.
        /// </summary>
        public OptionsImagesNotes(OptionsFormType formType = OptionsFormType.Item)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            viewModel = new OptionsImagesNotesViewModel(formType, false);
            DataContext = viewModel;
            // Only this constructor subscribes, so with the popup-mode constructor a close request
            // from the view model does not move this page's navigation.
            viewModel.RequestClose += ViewModel_RequestClose;

            TxtMaxCharOneLineItem.BoxType = 1;
            TxtMaxCharOneLineItem.MaxChar = 3;
            TxtMaxCharOneLineVouchers.BoxType = 1;
            TxtMaxCharOneLineVouchers.MaxChar = 3;

            // Focus only succeeds when Focusable is true; the call is queued at Input priority so
            // it runs after the Loaded handler returns, which lets the page's PreviewKeyDown see
            // F2.
            Focusable = true;
            Loaded += (s, e) => Dispatcher.BeginInvoke(
                new Action(() => { Focus(); Keyboard.Focus(this); }),
                System.Windows.Threading.DispatcherPriority.Input);

            wireF2();
        }

        public OptionsImagesNotes(OptionsFormType formType, bool isPopupMode)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            viewModel = new OptionsImagesNotesViewModel(formType, isPopupMode);
            DataContext = viewModel;

            TxtMaxCharOneLineItem.BoxType = 1;
            TxtMaxCharOneLineItem.MaxChar = 3;
            TxtMaxCharOneLineVouchers.BoxType = 1;
            TxtMaxCharOneLineVouchers.MaxChar = 3;

            Focusable = true;
            Loaded += (s, e) => Dispatcher.BeginInvoke(
                new Action(() => { Focus(); Keyboard.Focus(this); }),
                System.Windows.Threading.DispatcherPriority.Input);

            wireF2();
        }

        /// <summary>
        /// Each constructor calls this exactly once, so one handler is added and F2 runs OK once
        /// per key press.
        /// </summary>
        private void wireF2()
        {
            PreviewKeyDown += (s, e) =>
            {
                // The ?? false treats a missing command as unable to execute, which leaves the key
                // unhandled.
                if (e.Key == Key.F2 && (viewModel?.OkCommand?.CanExecute(null) ?? false))
                {
                    viewModel.OkCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }

        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }
    }
}
