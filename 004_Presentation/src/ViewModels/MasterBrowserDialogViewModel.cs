/*
 * Backs a dialog for choosing one master record of a given type by typing a filter. Each change to
 * Filter reloads Results from the master repository resolved through ServiceRegistry, capped at
 * MAX_ROWS rows, and then refreshes the count text. The list stays empty until loadInitial or a
 * filter change triggers the first load. SelectedMaster holds the chosen record, and HasSelection
 * follows it.
 */
namespace Presentation.ViewModels
{
    using Controller.Interfaces;
    using Controller.Registry;
    using Presentation.Commands;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class MasterBrowserDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Upper bound passed to the repository; a result count that reaches it is treated as
        /// possibly cut short.
        /// </summary>
        private const int MAX_ROWS = 500;
        private readonly int _masterType;
        private readonly IMasterServiceRepository _masterRepo;
        private MasterRow _selectedMaster;
        private string _filter = string.Empty;

        public MasterBrowserDialogViewModel(int masterType, string title, string prompt)
        {
            _masterType = masterType;
            TitleText = title ?? "Pick Master";
            PromptText = prompt ?? "Start typing to filter:";
            _masterRepo = ServiceRegistry.Resolve<IMasterServiceRepository>();
            Results = new ObservableCollection<MasterRow>();
        }

        public string TitleText { get; }
        public string PromptText { get; }

        public ObservableCollection<MasterRow> Results { get; }

        public string Filter
        {
            get => _filter;
            set
            {
                // The comparison uses the raw value, and null is stored as an empty string.
                if (_filter == value) return;
                _filter = value ?? string.Empty;
                onPropertyChanged();
                reloadResults();
            }
        }

        public MasterRow SelectedMaster
        {
            get => _selectedMaster;
            set
            {
                _selectedMaster = value;
                onPropertyChanged();
                // HasSelection is computed from the selection, so its change notice is raised
                // here.
                onPropertyChanged(nameof(HasSelection));
            }
        }

        public bool HasSelection => _selectedMaster != null;

        public string ResultCountText
        {
            get
            {
                // For example, 500 rows gives the narrow-the-filter text, 1 row gives '1 match'
                // and 0 rows give '0 matches'.
                if (Results.Count >= MAX_ROWS)
                    return $"Showing first {MAX_ROWS} — narrow the filter for more";
                return $"{Results.Count} match{(Results.Count == 1 ? "" : "es")}";
            }
        }

        public void loadInitial()
        {
            reloadResults();
        }

        private void reloadResults()
        {
            // Cleared before the query, so a failing query leaves an empty or partly filled list;
            // the count text is refreshed either way.
            Results.Clear();
            try
            {
                var rows = _masterRepo.listMastersByType(_masterType, _filter, MAX_ROWS);
                foreach (var r in rows)
                    Results.Add(new MasterRow { Code = r.Item1, Name = r.Item2 });
            }
            catch
            {
                // Swallow — dialog works with what it got.
            }
            onPropertyChanged(nameof(ResultCountText));
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        public class MasterRow
        {
            public int Code { get; set; }
            public string Name { get; set; }

            /// <summary>
            /// Name is what list controls show when they render a row through ToString.
            /// </summary>
            public override string ToString() => Name;
        }
    }
}
