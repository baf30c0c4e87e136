using Domain.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Presentation.ViewModels
{
    // Represents one node in the hierarchical menu tree.
    //
    // Properties:
    //   Title      — Display name shown in the menu tree
    //   IsChecked  — Whether this node is selected (a flag indicating user permission)
    //   IsEnabled  — Whether the node can be clicked and interacted with
    //   IsExpanded — Whether this node is expanded to show its children
    //   IsVisible  — Whether this node is visible in the menu
    //   RecordType — The Domain.Enums.EntityType record type associated with this node
    //   EntityType — numeric entity type of this node (0 when absent)
    //   NodeCode   — The nodeCode value from JSON; identifies the node when saved rights are restored
    //   Parent     — Reference to the parent node, null for root nodes
    //   Children   — The sub-menu items, each of which is also a MenuItemViewModel
    // ═══════════════════════════════════════════════════════════════════════
    public class MenuItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private string title;
        private EntityType recordType;
        /// <summary>
        /// Numeric value read from "entitytype"; 0 when the JSON omitted it.
        /// </summary>
        private int entityType;
        private string nodeCode;
        private bool isChecked;
        // ─────────────────────────────────────────────────────────────────
        // _suppressCascadeSideEffects — true during a cascade walk so the
        // IsChecked setter does not re-trigger upward dependency side-effects
        // for each descendant, which would produce a recursive loop.
        // ─────────────────────────────────────────────────────────────────
        private bool _suppressCascadeSideEffects = false;
        private bool isEnabled = true;
        private bool isExpanded = true;
        private bool isVisible = true;
        private ObservableCollection<MenuItemViewModel> children;

        public string Title { get => title; set { title = value; onPropertyChanged(nameof(Title)); } }
        public EntityType RecordType { get => recordType; set { recordType = value; onPropertyChanged(nameof(RecordType)); } }
        public int EntityType { get => entityType; set { entityType = value; onPropertyChanged(nameof(EntityType)); } }
        /// <summary>
        /// Used as the dictionary key when saved rights are restored, so it should be unique and
        /// non-null across the tree.
        /// </summary>
        public string NodeCode { get => nodeCode; set { nodeCode = value; onPropertyChanged(nameof(NodeCode)); } }

        // The IsChecked property setter:
        //   1. Updates the checked state of this node.
        //   2. Propagates the same checked state down to all children recursively.
        //   3. Applies dependency rules to sibling nodes (via the parent)
        //   4. Notifies peers of this node in other containers
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                // The change check stops loops: a peer or cascade setting the same value again
                // does nothing.
                if (isChecked != value)
                {
                    isChecked = value;
                    onPropertyChanged(nameof(IsChecked));

                    // Skip downward/upward cascade when we are being driven from a cascade walk.
                    if (_suppressCascadeSideEffects)
                        return;

                    // Propagate to all children and enable/disable them based on this node's checked state
                    updateChildrenCheckedState(value);

                    // Apply dependency rules to sibling nodes
                    applySiblingDependencyRules();

                    // Peer sync notification
                    PeerSync?.syncPeers(this, value);
                }
            }
        }

        // Whether this node can be clicked (independent from IsChecked)
        public bool IsEnabled { get => isEnabled; set { if (isEnabled != value) { isEnabled = value; onPropertyChanged(nameof(IsEnabled)); } } }
        public bool IsExpanded { get => isExpanded; set { if (isExpanded != value) { isExpanded = value; onPropertyChanged(nameof(IsExpanded)); } } }
        public bool IsVisible { get => isVisible; set { if (isVisible != value) { isVisible = value; onPropertyChanged(nameof(IsVisible)); } } }
        public MenuItemViewModel Parent { get; set; }

        public PeerSyncContext PeerSync { get; set; }

        // Collection of child menu items (sub-menu items).
        public ObservableCollection<MenuItemViewModel> Children { get => children ?? (children = new ObservableCollection<MenuItemViewModel>()); set { children = value; onPropertyChanged(nameof(Children)); } }

        // Recursively updates all nodes below this node when this node checked state changes.
        //
        // For each child:
        //   - Sets IsChecked = isChecked (with recursive propagation to its children)
        //   - Sets IsEnabled = isChecked (enabled only when parent is checked)
        //
        // This ensures the entire subtree mirrors the parent checked state.
        private void updateChildrenCheckedState(bool isChecked)
        {
            // Children are both checked and enabled to match this node, so unchecking a parent
            // also disables every descendant.
            foreach (var child in Children)
            {
                // Prevent the child's IsChecked setter from firing its own updateChildrenCheckedState and applySiblingDependencyRules calls
                child._suppressCascadeSideEffects = true;
                try
                {
                    // Bypass the full setter (no peer broadcast, no upward walk — we own this pass)
                    child.setCheckedWithoutCascade(isChecked);
                    child.IsEnabled = isChecked;

                    // Manually continue the downward walk for this child's own children.
                    child.updateChildrenCheckedState(isChecked);
                }
                finally
                {
                    child._suppressCascadeSideEffects = false;
                }

                // Single peer-sync event per subtree root
                child.PeerSync?.syncPeers(child, isChecked);
            }

            //  Once ALL children have been aligned with this node's new checked state, evaluate the dependency rules.
            applyChildDependencyRules();
        }

        // Internal setter that sets IsChecked without triggering the cascade walk.
        // Use this only when cascade enforcement is not required.
        private void setCheckedWithoutCascade(bool value)
        {
            if (isChecked != value)
            {
                isChecked = value;
                onPropertyChanged(nameof(IsChecked));
            }
        }

        // Public wrapper used by the JSON loader to set checked state without cascade
        public void setCheckedDirect(bool value)
        {
            setCheckedWithoutCascade(value);
        }

        // Re-evaluates the parent's child dependency rules so that the
        // siblings of this node follow its new state.
        private void applySiblingDependencyRules()
        {
            if (Parent != null)
                Parent.applyChildDependencyRules();
        }

        // Evaluates the dependency rules between the children of this node:
        //
        //    • "Modify" requires "List" to be ON
        //    • "Delete" requires both "List" and "Modify" to be ON
        //    • "Cancel" requires both "List" and "Modify" to be ON
        //      (only for children whose RecordType is EntityType.Accounts)
        //
        //  In every case this node itself must be checked and enabled.
        //  Rules apply only when a "List" child exists and at least one child
        //  carries a recognised RecordType.
        //
        //  When a child's prerequisites are not met, it is unchecked and disabled;
        //  when they are met, it is enabled but not automatically checked.
        public void applyChildDependencyRules()
        {
            // Leaf nodes have no children to apply rules to.
            if (Children.Count == 0)
                return;

            // Determine the type discriminator from the siblings themselves:
            bool isBlackEntityType = false;    // a child carries RecordType Accounts ("Cancel" rule applies)
            bool isAccountsType = false;    // a child carries RecordType Master

            MenuItemViewModel listChild = null;
            MenuItemViewModel modifyChild = null;

            // Titles are matched exactly and case-sensitively; with duplicate titles the last
            // "List" or "Modify" child wins.
            foreach (var child in Children)
            {
                if (child.Title == "List")
                    listChild = child;
                else if (child.Title == "Modify")
                    modifyChild = child;

                if (child.RecordType == Domain.Enums.EntityType.Accounts)
                    isBlackEntityType = true;
                else if (child.RecordType == Domain.Enums.EntityType.Master)
                    isAccountsType = true;
            }

            // No recognised pair → nothing to enforce
            if (!isBlackEntityType && !isAccountsType || listChild == null)
                return;

            bool listIsChecked = listChild.IsChecked;

            // ─────────────────────────────────────────────────────────────
            // Phase 1 — "Modify" gating: "List" (and this node) must be ON
            // before "Modify" can be selected.
            bool parentNodeChecked = IsChecked && IsEnabled;

            if (modifyChild != null)
            {
                if (!listIsChecked || !parentNodeChecked)
                {
                    // List is off → nothing can be modified.  Uncheck and disable.
                    modifyChild.setCheckedWithoutCascade(false);
                    modifyChild.IsEnabled = false;
                }
                else
                {
                    // List is on → the operator may choose to enable Modify; do not auto-check it.
                    modifyChild.IsEnabled = true;
                }
            }

            // After the Modify adjustment, read its final state so all subsequent deductions use current values.
            bool modifyIsChecked = modifyChild?.IsChecked ?? false;

            // ────────────────────────────────────────────── 
            // Phase 2 — "Delete" / "Cancel"
            //
            //  List  | Modify | Delete / Cancel
            //   ON   |   ON   |  enabled
            //   ON   |   OFF  |  OFF, disabled
            //   OFF  |  (any) |  OFF, disabled

            foreach (var child in Children)
            {
                if (child.Title == "Delete")
                {
                    if (!listIsChecked || !modifyIsChecked || !parentNodeChecked)
                    {
                        // Delete depends on both List and Modify -- both must be ON
                        child.setCheckedWithoutCascade(false);
                        child.IsEnabled = false;
                    }
                    else
                        child.IsEnabled = true;
                }
                else if (child.Title == "Cancel" && isBlackEntityType)
                {
                    if (!listIsChecked || !modifyIsChecked || !parentNodeChecked)
                    {   // Cancel depends on both List and Modify -- 
                        // if either is OFF, the child must be OFF
                        child.setCheckedWithoutCascade(false);
                        child.IsEnabled = false;
                    }
                    else
                        child.IsEnabled = true;
                }
            }
        }

    }
}
