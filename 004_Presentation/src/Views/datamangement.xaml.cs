/*
 * Code-behind for a page whose type field, TxtType, is paired with a dropdown list, LstType, shown
 * in PopupType. The constructor creates the view model and fills the list from its TypeOptions. It
 * sets limits on the custom boxes and wires handlers that open and close the popup. The popup
 * opens on focus or on typing, and closes on a mouse pick or when ShowManualCards turns false. It
 * also closes when focus leaves both the box and the list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Logique d'interaction pour DataMangement.xaml
    /// </summary>
    public partial class DataMangement : Page
    {
        public DataMangement()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // DataContext
            DataContext = new DataManagementViewModel();
            // This local reference is captured by the lambdas below.
            var _vm = (DataManagementViewModel)DataContext;

            LstType.Visibility = Visibility.Visible;
            // The list is emptied before ItemsSource is assigned, since WPF refuses an ItemsSource
            // while Items still holds entries.
            LstType.Items.Clear();
            TxtType.BoxType = Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtType.MaxChar = 40;
            TxtType.MaxElmt = 3;
            LstType.ItemsSource = _vm.TypeOptions;

            // This is called after ItemsSource is set, so the list already holds the type options
            // when it is handed to TxtType.
            TxtType.UpdateListBox(LstType);
            TxtType.ShowListAtStartup = true;
            TxtPassword.IsPassword = true;

            TxtLocation.BoxType = Controls.QuaraNex.BoxTypes.Text;
            TxtLocation.MaxChar = 250;
            TxtFileName.MaxChar = 255;
            TxtSecurityFile.MaxChar = 255;


            // 2) Focus initial (après layout)
            Loaded += (s, e) =>
            {
                // Posting the focus call lets it run after the Loaded handlers have returned.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtType.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };

            _vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(DataManagementViewModel.ShowManualCards))
                {
                    // Only closing is forced here. When the flag turns true again, the popup
                    // reopens on focus or typing.
                    if (!_vm.ShowManualCards)
                    {
                        // Basculement Lecture : on force la fermeture
                        PopupType.IsOpen = false;
                    }
                }
            };

            // 4) Bonus : pendant la frappe, réouvrir si la popup est fermée et focus dans TxtType
            TxtType.PreviewKeyDown += (s, e) =>
            {
                if (!_vm.ShowManualCards) return;
                // Tab, Return and Escape are left out so that moving on, confirming or cancelling
                // does not reopen the list.
                if (!PopupType.IsOpen && e.Key != Key.Tab && e.Key != Key.Return && e.Key != Key.Escape)
                {
                    PopupType.Visibility = Visibility.Visible;
                    PopupType.IsOpen = true;
                }
            };

            // Sélection à la souris : recopier l'élément choisi et fermer la popup
            LstType.PreviewMouseLeftButtonUp += (s, e) =>
            {
                if (LstType.SelectedItem != null)
                {
                    TxtType.Text = LstType.SelectedItem.ToString();
                }
                // The popup closes even when the click selected nothing.
                PopupType.IsOpen = false;
            };
        }

        private void TxtType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupType.Visibility = Visibility.Visible;
            // Visibility is restored here because losing focus collapses the popup.
            PopupType.IsOpen = true;
        }

        private void TxtType_LostFocus(object sender, RoutedEventArgs e)
        {
            // Attendre que le focus atterrisse éventuellement sur LstType
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // At Background priority the focus change has settled, so focus moving into the
                // list keeps the popup open.
                if (!LstType.IsKeyboardFocusWithin)
                {
                    PopupType.IsOpen = false;

                    PopupType.Visibility = Visibility.Collapsed;
                }
            }), DispatcherPriority.Background);
        }

    }
}
