/*
 * Lets the user pick an item and, optionally, a warehouse, then load or save that item's
 * parameter-wise critical levels in a grid. Show Parameters and Save both check first that an item
 * is named. The resolve step then turns the item and warehouse names into codes, and it shows a
 * warning itself when one does not exist. Loading fetches the stored rows from the item repository
 * obtained through ServiceRegistry, rebuilds the grid and raises RowsLoaded; saving sends every
 * row that holds any value. Each grid row is a CriticalLevelRowViewModel with five parameter texts
 * and three level quantities.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class FrmItemParameterCriticalLevelsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        // Top menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Selection fields

        private string _selectedItem;
        /// <summary>
        /// Item name as typed or chosen. resolve looks it up in the item master, and the indexer
        /// below flags it when blank.
        /// </summary>
        public string SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                onPropertyChanged("SelectedItem");
            }
        }

        private string _selectedWarehouseType;
        public string SelectedWarehouseType
        {
            get { return _selectedWarehouseType; }
            set
            {
                _selectedWarehouseType = value;
                onPropertyChanged("SelectedWarehouseType");
            }
        }

        /// <summary>
        /// Optional: a blank or whitespace-only warehouse name sends code 0 to load and save.
        /// </summary>
        private string _selectedWarehouse;
        public string SelectedWarehouse
        {
            get { return _selectedWarehouse; }
            set
            {
                _selectedWarehouse = value;
                onPropertyChanged("SelectedWarehouse");
            }
        }

        // List collections

        public ObservableCollection<string> ItemList { get; set; }

        public ObservableCollection<string> WarehouseTypeList { get; set; }

        public ObservableCollection<string> WarehouseList { get; set; }

        /// <summary>
        /// This collection is replaced, not cleared, each time initializeGridRows runs. Bindings
        /// follow the new instance only after the PropertyChanged raised in executeSelectParameter.
        /// </summary>
        public ObservableCollection<CriticalLevelRowViewModel> CriticalLevelRows { get; set; }

        // Commands

        public ICommand SelectParameterCommand { get; }
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Builds the top bar, the empty option lists and 20 blank rows before creating the
        /// commands.
        /// </summary>
        public FrmItemParameterCriticalLevelsViewModel()
        {
            initializeTopMenu();
            initializeLists();
            initializeGridRows();

            SelectParameterCommand = new RelayCommand(executeSelectParameter);

            SaveCommand = new RelayCommand(executeSave);
        }

        // Constructs the top navigation bar
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Define Item Parameter-wise Critical level",
                    UsedForListing = false,

                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = new RelayCommand(executeBackCommand),
                }
            };
        }

        private void executeBackCommand(object obj)
        {
        }

        // Prepares empty option collections

        private void initializeLists()
        {
            // Created empty; this class adds no options to them.
            ItemList = new ObservableCollection<string>();
            WarehouseTypeList = new ObservableCollection<string>();
            WarehouseList = new ObservableCollection<string>();
        }

        // Creates 20 blank rows for the critical levels DataGrid

        private void initializeGridRows()
        {
            // Each call makes a fresh collection of 20 rows numbered 1 to 20, which also wipes any
            // values left from the previous item.
            CriticalLevelRows = new ObservableCollection<CriticalLevelRowViewModel>();
            for (int i = 1; i <= 20; i++)
                CriticalLevelRows.Add(new CriticalLevelRowViewModel { SN = i });
        }

        /// <summary>Raised when Show Parameters has put the kept levels into CriticalLevelRows.</summary>
        public event System.EventHandler RowsLoaded;

        /// <summary>The chosen item's and warehouse's codes (warehouse 0 when none is named).</summary>
        private bool resolve(out long itemCode, out long mcCode)
        {
            // The item is resolved first and the warehouse only after that, so an unknown item is
            // the only error reported even when the warehouse is also unknown. A code of 0 from
            // MasterName2CodeIfExist counts as not found. The warning box is shown here, so
            // callers just stop when this returns false.
            mcCode = 0;
            itemCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(SelectedItem, MasterConstants.ITEM_MAST);
            string error = itemCode == 0 ? "Item '" + SelectedItem + "' does not exist." : null;
            if (error == null && !string.IsNullOrWhiteSpace(SelectedWarehouse))
            {
                mcCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(SelectedWarehouse, MasterConstants.MC_MAST);
                if (mcCode == 0) error = "Warehouse '" + SelectedWarehouse + "' does not exist.";
            }
            if (error != null)
                System.Windows.MessageBox.Show(error, "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            return error == null;
        }

        /// <summary>Shows the critical levels kept for the chosen item (and warehouse).</summary>
        private void executeSelectParameter(object obj)
        {
            // validate only checks that an item name is present; whether the item exists is left
            // to resolve.
            if (!validate(out string errorMessage))
            {
                System.Windows.MessageBox.Show(errorMessage, "Validation Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }
            if (!resolve(out long itemCode, out long mcCode)) return;
            var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IItemRepository>();
            // With no repository registered, the result is an empty list, so the grid is simply
            // reset to 20 blank rows.
            var kept = repo?.loadItemParamCriticalLevels(itemCode, mcCode) ?? new List<Controller.DTOs.ItemParamCriticalLevelDTO>();
            initializeGridRows();
            for (int i = 0; i < kept.Count; i++)
            {
                // The grid grows when more rows are stored than it holds. For example, 23 stored
                // rows fill rows 1 to 20 and append rows 21 to 23, with SN continuing from 21.
                if (i >= CriticalLevelRows.Count) CriticalLevelRows.Add(new CriticalLevelRowViewModel { SN = i + 1 });
                var r = CriticalLevelRows[i];
                r.Param1 = kept[i].Param1; r.Param2 = kept[i].Param2; r.Param3 = kept[i].Param3; r.Param4 = kept[i].Param4; r.Param5 = kept[i].Param5;
                r.MinimumLevelQty = kept[i].MinimumLevelQty; r.ReorderLevelQty = kept[i].ReorderLevelQty; r.MaximumLevelQty = kept[i].MaximumLevelQty;
            }
            // Needed because initializeGridRows swapped in a new collection. RowsLoaded follows,
            // so the view reacts only once the rows are filled.
            onPropertyChanged(nameof(CriticalLevelRows));
            RowsLoaded?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the filled rows as the chosen item's (and warehouse's) parameter-wise critical
        /// levels through the item repository.
        /// </summary>
        private void executeSave(object obj)
        {
            // Validate first
            if (!validate(out string errorMessage))
            {
                System.Windows.MessageBox.Show(errorMessage, "Validation Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }
            if (!resolve(out long itemCode, out long mcCode)) return;
            var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IItemRepository>();
            // Without a registered repository the save stops without any message.
            if (repo == null) return;

            var rows = new List<Controller.DTOs.ItemParamCriticalLevelDTO>();
            foreach (var r in CriticalLevelRows)
            {
                // A row counts as filled when the joined parameter texts contain any
                // non-whitespace character or any quantity is non-zero; null texts join as empty.
                // Example: a row with only MinimumLevelQty 5 is kept, while Param1 " " with all
                // quantities 0 is skipped.
                bool any = !string.IsNullOrWhiteSpace(r.Param1 + r.Param2 + r.Param3 + r.Param4 + r.Param5)
                    || r.MinimumLevelQty != 0 || r.ReorderLevelQty != 0 || r.MaximumLevelQty != 0;
                if (!any) continue;
                // Filled rows keep their grid order, blank rows between them are dropped, and SN
                // is not sent.
                rows.Add(new Controller.DTOs.ItemParamCriticalLevelDTO
                {
                    Param1 = r.Param1, Param2 = r.Param2, Param3 = r.Param3, Param4 = r.Param4, Param5 = r.Param5,
                    MinimumLevelQty = r.MinimumLevelQty, ReorderLevelQty = r.ReorderLevelQty, MaximumLevelQty = r.MaximumLevelQty
                });
            }
            repo.saveItemParamCriticalLevels(itemCode, mcCode, rows);
            // The count can be 0 when no row is filled; the save call above still runs, with an
            // empty list.
            System.Windows.MessageBox.Show(rows.Count + " critical level row(s) kept for " + SelectedItem + ".", "Critical Levels",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }

        /// <summary>
        /// Only checks that an item name is present; the warehouse type and warehouse are optional
        /// here.
        /// </summary>
        private bool validate(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(SelectedItem))
            {
                errorMessage = "Please select an item.";
                return false;
            }


            return true;
        }

        // IDataErrorInfo

        public string Error => null;

        /// <summary>
        /// Only SelectedItem can yield an error; every other column name, including the warehouse
        /// fields, returns null, and Error for the whole object is always null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                switch (columnName)
                {
                    case nameof(SelectedItem):
                        if (string.IsNullOrWhiteSpace(SelectedItem))
                            error = "Item is required.";
                        break;

                    case nameof(SelectedWarehouseType):
                        break;

                    case nameof(SelectedWarehouse):
                        break;
                }
                return error;
            }
        }
    }

    // Row of the Item Parameter-wise Critical Levels grid

    public class CriticalLevelRowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 1-based position set when the row is created; rows are never renumbered here.
        /// </summary>
        private int _sn;
        public int SN
        {
            get { return _sn; }
            set { _sn = value; onPropertyChanged(); }
        }

        private string _param1;
        public string Param1
        {
            get { return _param1; }
            set { _param1 = value; onPropertyChanged(); }
        }

        private string _param2;
        public string Param2
        {
            get { return _param2; }
            set { _param2 = value; onPropertyChanged(); }
        }

        private string _param3;
        public string Param3
        {
            get { return _param3; }
            set { _param3 = value; onPropertyChanged(); }
        }

        private string _param4;
        public string Param4
        {
            get { return _param4; }
            set { _param4 = value; onPropertyChanged(); }
        }

        private string _param5;
        public string Param5
        {
            get { return _param5; }
            set { _param5 = value; onPropertyChanged(); }
        }

        /// <summary>
        /// A non-zero value in any of the three level quantities is enough for executeSave to send
        /// the row.
        /// </summary>
        private double _minimumLevelQty;
        public double MinimumLevelQty
        {
            get { return _minimumLevelQty; }
            set { _minimumLevelQty = value; onPropertyChanged(); }
        }

        private double _reorderLevelQty;
        public double ReorderLevelQty
        {
            get { return _reorderLevelQty; }
            set { _reorderLevelQty = value; onPropertyChanged(); }
        }

        private double _maximumLevelQty;
        public double MaximumLevelQty
        {
            get { return _maximumLevelQty; }
            set { _maximumLevelQty = value; onPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
