/*
 * Edits a barcode structure, which is a name plus a component count, a total width and up to ten
 * component name and width pairs, all held as strings. Every writable public string property
 * except the name is gathered by reflection and persisted through BarCodeService as a dictionary
 * keyed by property name. Assigning a new name triggers loadStructure, which copies saved values
 * back into the properties. addStructure clears everything and restores the defaults. save refuses
 * to run without a name.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmBarcodeStructureViewModel : ViewModelBase
    {
        // ── Top Menu ──────────────────────────────────────────────────────
        private string _selectStructureForReading;
        public string SelectStructureForReading
        {
            get => _selectStructureForReading;
            // loadStructure runs only when SetProperty reports a change, so choosing the name that
            // is already selected does not reload it.
            set { if (SetProperty(ref _selectStructureForReading, value)) loadStructure(); }
        }

        private string _noOfComponentReq;
        public string NoOfComponentReq
        {
            get => _noOfComponentReq;
            // Held as free text. Nothing here checks it against how many component rows are
            // actually filled.
            set => SetProperty(ref _noOfComponentReq, value);
        }

        private string _totalWidth;
        public string TotalWidth
        {
            get => _totalWidth;
            // Not computed from the individual widths. It changes only through the defaults, a
            // load, or the user.
            set => SetProperty(ref _totalWidth, value);
        }


        // ── Component 1 ───────────────────────────────────────────────────
        private string _componentName1;
        /// <summary>
        /// Each name and width pair is saved and loaded under its property name, for example
        /// "ComponentName3" and "Width3". Renaming one of these properties changes its key, so
        /// values saved under the old key stop being applied.
        /// </summary>
        public string ComponentName1
        {
            get => _componentName1;
            set => SetProperty(ref _componentName1, value);
        }

        private string _width1;
        public string Width1
        {
            get => _width1;
            set => SetProperty(ref _width1, value);
        }

        // ── Component 2 ───────────────────────────────────────────────────
        private string _componentName2;
        public string ComponentName2
        {
            get => _componentName2;
            set => SetProperty(ref _componentName2, value);
        }

        private string _width2;
        public string Width2
        {
            get => _width2;
            set => SetProperty(ref _width2, value);
        }

        // ── Component 3 ───────────────────────────────────────────────────
        private string _componentName3;
        public string ComponentName3
        {
            get => _componentName3;
            set => SetProperty(ref _componentName3, value);
        }

        private string _width3;
        public string Width3
        {
            get => _width3;
            set => SetProperty(ref _width3, value);
        }

        // ── Component 4 ───────────────────────────────────────────────────
        private string _componentName4;
        public string ComponentName4
        {
            get => _componentName4;
            set => SetProperty(ref _componentName4, value);
        }

        private string _width4;
        public string Width4
        {
            get => _width4;
            set => SetProperty(ref _width4, value);
        }

        // ── Component 5 ───────────────────────────────────────────────────
        private string _componentName5;
        public string ComponentName5
        {
            get => _componentName5;
            set => SetProperty(ref _componentName5, value);
        }

        private string _width5;
        public string Width5
        {
            get => _width5;
            set => SetProperty(ref _width5, value);
        }

        // ── Component 6 ───────────────────────────────────────────────────
        private string _componentName6;
        public string ComponentName6
        {
            get => _componentName6;
            set => SetProperty(ref _componentName6, value);
        }

        private string _width6;
        public string Width6
        {
            get => _width6;
            set => SetProperty(ref _width6, value);
        }

        // ── Component 7 ───────────────────────────────────────────────────
        private string _componentName7;
        public string ComponentName7
        {
            get => _componentName7;
            set => SetProperty(ref _componentName7, value);
        }

        private string _width7;
        public string Width7
        {
            get => _width7;
            set => SetProperty(ref _width7, value);
        }

        // ── Component 8 ───────────────────────────────────────────────────
        private string _componentName8;
        public string ComponentName8
        {
            get => _componentName8;
            set => SetProperty(ref _componentName8, value);
        }

        private string _width8;
        public string Width8
        {
            get => _width8;
            set => SetProperty(ref _width8, value);
        }

        // ── Component 9 ───────────────────────────────────────────────────
        private string _componentName9;
        public string ComponentName9
        {
            get => _componentName9;
            set => SetProperty(ref _componentName9, value);
        }

        private string _width9;
        public string Width9
        {
            get => _width9;
            set => SetProperty(ref _width9, value);
        }

        // ── Component 10 ──────────────────────────────────────────────────
        private string _componentName10;
        public string ComponentName10
        {
            get => _componentName10;
            set => SetProperty(ref _componentName10, value);
        }

        private string _width10;
        public string Width10
        {
            get => _width10;
            set => SetProperty(ref _width10, value);
        }


        // ── Private Field ──────────────────────────────────────
        private TopBarMenuMasterViewModel _topMenu;

        // ── Public Property ────────────────────────────────────
        public TopBarMenuMasterViewModel TopMenu
        {
            // Not a string, so reflection leaves it out of the saved structure.
            get => _topMenu;
            set => SetProperty(ref _topMenu, value);
        }

        // ── Commands ──────────────────────────────────────────────────────
        public ICommand addStructureCommand { get; }
        /// <summary>
        /// The commands have lowercase names, and view bindings must use these exact names.
        /// </summary>
        public ICommand saveCommand { get; }

        // ── Constructor ───────────────────────────────────────────────────
        public FrmBarcodeStructureViewModel()
        {
            // No BackCommand is set on this menu.
            TopMenu = new TopBarMenuMasterViewModel()
            {
                TitleText = "Structure Details",
                ShowStarButton = false,
                UsedForListing = false,
            };

            // Default values
            NoOfComponentReq = "1";
            // These defaults are repeated in addStructure, so both places need to change together.
            ComponentName1 = "Item Name / Alias";
            Width1 = "1";
            TotalWidth = "1";

            // Commands
            addStructureCommand = new RelayCommand(_ => addStructure());
            saveCommand = new RelayCommand(_ => save());
        }

        // ── Methods ───────────────────────────────────────────────────────
        // The structure's values (every settable text property but its name) are kept under its name
        // through BarCodeService; picking a saved name shows them again.
        private System.Collections.Generic.IEnumerable<System.Reflection.PropertyInfo> structureFields()
            => System.Linq.Enumerable.Where(GetType().GetProperties(), p => p.PropertyType == typeof(string) && p.CanWrite && p.Name != nameof(SelectStructureForReading));

        /// <summary>
        /// Each setter called through reflection raises its own PropertyChanged, so the view
        /// updates field by field.
        /// </summary>
        private void loadStructure()
        {
            // Returns early for a blank name, for example when addStructure sets the name to "".
            if (string.IsNullOrWhiteSpace(SelectStructureForReading)) return;
            // A new service instance is created for each load. A property with no key in the
            // result keeps its current value, so the load does not clear it.
            var saved = new Controller.Printing.Barcode_Printing.Services.BarCodeService().loadStructure(SelectStructureForReading);
            foreach (var p in structureFields())
                if (saved.TryGetValue(p.Name, out string value)) p.SetValue(this, value);
        }

        /// <summary>Starts a new structure: the name and components are cleared to the defaults.</summary>
        private void addStructure()
        {
            // Every structure field is set to null first, then the defaults are applied, so
            // components 2 to 10 end up null.
            foreach (var p in structureFields()) p.SetValue(this, null);
            // Setting the name to "" triggers loadStructure, which returns at once because the
            // name is blank.
            SelectStructureForReading = "";
            NoOfComponentReq = "1";
            ComponentName1 = "Item Name / Alias";
            Width1 = "1";
            TotalWidth = "1";
        }

        private void save()
        {
            // Without a name there is no key to save under, so the user is warned and nothing is
            // saved.
            if (string.IsNullOrWhiteSpace(SelectStructureForReading))
            {
                Services.PopupService.Instance.ShowWarning("Validation", "Please specify the structure name.");
                return;
            }
            // Null values from cleared fields are included in the dictionary. Reflection gives one
            // property per name, so ToDictionary does not hit duplicate keys.
            new Controller.Printing.Barcode_Printing.Services.BarCodeService().saveStructure(SelectStructureForReading,
                System.Linq.Enumerable.ToDictionary(structureFields(), p => p.Name, p => (string)p.GetValue(this)));
            // Shown only after saveStructure returns. If saveStructure throws, the exception
            // propagates and this popup never appears.
            Services.PopupService.Instance.ShowSuccess("Success", "Barcode structure saved successfully.");
        }
    }
}
