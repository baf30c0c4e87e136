/*
 * Provides a top bar control whose images, title, commands and action-button settings are
 * dependency properties, so they can be bound from XAML. Most handlers look for a
 * TopBarMenuMasterViewModel in DataContext. It is either the DataContext itself or the first such
 * item when DataContext is a collection. Loaded starts the view model's favourite listening and
 * Unloaded stops it. Export actions search up the visual tree for the nearest IExportable ancestor
 * and call its email, print, Excel or PDF method, and they show failures in message boxes. Export3
 * opens and closes a popup whose entries run the Excel and PDF exports.
 */
using Presentation.Interfaces;
using Presentation.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Controls
{
    /// <summary>
    /// Interaction logic for TopBarMenuMaster.xaml
    /// </summary>
    public partial class TopBarMenuMaster : UserControl
    {
        /// <summary>
        /// Backs BackCommandSource even though the field is named ImageSourceProperty; the getter
        /// and setter below both go through this field, so code outside the class has to use this
        /// field name to reach that property.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
        DependencyProperty.Register(nameof(BackCommandSource), typeof(ImageSource), typeof(TopBarMenuMaster));

        /// <summary>
        /// Defaults to false, so the bar behaves as a non-listing bar unless a binding or setter
        /// sets this.
        /// </summary>
        public static readonly DependencyProperty UsedForListingProperty =
            DependencyProperty.Register(nameof(UsedForListing), typeof(bool), typeof(TopBarMenuMaster), new PropertyMetadata(false));

        public static readonly DependencyProperty StarSourceProperty =
        DependencyProperty.Register(nameof(StarSource), typeof(ImageSource), typeof(TopBarMenuMaster));

        public static readonly DependencyProperty SettingSourceProperty =
        DependencyProperty.Register(nameof(SettingSource), typeof(ImageSource), typeof(TopBarMenuMaster));

        public static readonly DependencyProperty Export3SourceProperty =
        DependencyProperty.Register(nameof(Export3Source), typeof(ImageSource), typeof(TopBarMenuMaster));

        public static readonly DependencyProperty Export2SourceProperty =
       DependencyProperty.Register(nameof(Export2Source), typeof(ImageSource), typeof(TopBarMenuMaster));

        public static readonly DependencyProperty Export1SourceProperty =
       DependencyProperty.Register(nameof(Export1Source), typeof(ImageSource), typeof(TopBarMenuMaster));

        public static readonly DependencyProperty TitleTextProperty =
        DependencyProperty.Register(nameof(TitleText), typeof(string), typeof(TopBarMenuMaster));

        public static readonly DependencyProperty BackCommandProperty =
        DependencyProperty.Register(nameof(BackCommand), typeof(ICommand), typeof(TopBarMenuMaster));

        public static readonly DependencyProperty SettingsCommandProperty =
        DependencyProperty.Register(nameof(SettingsCommand), typeof(ICommand), typeof(TopBarMenuMaster));

        /// <summary>
        /// Defaults to "Action", so the caption shows text even when nothing binds it.
        /// </summary>
        public static readonly DependencyProperty ActionButtonCaptionProperty =
        DependencyProperty.Register(nameof(ActionButtonCaption), typeof(string), typeof(TopBarMenuMaster), new PropertyMetadata("Action"));

        /// <summary>
        /// Has no default, so it stays null until a list is bound or set.
        /// </summary>
        public static readonly DependencyProperty ActionButtonListProperty =
        DependencyProperty.Register(nameof(ActionButtonList), typeof(IEnumerable<ButtonItem>), typeof(TopBarMenuMaster));

        /// <summary>
        /// Defaults to 120.0, which is a double literal to match the registered double type; an int
        /// default would fail when the metadata is checked.
        /// </summary>
        public static readonly DependencyProperty ActionButtonWidthProperty =
        DependencyProperty.Register(nameof(ActionButtonWidth), typeof(double), typeof(TopBarMenuMaster), new PropertyMetadata(120.0));
        public ImageSource BackCommandSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        public bool UsedForListing
        {
            get { return (bool)GetValue(UsedForListingProperty); }
            set { SetValue(UsedForListingProperty, value); }
        }
        public ImageSource StarSource
        {
            get { return (ImageSource)GetValue(StarSourceProperty); }
            set { SetValue(StarSourceProperty, value); }
        }

        public ImageSource SettingSource
        {
            get { return (ImageSource)GetValue(SettingSourceProperty); }
            set { SetValue(SettingSourceProperty, value); }
        }

        public ImageSource Export3Source
        {
            get { return (ImageSource)GetValue(Export3SourceProperty); }
            set { SetValue(Export3SourceProperty, value); }
        }

        public ImageSource Export2Source
        {
            get { return (ImageSource)GetValue(Export2SourceProperty); }
            set { SetValue(Export2SourceProperty, value); }
        }

        public ImageSource Export1Source
        {
            get { return (ImageSource)GetValue(Export1SourceProperty); }
            set { SetValue(Export1SourceProperty, value); }
        }
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public ICommand BackCommand
        {
            get { return (ICommand)GetValue(BackCommandProperty); }
            set { SetValue(BackCommandProperty, value); }
        }

        public ICommand SettingsCommand
        {
            get { return (ICommand)GetValue(SettingsCommandProperty); }
            set { SetValue(SettingsCommandProperty, value); }
        }
        public string ActionButtonCaption
        {
            get { return (string)GetValue(ActionButtonCaptionProperty); }
            set { SetValue(ActionButtonCaptionProperty, value); }
        }

        public IEnumerable<ButtonItem> ActionButtonList
        {
            get { return (IEnumerable<ButtonItem>)GetValue(ActionButtonListProperty); }
            set { SetValue(ActionButtonListProperty, value); }
        }
        public double ActionButtonWidth
        {
            get { return (double)GetValue(ActionButtonWidthProperty); }
            set { SetValue(ActionButtonWidthProperty, value); }
        }

        public TopBarMenuMaster()
        {
            InitializeComponent();
            // Registers the export popup's card with the theme manager.
            Services.ThemeManager.Attach(ExportPopupCard);

            // Loaded and Unloaded can each run more than once as the control enters and leaves the
            // tree, so favourite listening is switched on and off in pairs rather than once in the
            // constructor.
            this.Loaded += TopBarMenuMaster_Loaded;
            // Leaving the tree detaches the bar's favourite handlers; Loaded attaches them again.
            this.Unloaded += (s, e) => getTopBarViewModel()?.ListenToFavorites(false);
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // 1. Try ViewModel command first
            var vm = getTopBarViewModel();
            // The sender is passed to both CanExecute and Execute, so the command gets the clicked
            // button as its parameter.
            if (vm?.BackCommand != null && vm.BackCommand.CanExecute(sender))
            {
                vm.BackCommand.Execute(sender);
                return;
            }
            // 2. If ViewModel has no command, use NavigationService directly
            if (Services.NavigationService.Instance.CanGoBack)
                Services.NavigationService.Instance.GoBack();
        }

        private void TopBarMenuMaster_Loaded(object sender, RoutedEventArgs e)
        {
            // Refresh the star state from the bar's view model once it is shown.
            TopBarMenuMasterViewModel vm = this.DataContext as TopBarMenuMasterViewModel;
            // The view model starts listening before the star is refreshed, so a favourite change
            // after this point still reaches the star.
            if (vm != null)
            {
                vm.ListenToFavorites(true);
                vm.UpdateStarState();
                return;
            }

            // Accepts a collection DataContext and applies the same first-match rule as
            // getTopBarViewModel; the break stops at the first match, so later view models in the
            // collection are never activated.
            IEnumerable items = this.DataContext as IEnumerable;
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item is TopBarMenuMasterViewModel itemVm)
                    {
                        itemVm.ListenToFavorites(true);
                        itemVm.UpdateStarState();
                        break;
                    }
                }
            }
        }
        private void Export1Button_Click(object sender, RoutedEventArgs e)
        {
            var vm = getTopBarViewModel();
            if (vm?.Export1Cmd != null && vm.Export1Cmd.CanExecute(null))
            {
                return;
            }

            // Fallback: find any IExportable parent
            try
            {
                // The search starts from this control's parent, so the bar itself is never taken
                // as the exportable source even if it implemented IExportable.
                IExportable exportable = FindExportableParent();
                if (exportable != null)
                {
                    exportable.ExportAndEmail();
                }
                else
                {
                    MessageBox.Show("Could not access data for email.", "Email Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error preparing email: {ex.Message}", "Email Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Export2Button_Click(object sender, RoutedEventArgs e)
        {
            var vm = getTopBarViewModel();
            if (vm?.Export2Cmd != null && vm.Export2Cmd.CanExecute(null))
            {
                return;
            }

            try
            {
                // Uses the same ancestor search as the email path, and the nearest IExportable
                // ancestor prints.
                IExportable exportable = FindExportableParent();
                if (exportable != null)
                {
                    exportable.PrintReport();
                }
                else
                {
                    MessageBox.Show("Could not access data for printing.", "Print Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error printing: {ex.Message}", "Print Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Export3Button_Click(object sender, RoutedEventArgs e)
        {
            // The null check covers a click that arrives before the named popup exists; each click
            // flips IsOpen, so two clicks leave the popup closed again.
            if (ExportPopup != null)
                ExportPopup.IsOpen = !ExportPopup.IsOpen;
        }

        private void ExportExcel_Click(object sender, RoutedEventArgs e)
        {
            // The popup closes before the export runs, so it does not stay open over the export or
            // over any error message box.
            ExportPopup.IsOpen = false;
            try
            {
                IExportable exportable = FindExportableParent();
                if (exportable != null) exportable.ExportToExcel();
                else MessageBox.Show("Could not access data for export.", "Export Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error exporting to Excel: {ex.Message}", "Export Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ExportPdf_Click(object sender, RoutedEventArgs e)
        {
            // Works the same way as the Excel entry: the popup closes first, and then the nearest
            // IExportable ancestor produces the PDF.
            ExportPopup.IsOpen = false;
            try
            {
                IExportable exportable = FindExportableParent();
                if (exportable != null) exportable.ExportToPdf();
                else MessageBox.Show("Could not access data for export.", "Export Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error exporting to PDF: {ex.Message}", "Export Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // ── Expose popup state ────────
        public bool IsExportPopupOpen => ExportPopup != null && ExportPopup.IsOpen;

        public void CloseExportPopup()
        {
            if (ExportPopup != null)
                ExportPopup.IsOpen = false;
        }

        /// <summary>
        /// Walks up the visual tree to locate the parent view that implements IExportable.
        /// </summary>
        private IExportable FindExportableParent()
        {
            // Stops at the first ancestor that implements IExportable. For a chain bar → grid →
            // view(IExportable) → window(IExportable), the view is returned. Null means no
            // ancestor up to the root implements it.
            var parent = VisualTreeHelper.GetParent(this);
            while (parent != null)
            {
                if (parent is IExportable exportable)
                {
                    return exportable;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        private T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parentObject = VisualTreeHelper.GetParent(child);
            // The recursion ends at the tree root with null or at the first ancestor of type T.
            if (parentObject == null) return null;

            if (parentObject is T parent)
                return parent;
            else
                return FindVisualParent<T>(parentObject);
        }

        /// <summary>
        /// Returns DataContext when it is the view model itself. When DataContext is a collection,
        /// it returns the first view model item, so [otherVm, topVm, topVm2] yields topVm. In every
        /// other case it returns null, and callers use ?. to deal with that.
        /// </summary>
        private TopBarMenuMasterViewModel getTopBarViewModel()
        {
            TopBarMenuMasterViewModel vm;
            vm = DataContext as TopBarMenuMasterViewModel;
            if (vm != null) return vm;

            if (this.DataContext is IEnumerable items)
            {
                foreach (var item in items)
                {
                    if (item is TopBarMenuMasterViewModel itemVm)
                    {
                        vm = itemVm;
                        break;
                    }
                }
            }
            return vm;
        }
    }
}
