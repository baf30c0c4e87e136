using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Presentation.ViewModels
{
    // One editable row of a "Conditions" sheet, used for both the top row and its
    // sub-condition row. It owns its condition combo, its input controls (visibility
    // driven by the selected condition), and its "Having" options, which refresh when
    // the condition changes.
    public class SaConditionRowViewModel : INotifyPropertyChanged
    {
        private readonly Func<string, SaConditionDef> getDef;   // condition name -> definition
        private readonly Func<int, string[]> loadMasters;        // master-type id -> entries

        public ObservableCollection<string> HavingOptions { get; } = new ObservableCollection<string>();

        private bool showNumeric, showHaving, showDrCr, showAppliedOn;

        public SaConditionRowViewModel(Func<string, SaConditionDef> defLookup, Func<int, string[]> masterLoader)
        {
            getDef = defLookup;
            loadMasters = masterLoader;
        }

        // Raised after HavingOptions is rebuilt, so the view can reset its bound selection
        // (the combo must not hold a value from the previous condition's list).
        public event EventHandler HavingOptionsChanged;

        private string conditionText = "", operatorText = "", valueText = "", drCrText = "", havingText = "", appliedOnText = "";
        public string ConditionText
        {
            get { return conditionText; }
            set { if (conditionText == value) return; conditionText = value; onPropertyChanged(); ApplyConditionKind(); }
        }

        private void ApplyConditionKind()
        {
            // A missing lookup or an unknown condition name gives no definition, which is treated
            // as kind None, so every optional input is hidden.
            SaConditionDef def = getDef != null ? getDef(conditionText) : null;
            SaConditionKind kind = def != null ? def.Kind : SaConditionKind.None;
            ShowNumeric = kind == SaConditionKind.Numeric;
            ShowHaving = kind == SaConditionKind.List;
            // This must follow the ShowNumeric assignment because Dr/Cr is offered only under a
            // numeric condition. A definition with HasDrCr on a List condition still hides it.
            ShowDrCr = ShowNumeric && def != null && def.HasDrCr;
            // Applied On depends only on the definition's flag, not on the kind, so it can show
            // alongside either numeric or list inputs.
            ShowAppliedOn = def != null && def.IsItemGenCon;

            // Options are always cleared first, so a row whose new condition has no master type,
            // or is not a list, never keeps the previous condition's entries.
            HavingOptions.Clear();
            // A MasterType of 0 means nothing is loaded, and the list stays empty.
            if (ShowHaving && def != null && def.MasterType != 0)
            {
                string[] items = loadMasters != null ? loadMasters(def.MasterType) : null;
                if (items != null) foreach (string i in items) HavingOptions.Add(i);
            }
            // This is raised only after the list is fully rebuilt, so a handler sees the new
            // options. HavingText is blanked below, after this event.
            if (HavingOptionsChanged != null) HavingOptionsChanged(this, EventArgs.Empty);

            // Hidden inputs are blanked so stale values from the previous condition cannot
            // reappear if that kind is chosen again. AppliedOnText is not reset here.
            if (!ShowNumeric) { OperatorText = ""; ValueText = ""; }
            if (!ShowDrCr) DrCrText = "";
            // HavingText is reset unconditionally because its old value belonged to the previous
            // option list.
            HavingText = "";
        }

        public bool ShowNumeric { get { return showNumeric; } private set { if (showNumeric != value) { showNumeric = value; onPropertyChanged(); } } }
        public bool ShowHaving { get { return showHaving; } private set { if (showHaving != value) { showHaving = value; onPropertyChanged(); } } }
        public bool ShowDrCr { get { return showDrCr; } private set { if (showDrCr != value) { showDrCr = value; onPropertyChanged(); } } }
        public bool ShowAppliedOn { get { return showAppliedOn; } private set { if (showAppliedOn != value) { showAppliedOn = value; onPropertyChanged(); } } }

        public string OperatorText { get { return operatorText; } set { if (operatorText != value) { operatorText = value; onPropertyChanged(); } } }
        public string ValueText { get { return valueText; } set { if (valueText != value) { valueText = value; onPropertyChanged(); } } }
        public string DrCrText { get { return drCrText; } set { if (drCrText != value) { drCrText = value; onPropertyChanged(); } } }
        public string HavingText { get { return havingText; } set { if (havingText != value) { havingText = value; onPropertyChanged(); } } }
        public string AppliedOnText { get { return appliedOnText; } set { if (appliedOnText != value) { appliedOnText = value; onPropertyChanged(); } } }

        public void Clear()
        {
            // Setting ConditionText to "" runs ApplyConditionKind when it was not already empty.
            // That hides the optional inputs before the remaining fields are blanked.
            ConditionText = "";
            OperatorText = "";
            ValueText = "";
            DrCrText = "";
            HavingText = "";
            AppliedOnText = "";
        }

        public void LoadFrom(string condition, string op, string val, string drcr, string having, string appliedOn)
        {
            // The condition goes first: changing it recomputes the row's visibility and
            // resets the dependent inputs, which are then filled in.
            ConditionText = condition ?? "";
            // If the condition is unchanged, ApplyConditionKind does not run, and these
            // assignments simply overwrite the current values.
            OperatorText = op ?? "";
            ValueText = val ?? "";
            DrCrText = drcr ?? "";
            HavingText = having ?? "";
            AppliedOnText = appliedOn ?? "";
        }

        // asSub: write into the SubCondition* fields instead of the top-row fields.
        public void WriteTo(SaConditionData d, bool asSub)
        {
            // Values of hidden inputs are written as "", so the saved row never carries text that
            // does not apply to its condition kind.
            if (asSub)
            {
                d.SubCondition = ConditionText;
                d.SubOperator = ShowNumeric ? OperatorText : "";
                d.SubValue = ShowNumeric ? ValueText : "";
                d.SubDrCr = ShowDrCr ? DrCrText : "";
                d.SubHaving = ShowHaving ? HavingText : "";
                // AppliedOn is a top-row-only input.
            }
            else
            {
                d.Condition = ConditionText;
                d.Operator = ShowNumeric ? OperatorText : "";
                d.Value = ShowNumeric ? ValueText : "";
                d.DrCr = ShowDrCr ? DrCrText : "";
                d.Having = ShowHaving ? HavingText : "";
                d.AppliedOn = ShowAppliedOn ? AppliedOnText : "";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
