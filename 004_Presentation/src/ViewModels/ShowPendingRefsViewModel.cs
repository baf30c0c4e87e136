/*
 * Backs a pending-references picker with 15 blank PendingRefItem rows, a select-all flag and an OK
 * command. Setting IsAllSelected writes the same value into every row's IsSelected, but ticking
 * rows one by one never updates IsAllSelected. OK needs at least one selected row, and then it
 * navigates back or closes the host window without handing the selection anywhere from here.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.Commands;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class ShowPendingRefsViewModel : INotifyPropertyChanged
    {
        #region Fields
        private bool _isAllSelected;
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        #endregion

        #region Properties

        public bool IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                _isAllSelected = value;
                onPropertyChanged(nameof(IsAllSelected));
                // selectAll runs after the notification, and each row raises its own
                // PropertyChanged so its checkbox follows. With no rows, nothing further happens.
                selectAll(value); // call selectAll here
            }
        }

        /// <summary>
        /// The auto setter raises no notification, so a bound view would not see a replacement
        /// collection, only changes made inside it.
        /// </summary>
        public ObservableCollection<PendingRefItem> PendingRefsList { get; set; }

        public ICommand OkCommand { get; set; }

        #endregion

        public ShowPendingRefsViewModel()
        {
            initializeCollections();
            initializeCommands();
        }

        #region Initialization

        private void initializeCollections()
        {
            PendingRefsList = new ObservableCollection<PendingRefItem>();
            // loadSampleData adds to PendingRefsList, so the collection must be created on the
            // line above first.
            loadSampleData();
        }

        private void initializeCommands()
        {
            OkCommand = new RelayCommand(okExecute);
        }
        #endregion

        #region Sample Data

        private void loadSampleData()
        {
            // Populate list with 15 rows
            for (int i = 0; i < 15; i++)
            {
                // Every row starts unselected with blank text fields and a BillAmount of 0.
                PendingRefsList.Add(new PendingRefItem
                {
                    IsSelected = false,
                    RefNo = "",
                    RefDate = "",
                    DueDate = "",
                    Type = "",
                    BillAmount = 0,
                    RefGroup = ""
                });
            }
        }
        #endregion

        #region OK & ESC/Close Button

        private void okExecute(object obj)
        {

            // The selected rows are copied into a list once, so the count reflects the moment OK
            // was pressed; zero selected shows the warning and stops.
            var selectedItems = PendingRefsList.Where(r => r.IsSelected).ToList();
            if (selectedItems.Count == 0)
            {
                MessageBox.Show("Please select at least one reference.", "Validation",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
     
            // Once at least one row is selected, a parameter that is not a DependencyObject makes
            // OK do nothing further.
            if (obj is DependencyObject d)
            {
                var navService = NavigationService.GetNavigationService(d);
                if (navService != null && navService.CanGoBack) { navService.GoBack(); return; }

                var win = Window.GetWindow(d);
                win?.Close();
            }
        }
        #endregion

        #region Select All Checkbox

        /// <summary>
        /// Walks the current contents of PendingRefsList, so rows added afterwards keep their own
        /// IsSelected.
        /// </summary>
        private void selectAll(bool isSelected)
        {
            foreach (var item in PendingRefsList)
            {
                item.IsSelected = isSelected;
            }
        }
        #endregion
    }
}
