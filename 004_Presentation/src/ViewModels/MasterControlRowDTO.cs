/*
 * Holds the state of one row in a master-controls grid. Changing c1_applyControls shows or hides
 * the permission (c2), master (c4) and One/Group (c3) columns, and raises change events for those
 * derived values. Choosing "Group" in c3 sets mastertype to the value that getGrpMasterType maps
 * from the base type, and choosing "One" restores the base. Each real change to mastertype raises
 * PropertyChanged and then the optional onMastertypeChanged callback, so the owner can react to
 * the new type.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Domain.Enums;

namespace Presentation.ViewModels
{
    public class MasterControlRowDTO : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly Func<int, int> _getGrpMasterType;
        private readonly Action<MasterControlRowDTO> _onMastertypeChanged;

        /// <param name="baseMastertype">Master type for the "One" option</param>
        /// <param name="c3Visible">Whether c3 (One/Group) field is visible for this row</param>
        /// <param name="getGrpMasterType">Function to compute the Group master type from the one master type</param>
        /// <param name="onMastertypeChanged">Optional callback invoked after mastertype changes</param>
        public MasterControlRowDTO(int baseMastertype, bool c3Visible, Func<int, int> getGrpMasterType = null, Action<MasterControlRowDTO> onMastertypeChanged = null)
        {
            _baseMastertype = baseMastertype;
            _mastertype = baseMastertype;
            _c3_visible = c3Visible;
            _getGrpMasterType = getGrpMasterType;
            _onMastertypeChanged = onMastertypeChanged;
            // Rows whose c3 column is hidden can only hold "One", so mastertype stays at the base
            // value.
            c3_list = c3Visible
                ? new ObservableCollection<string> { "One", "Group" }
                : new ObservableCollection<string> { "One" };
            // The backing field is set directly, so building the row never runs the c3 setter or
            // the mastertype callback.
            _c3_one_or_grp = "One";
        }

        public int rowNo { get; set; }
        /// <summary>
        /// This is the "One" value that the c3 setter goes back to. Nothing here changes it after
        /// construction.
        /// </summary>
        private int _baseMastertype;
        private int _mastertype;
        public int mastertype
        {
            get { return _mastertype; }
            set
            {
                // Because of the equality guard, setting the same value raises no event and does
                // not call the callback.
                if (_mastertype == value) return;
                _mastertype = value;
                OnPropertyChanged();
                _onMastertypeChanged?.Invoke(this);
            }
        }
        public int rowCode { get; set; }

        private bool _row_visible = false;
        public bool row_visible
        {
            get { return _row_visible; }
            set
            {
                if (_row_visible == value) return;
                _row_visible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This is computed on each read. The c3 setter raises its change event, because it has no
        /// setter of its own.
        /// </summary>
        public bool isMaster => c3_one_or_grp == "One";

        private bool _c1_applyControls = false;
        public bool c1_applyControls
        {
            get { return _c1_applyControls; }
            set
            {
                if (_c1_applyControls == value) return;
                _c1_applyControls = value;
                OnPropertyChanged();
                // c2_visible, c4_visible and c3_effective_visible are read-only and computed from
                // this flag, so the bindings learn of the change only through these events.
                OnPropertyChanged(nameof(c2_visible));
                OnPropertyChanged(nameof(c4_visible));
                OnPropertyChanged(nameof(c3_effective_visible));

                // When controls are turned on and no master is chosen yet, the first entry is
                // chosen. For example, with c4_list holding "A" and "B", c4_masterName becomes
                // "A". With an empty or null list the name stays "".
                if (value && string.IsNullOrEmpty(_c4_masterName))
                {
                    if (c4_list?.Count > 0)
                        c4_masterName = c4_list[0];
                }
            }
        }

        private MasterControlType _c2_permission;
        public MasterControlType c2_permission
        {
            get { return _c2_permission; }
            set
            {
                if (_c2_permission == value) return;
                _c2_permission = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(c2_permissionString));
            }
        }

        public string c2_permissionString
        {
            // Only EnableControls shows as "Allow". Every other enum value shows as "Disallow".
            get { return _c2_permission == MasterControlType.EnableControls ? "Allow" : "Disallow"; }
            set
            {
                // Any string other than exactly "Allow", including null, maps to DisableControls.
                var t = value == "Allow" ? MasterControlType.EnableControls : MasterControlType.DisableControls;
                if (_c2_permission == t) return;
                _c2_permission = t;
                OnPropertyChanged(nameof(c2_permission));
                OnPropertyChanged(nameof(c2_permissionString));
            }
        }

        private string _c3_one_or_grp = "One";
        public string c3_one_or_grp
        {
            get { return _c3_one_or_grp; }
            set
            {
                if (_c3_one_or_grp == value) return;
                _c3_one_or_grp = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(isMaster));
                // After a new c3 value is stored, mastertype is set again. For example, with base
                // 5 and a mapping function x => x + 100, "Group" gives 105 and "One" gives 5
                // again. "Group" with no mapping function also falls back to 5.
                OnPropertyChanged(nameof(c4_visible));
                if (value == "Group" && _getGrpMasterType != null)
                    mastertype = _getGrpMasterType(_baseMastertype);
                else
                    mastertype = _baseMastertype;
            }
        }

        private string _c4_masterName = "";
        public string c4_masterName
        {
            get { return _c4_masterName; }
            set
            {
                if (_c4_masterName == value) return;
                _c4_masterName = value;
                OnPropertyChanged();
            }
        }

        public bool c1_visible { get; set; } = true;
        public string c1_caption { get; set; } = "Apply Controls";

        public bool c2_visible => c1_applyControls;
        public string c2_caption { get; set; }
        public ObservableCollection<string> c2_permissionList { get; } = new ObservableCollection<string>(new[] { "Allow", "Disallow" });

        private bool _c3_visible;
        public bool c3_visible
        {
            get => _c3_visible;
            set
            {
                if (_c3_visible == value) return;
                _c3_visible = value;
                OnPropertyChanged();
                // The effective visibility also depends on c1_applyControls, so both setters raise
                // its event.
                OnPropertyChanged(nameof(c3_effective_visible));
            }
        }
        public bool c3_effective_visible => c3_visible && c1_applyControls;
        public string c3_caption { get; set; } = "One/Group";
        public ObservableCollection<string> c3_list { get; private set; }

        public bool c4_visible => c1_applyControls;
        public string c4_caption { get; set; } = "Master";
        /// <summary>
        /// Replacing this collection raises no change event. Only changes made inside the existing
        /// collection reach bindings.
        /// </summary>
        public ObservableCollection<string> c4_list { get; set; } = new ObservableCollection<string>();

        public bool credit_acc { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
}
