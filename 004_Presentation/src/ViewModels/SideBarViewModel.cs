using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;
using Domain.Enums;
using Domain.Users.Policies;
using Presentation.Authorization;
using Presentation.Commands;
using Presentation.Services;
using Microsoft.Win32;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel representing a single sidebar menu item
    /// Supports hierarchical items (parent with children, expandable/collapsible)
    /// </summary>
    public class SideBarItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Properties Declaration
        private string code = null!;
        private string caption = null!;
        private ImageSource? iconSource;
        private ImageSource? hoverIconSource;
        private ImageSource? arrowRightSource;
        private ImageSource? arrowDownSource;
        private ImageSource? bulbIconSource;
        private ImageSource? hoverBulbIconSource;
        private ImageSource? plusIconSource;
        private ImageSource? plusIconHoverSource;
        private bool isSpacer = false;
        private double spacerHeight;
        private bool isPreLoginControl = false;
        private bool isAncestorOfSelected = false;
        private int level;
        private bool hasPlusButton = false;
        private ObservableCollection<SideBarItemViewModel> children = null!;
        private SideBarItemViewModel? parent;
        private bool isExpanded = false;
        private bool isSelected = false;
        private bool isPlusSelected = false;
        private bool isSeparator = false;
        private bool isVisible = true;
        private bool isDemoDisabled = false;
        private bool isAppName = false;
        private EntityType recordType;
        private int entityType;

        // ⚡ Icon Preference Additions
        private string? iconPath;
        private string? iconText;
        private bool showAiIcon;

        /// <summary>
        /// Navigation code from menu_items table
        /// </summary>
        public string Code
        {
            get => code;
            set
            {
                code = value;
                OnPropertyChanged(nameof(Code));
            }
        }

        /// <summary>
        /// Menu item display text from menu_items table
        /// </summary>
        public string Caption
        {
            get => caption;
            set
            {
                caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        /// Icon image source (supports BitmapImage and other ImageSource types for PNG/SVG/GIF/JPG)
        /// </summary>
        public ImageSource? IconSource
        {
            get => iconSource;
            set
            {
                iconSource = value;
                OnPropertyChanged(nameof(IconSource));
                OnPropertyChanged(nameof(ShowIcon));
            }
        }

        public ImageSource? HoverIconSource
        {
            get => hoverIconSource;
            set
            {
                hoverIconSource = value;
                OnPropertyChanged(nameof(HoverIconSource));
            }
        }

        public ImageSource? ArrowRightSource
        {
            get => arrowRightSource;
            set
            {
                arrowRightSource = value;
                OnPropertyChanged(nameof(ArrowRightSource));
            }
        }

        public ImageSource? ArrowDownSource
        {
            get => arrowDownSource;
            set
            {
                arrowDownSource = value;
                OnPropertyChanged(nameof(ArrowDownSource));
            }
        }

        public ImageSource? BulbIconSource
        {
            get => bulbIconSource;
            set
            {
                bulbIconSource = value;
                OnPropertyChanged(nameof(BulbIconSource));
            }
        }

        public ImageSource? HoverBulbIconSource
        {
            get => hoverBulbIconSource;
            set
            {
                hoverBulbIconSource = value;
                OnPropertyChanged(nameof(HoverBulbIconSource));
            }
        }

        public ImageSource? PlusIconSource
        {
            get => plusIconSource;
            set
            {
                plusIconSource = value;
                OnPropertyChanged(nameof(PlusIconSource));
            }
        }

        public ImageSource? PlusIconHoverSource
        {
            get => plusIconHoverSource;
            set
            {
                plusIconHoverSource = value;
                OnPropertyChanged(nameof(PlusIconHoverSource));
            }
        }

        /// <summary>
        /// Whether this is a spacer/separator (empty row)
        /// </summary>
        public bool IsSpacer
        {
            get => isSpacer;
            set
            {
                isSpacer = value;
                OnPropertyChanged(nameof(IsSpacer));
            }
        }

        /// <summary>
        /// Height of the spacer (set from ft_posn scale)
        /// </summary>
        public double SpacerHeight
        {
            get => spacerHeight;
            set
            {
                spacerHeight = value;
                OnPropertyChanged(nameof(SpacerHeight));
            }
        }

        /// <summary>
        /// Whether this item is available in pre-login state
        /// </summary>
        public bool IsPreLoginControl
        {
            get => isPreLoginControl;
            set
            {
                isPreLoginControl = value;
                OnPropertyChanged(nameof(IsPreLoginControl));
            }
        }

        public bool IsAncestorOfSelected
        {
            get => isAncestorOfSelected;
            set
            {
                isAncestorOfSelected = value;
                OnPropertyChanged(nameof(IsAncestorOfSelected));
            }
        }

        public int Level
        {
            get => level;
            set
            {
                level = value;
                OnPropertyChanged(nameof(Level));
                OnPropertyChanged(nameof(ShowIcon));
            }
        }

        // Computed property for HasChildren
        public bool HasChildren => Children != null && Children.Count > 0;

        public bool HasPlusButton
        {
            get => hasPlusButton;
            set
            {
                hasPlusButton = value;
                OnPropertyChanged(nameof(HasPlusButton));
            }
        }

        public ObservableCollection<SideBarItemViewModel> Children
        {
            get => children;
            set
            {
                children = value;
                OnPropertyChanged(nameof(Children));
                OnPropertyChanged(nameof(HasChildren));
                OnPropertyChanged(nameof(ShowPlusButton));
            }
        }

        public SideBarItemViewModel? Parent
        {
            get => parent;
            set
            {
                parent = value;
                OnPropertyChanged(nameof(Parent));
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
                OnPropertyChanged(nameof(ChevronGlyph));
                OnPropertyChanged(nameof(ShowChevron));
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsPlusSelected
        {
            get => isPlusSelected;
            set
            {
                isPlusSelected = value;
                OnPropertyChanged(nameof(IsPlusSelected));
            }
        }

        public bool IsSeparator
        {
            get => isSeparator;
            set
            {
                isSeparator = value;
                OnPropertyChanged(nameof(IsSeparator));
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>Item is disabled in demo copy mode.</summary>
        public bool IsDemoDisabled
        {
            get => isDemoDisabled;
            set { isDemoDisabled = value; OnPropertyChanged(nameof(IsDemoDisabled)); }
        }

        /// <summary>True for the top header row showing the application name (SyteRia).</summary>
        public bool IsAppName
        {
            get => isAppName;
            set
            {
                isAppName = value;
                OnPropertyChanged(nameof(IsAppName));
            }
        }

        /// <summary>
        /// Entity type for this menu item (Master=1, Voucher=2)
        /// </summary>
        public EntityType RecordType
        {
            get => recordType;
            set
            {
                recordType = value;
                OnPropertyChanged(nameof(RecordType));
            }
        }

        /// <summary>
        /// Specific record type for this menu item (e.g. 1 for Ledger, 2 for Bill)
        /// </summary>
        public int EntityType
        {
            get => entityType;
            set
            {
                entityType = value;
                OnPropertyChanged(nameof(EntityType));
            }
        }

        /// <summary>
        /// ⚡ Fluent Icon Path
        /// </summary>
        public string? IconPath
        {
            get => iconPath;
            set
            {
                iconPath = value;
                OnPropertyChanged(nameof(IconPath));
                OnPropertyChanged(nameof(ShowIcon));
                OnPropertyChanged(nameof(ShowIconText));
            }
        }

        /// <summary>
        /// ⚡ Custom Text Initials fallback (Max 3 Letters)
        /// </summary>
        public string? IconText
        {
            get => iconText;
            set
            {
                iconText = value;
                OnPropertyChanged(nameof(IconText));
                OnPropertyChanged(nameof(ShowIcon));
                OnPropertyChanged(nameof(ShowIconText));
            }
        }

        /// <summary>
        /// ⚡ AI Sparkles badge visibility
        /// </summary>
        public bool ShowAiIcon
        {
            get => showAiIcon;
            set
            {
                showAiIcon = value;
                OnPropertyChanged(nameof(ShowAiIcon));
            }
        }

        // Computed Properties
        public bool ShowIcon
        {
            get
            {
                // An icon shows only at Level 1 when an image or path exists and no IconText is
                // set; IconText takes precedence through ShowIconText.
                if (Level == 1 && (IconSource != null || !string.IsNullOrEmpty(IconPath)) && string.IsNullOrEmpty(IconText))
                    return true;
                return false; // Bullet removed; Level 1 without icon shows nothing
            }
        }

        public bool ShowIconText => Level == 1 && !string.IsNullOrEmpty(IconText);

        public bool ShowBullet => false; // Bullets removed permanently

        public bool ShowChevron => HasChildren;

        /// <summary>
        /// Strings are glyph code points: expanded shows the down chevron, collapsed the right
        /// chevron.
        /// </summary>
        public string ChevronGlyph => IsExpanded ? "\uE70D" : "\uE76C";  // Segoe Fluent Icons chevron down/right

        public bool ShowArrow => HasChildren && !HasPlusButton;  // Clean Level 1 arrow only

        /// <summary>
        /// A plus button is hidden whenever the item has children, even if HasPlusButton is true.
        /// </summary>
        public bool ShowPlusButton => HasPlusButton && !HasChildren;  // Only show plus if no children

        public int LeftPadding => Level switch
        {
            1 => 0,
            2 => 20,
            3 => 40,
            _ => 0
        };

        public ICommand ClickCommand { get; set; } = null!;
        public ICommand? PlusClickCommand { get; set; }

        /// <summary>
        /// Constructor - Initialize Children as empty ObservableCollection
        /// </summary>
        public SideBarItemViewModel()
        {
            // Children is never null after construction, so recursive walks can iterate it without
            // checks.
            Children = new ObservableCollection<SideBarItemViewModel>();
        }

        /// <summary>
        /// Check if this item is a descendant of the potential ancestor
        /// </summary>
        public bool IsDescendantOf(SideBarItemViewModel potentialAncestor)
        {
            // The walk starts at the parent, so an item is never its own descendant.
            var current = this.Parent;
            while (current != null)
            {
                if (current == potentialAncestor)
                    return true;
                current = current.Parent;
            }
            return false;
        }

        /// <summary>
        /// Collapse all nested levels and reset selection state
        /// </summary>
        public void CollapseAll()
        {
            IsExpanded = false;
            IsSelected = false;
            IsPlusSelected = false;
            IsAncestorOfSelected = false;
            // Recursion resets the whole subtree, including selection, unlike CollapsePopups.
            foreach (var child in Children)
            {
                child.CollapseAll();
            }
        }

        /// <summary>
        /// Recursively collapse only Level 4+ popup items (preserves IsSelected/IsPlusSelected highlight)
        /// Used on mouse-leave to hide flyout panels without clearing active selection highlight
        /// </summary>
        public void CollapsePopups()
        {
            // Levels 1 to 3 keep their expansion; only Level 4 and deeper flyouts close, and
            // selection flags are untouched.
            if (Level >= 4)
            {
                IsExpanded = false;
            }
            foreach (var child in Children)
            {
                child.CollapsePopups();
            }
        }

        /// <summary>
        /// Build full breadcrumb path text by traversing parents (e.g. "Main > Reports > Day Book")
        /// </summary>
        public string GetFullPath()
        {
            var parts = new System.Collections.Generic.List<string>();
            var current = this;
            while (current != null)
            {
                // Separators, spacers, the app-name row and blank captions are left out, so a
                // Level 3 item under "Reports" and "Day Book" yields "Reports > Day Book > item".
                if (!string.IsNullOrEmpty(current.Caption) && !current.IsAppName && !current.IsSeparator && !current.IsSpacer)
                {
                    parts.Insert(0, current.Caption);
                }
                current = current.Parent;
            }
            return string.Join(" > ", parts);
        }
    }

    /// <summary>
    /// ViewModel for Sidebar component
    /// Manages list of menu items and handles selection
    /// </summary>
    public class SideBarViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<SideBarItemViewModel> menuItems = null!;
        private SideBarItemViewModel? selectedItem;
        private bool isCollapsed;
        private RelayCommand? toggleSidebarCommand;

        // Registry key to persist the collapsed state across restarts
        private const string SettingsKeyPath = @"Software\VB and VBA Program Settings\SyteRia\Settings";
        private const string CollapsedValueName = "SidebarCollapsed";

        /// <summary>
        /// Whether the sidebar is collapsed (icon-only mode)
        /// Persisted in the Windows Registry so it survives restarts
        /// </summary>
        public bool IsCollapsed
        {
            get => isCollapsed;
            set
            {
                // The equality guard prevents a redundant registry write and repeated collapse
                // pass when the same value is set again.
                if (isCollapsed == value) return;
                isCollapsed = value;
                OnPropertyChanged(nameof(IsCollapsed));

                // When collapsing: recursively collapse every expanded parent item
                // This forces the dropdown panels (Level 2 / Level 3) to respect the collapsed state
                // and triggers DataTrigger binding updates to hide them cleanly.
                if (value == true)
                {
                    // Only expansion flags are reset so the selected page highlight remains while
                    // collapsed.
                    CollapseAllExpansions();
                }

                // Always save so the next restart remembers the choice
                SaveCollapsedState(value);
            }
        }

        /// <summary>
        /// Command to toggle the sidebar collapsed/expanded state
        /// </summary>
        public RelayCommand ToggleSidebarCommand =>
            toggleSidebarCommand ??= new RelayCommand(_ => IsCollapsed = !IsCollapsed);

        private bool _isSidebarEnabled = true;
        /// <summary>
        /// Global sidebar enabled/disabled state (controlled by login)
        /// </summary>
        public bool IsSidebarEnabled
        {
            get => _isSidebarEnabled;
            set
            {
                if (_isSidebarEnabled != value)
                {
                    _isSidebarEnabled = value;
                    OnPropertyChanged(nameof(IsSidebarEnabled));
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Collection of all menu items displayed in sidebar (hierarchical tree structure)
        /// </summary>
        public ObservableCollection<SideBarItemViewModel> MenuItems
        {
            get => menuItems;
            set
            {
                menuItems = value;
                OnPropertyChanged(nameof(MenuItems));
            }
        }

        public SideBarItemViewModel? SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        private ObservableCollection<SideBarItemViewModel> footerItems = null!;

        private bool isPostLogin;
        /// <summary>
        /// Global state indicating if a user has successfully logged in (decides which items are visible)
        /// </summary>
        public bool IsPostLogin
        {
            get => isPostLogin;
            set
            {
                if (isPostLogin != value)
                {
                    isPostLogin = value;
                    OnPropertyChanged(nameof(IsPostLogin));
                }
            }
        }

        /// <summary>
        /// Constructor for SideBarViewModel
        /// Initializes MenuItems collection for menu tree
        /// </summary>
        public SideBarViewModel()
        {
            MenuItems = new ObservableCollection<SideBarItemViewModel>();
            FooterItems = new ObservableCollection<SideBarItemViewModel>();
            // Restore persisted collapsed state
            isCollapsed = LoadCollapsedState();
        }

        /// <summary>
        /// Load the collapsed state from the Windows user registry
        /// </summary>
        private static bool LoadCollapsedState()
        {
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(SettingsKeyPath);
                // Use HKCU registry to retain persistent system state between restarts
                return key?.GetValue(CollapsedValueName) is "1";
            }
            catch
            {
                return false; // default to expanded on error
            }
        }

        /// <summary>
        /// Persist the collapsed state to the Windows user registry
        /// </summary>
        private static void SaveCollapsedState(bool collapsed)
        {
            try
            {
                // CreateSubKey opens the key if it exists and creates it otherwise, so the first
                // save on a new profile succeeds.
                using var key = Registry.CurrentUser.CreateSubKey(SettingsKeyPath);
                // Use HKCU registry to retain persistent user preference state between restarts
                key?.SetValue(CollapsedValueName, collapsed ? "1" : "0", RegistryValueKind.String);
            }
            catch
            {
                // Non-critical: silently ignore storage errors
            }
        }


        /// <summary>
        /// Recursively collapse all expanded parent items in the entire menu tree.
        /// This ensures clean collapse transition without visual lag.
        /// </summary>
        public void CollapseAllExpansions()
        {
            foreach (var item in MenuItems)
            {
                CollapseExpansionsRecursive(item);
            }
        }

        private void CollapseExpansionsRecursive(SideBarItemViewModel item)
        {
            if (item.IsExpanded)
            {
                // Simply set IsExpanded = false (do NOT clear IsSelected / IsPlusSelected)
                // Setting IsExpanded = false is sufficient to trigger XAML DataTriggers
                // to hide child panels (ShowPanel / ShowPopupPanel) without wiping out
                // the visual highlight that shows which page is currently active.
                item.IsExpanded = false;
            }

            foreach (var child in item.Children)
            {
                CollapseExpansionsRecursive(child);
            }
        }

        /// <summary>
        /// Collection of all footer menu items (displayed at bottom of sidebar)
        /// </summary>
        public ObservableCollection<SideBarItemViewModel> FooterItems
        {
            get => footerItems;
            set
            {
                footerItems = value;
                OnPropertyChanged(nameof(FooterItems));
            }
        }

        /// <summary>
        /// Add a new main menu item to the sidebar
        /// </summary>
        /// <param name="code">Navigation code (e.g., "M04-01")</param>
        /// <param name="caption">Display text (e.g., "Sales")</param>
        /// <param name="hasPlusButton">Whether to show plus button</param>
        /// <param name="icon">Icon image</param>
        /// <param name="hoverIcon">Icon when hovering (optional)</param>
        /// <param name="arrowRight">Arrow right icon (optional)</param>
        /// <param name="arrowDown">Arrow down icon (optional)</param>
        /// <param name="plusIcon">Plus button icon (optional)</param>
        /// <param name="plusIconHover">Plus button icon on hover (optional)</param>
        /// <param name="isVisible">Whether item is visible by default</param>
        public SideBarItemViewModel AddMenuItem(
            string code,
            string caption,
            bool hasPlusButton = false,
            ImageSource? icon = null,
            ImageSource? hoverIcon = null,
            ImageSource? arrowRight = null,
            ImageSource? arrowDown = null,
            ImageSource? plusIcon = null,
            ImageSource? plusIconHover = null,
            bool isNodeEnabled = false,
            bool isNodeVisible = true,
            EntityType recordType = EntityType.Undefined,
            int entityType = 0)
        {
            var item = new SideBarItemViewModel
            {
                Code = code,
                Caption = caption,
                IconSource = icon,
                HoverIconSource = hoverIcon,
                ArrowRightSource = arrowRight,
                ArrowDownSource = arrowDown,
                Level = 1,
                Parent = null,
                IsPreLoginControl = isNodeEnabled,
                HasPlusButton = hasPlusButton,
                PlusIconSource = plusIcon,
                PlusIconHoverSource = plusIconHover,
                IsVisible = isNodeVisible,
                RecordType = recordType,
                EntityType = entityType,
                IsDemoDisabled = GlobalVars.DEMO_COPY && DemoRestrictedGstCodes.Contains(code)
            };

            // Create click command that handles expansion
            item.ClickCommand = new RelayCommand(param => OnItemClicked(item));

            // Create plus click command if needed
            if (hasPlusButton)
            {
                item.PlusClickCommand = new RelayCommand(param => OnPlusClicked(item));
            }

            MenuItems.Add(item);
            return item;
        }

        /// <summary>
        /// Add a child menu item to an existing parent
        /// </summary>
        /// <param name="parent">Parent menu item</param>
        /// <param name="code">Navigation code (e.g., "M04-01-01")</param>
        /// <param name="caption">Display text (e.g., "Retail Sale")</param>
        /// <param name="hasPlusButton">Whether to show plus button</param>
        /// <param name="arrowRight">Arrow right icon (optional)</param>
        /// <param name="arrowDown">Arrow down icon (optional)</param>
        /// <param name="plusIcon">Plus button icon (optional)</param>
        /// <param name="plusIconHover">Plus button icon on hover (optional)</param>
        /// <param name="isVisible">Whether item is visible by default</param>
        public SideBarItemViewModel AddChildMenuItem(
            SideBarItemViewModel parent,
            string code,
            string caption,
            bool isParent = false,
            ImageSource? arrowRight = null,
            ImageSource? arrowDown = null,
            ImageSource? plusIcon = null,
            ImageSource? plusIconHover = null,
            bool isVisible = true,
            EntityType entityKind = EntityType.Undefined,
            int recordType = 0)
        {
            var item = new SideBarItemViewModel
            {
                Code = code,
                Caption = caption,
                Level = parent.Level + 1,
                Parent = parent,
                HasPlusButton = isParent,
                ArrowRightSource = arrowRight,
                ArrowDownSource = arrowDown,
                PlusIconSource = plusIcon,
                PlusIconHoverSource = plusIconHover,
                IsVisible = isVisible,
                RecordType = entityKind,
                EntityType = recordType,
                IsDemoDisabled = GlobalVars.DEMO_COPY && DemoRestrictedGstCodes.Contains(code)
            };

            // Create click command
            item.ClickCommand = new RelayCommand(param => OnItemClicked(item));

            // Create plus click command if needed
            if (isParent)
            {
                item.PlusClickCommand = new RelayCommand(param => OnPlusClicked(item));
            }

            parent.Children.Add(item);
            // Children.Add does not raise HasChildren, ShowArrow or ShowChevron on its own, so the
            // parent's dependent bindings are refreshed here; ShowChevron and ShowPlusButton are
            // not refreshed.
            parent.OnPropertyChanged(nameof(parent.HasChildren));
            parent.OnPropertyChanged(nameof(parent.ShowArrow));
            return item;
        }

        /// <summary>
        /// Select a sidebar item by navigation code, then collapse every NON-ANCESTOR item.
        /// The ancestors of the target (and their IsAncestorOfSelected green tint) stay expanded.
        /// Every other expanded item is fully collapsed so the user sees only one clean branch.
        /// </summary>
        public void SelectByCode(string? code, bool isPlus = false)
        {
            // A null or empty code clears every highlight but leaves expansion state untouched.
            if (string.IsNullOrEmpty(code))
            {
                ClearAllSelections();
                ClearAllAncestorHighlights();
                SelectedItem = null;
                return;
            }

            // MenuItems are searched first, so a code present in both trees resolves to the menu
            // entry and the footer copy is never selected.
            var target = FindItemByCode(code, MenuItems);
            if (target == null) target = FindItemByCode(code, FooterItems);
            if (target == null) return;

            // Step 1: Collapse every item that is NOT the target and NOT an ancestor of the target
            CollapseNonAncestors(target);

            // Step 2: Clear all previous selection flags
            ClearAllSelections();
            ClearAllAncestorHighlights();

            // Step 3: Apply highlight to target
            target.IsSelected = true;
            if (isPlus)
            {
                target.IsPlusSelected = true;
            }
            SelectedItem = target;

            // Step 4: Green tint on all ancestors (binds to IsAncestorOfSelected)
            HighlightAncestors(target);

            // Step 5: Keep parent submenus open so the green ancestor breadcrumb trail is always
            // visible in the panel without manual clicking. Skipped only when sidebar is in
            // collapsed (icon-only) mode where the popup concept doesn't apply.
            if (!IsCollapsed)
            {
                var parent = target.Parent;
                while (parent != null)
                {
                    parent.IsExpanded = true;
                    parent = parent.Parent;
                }
            }
        }

        /// <summary>
        /// Depth-first search for a menu item by its navigation code across any level.
        /// </summary>
        private SideBarItemViewModel? FindItemByCode(string code, ObservableCollection<SideBarItemViewModel> items)
        {
            foreach (var item in items)
            {
                if (item.Code == code) return item;
                var found = FindItemByCodeRecursive(code, item.Children);
                if (found != null) return found;
            }
            return null;
        }

        private SideBarItemViewModel? FindItemByCodeRecursive(string code, ObservableCollection<SideBarItemViewModel> children)
        {
            foreach (var child in children)
            {
                if (child.Code == code) return child;
                var found = FindItemByCodeRecursive(code, child.Children);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Snapshot the set of currently expanded item codes across the
        /// menu tree. Used by Favourites so that
        /// the sidebar can be reset to a clean state when the user navigates to
        /// Favourites and restored to its original expanded state when they
        /// navigate away.
        /// </summary>
        public System.Collections.Generic.HashSet<string> GetExpandedCodes()
        {
            var codes = new System.Collections.Generic.HashSet<string>();
            CollectExpandedCodes(MenuItems, codes);
            return codes;
        }

        private void CollectExpandedCodes(ObservableCollection<SideBarItemViewModel> items, System.Collections.Generic.HashSet<string> codes)
        {
            foreach (var item in items)
            {
                // Separators and spacers have no Code and are skipped; footer items are never
                // included.
                if (item.IsExpanded && !string.IsNullOrEmpty(item.Code))
                {
                    codes.Add(item.Code);
                }
                CollectExpandedCodes(item.Children, codes);
            }
        }

        /// <summary>
        /// Return the currently selected item code (used for restoring
        /// the previous position after a temporary navigation such as
        /// Favourites).
        /// </summary>
        public string? GetSelectedCode() => SelectedItem?.Code;

        /// <summary>
        /// Re-expand every item whose Code is in the supplied set. Companion of
        /// GetExpandedCodes().
        /// </summary>
        public void RestoreExpandedCodes(System.Collections.Generic.HashSet<string> codes)
        {
            // A null or empty set is a no-op, leaving the current expansion as it is.
            if (codes == null || codes.Count == 0) return;
            RestoreExpandedCodesRecursive(MenuItems, codes);
        }

        private void RestoreExpandedCodesRecursive(ObservableCollection<SideBarItemViewModel> items, System.Collections.Generic.HashSet<string> codes)
        {
            foreach (var item in items)
            {
                // Codes for items that no longer have children are skipped so a leaf is never
                // marked expanded.
                if (codes.Contains(item.Code) && item.HasChildren)
                {
                    item.IsExpanded = true;
                }
                RestoreExpandedCodesRecursive(item.Children, codes);
            }
        }

        /// <summary>
        /// After visibility has been applied (ApplyMenuSettings), any parent whose
        /// every child has been hidden is itself hidden. This avoids leaving an
        /// empty arrow row when an entire branch is disabled (e.g. All Masters when
        /// every master item is turned off).
        /// </summary>
        public void HideEmptyParents()
        {
            HideEmptyParentsRecursive(MenuItems);
            HideEmptyParentsRecursive(FooterItems);
        }

        private static bool HideEmptyParentsRecursive(ObservableCollection<SideBarItemViewModel> items)
        {
            bool anyVisible = false;
            foreach (var item in items)
            {
                // Separators, spacers and the app-name row count toward a visible branch but are
                // never hidden, so a branch containing only a visible separator stays shown.
                if (item.IsSeparator || item.IsSpacer || item.IsAppName)
                {
                    if (item.IsVisible) anyVisible = true;
                    continue; // own visibility untouched
                }

                if (item.HasChildren)
                {
                    // Children are processed first, so a parent emptied by hiding its own nested
                    // parents is hidden too, bottom-up in one pass.
                    bool childVisible = HideEmptyParentsRecursive(item.Children);
                    // Hiding only ever turns IsVisible off; a parent hidden earlier stays hidden
                    // even if a child becomes visible later.
                    if (!childVisible) item.IsVisible = false;
                }

                if (item.IsVisible) anyVisible = true;
            }
            return anyVisible;
        }

        /// <summary>
        /// Collect all currently display-visible sidebar items (separators, spacers and
        /// app-name rows excluded; children only of expanded parents).
        /// Used by GlobalSearch to restrict results to accessible screens.
        /// </summary>
        public System.Collections.Generic.List<SideBarItemViewModel> GetFlatVisibleItems()
        {
            var result = new System.Collections.Generic.List<SideBarItemViewModel>();
            CollectFlatVisibleItems(MenuItems, result);
            CollectFlatVisibleItems(FooterItems, result);
            return result;
        }

        private void CollectFlatVisibleItems(ObservableCollection<SideBarItemViewModel> items,
                                              System.Collections.Generic.List<SideBarItemViewModel> result)
        {
            foreach (var item in items)
            {
                // Hidden parents are skipped with their whole subtree, and children of collapsed
                // parents are not returned even when visible.
                if (!item.IsVisible || item.IsSeparator || item.IsSpacer || item.IsAppName) continue;
                result.Add(item); // Every navigable item: leaves + parents (count toward total functions)

                if (item.IsExpanded && item.HasChildren)
                {
                    CollectFlatVisibleItems(item.Children, result);
                }
            }
        }

        /// <summary>
        /// Handle item click - toggle expansion if has children and highlight selection
        /// </summary>
        private void OnItemClicked(SideBarItemViewModel clickedItem)
        {
            // Demo mode: block access to GST/Reports items
            if (clickedItem.IsDemoDisabled && !clickedItem.HasChildren)
            {
                PopupService.Instance.ShowWarning(
                    "Can't proceed !!",
                    "This service is not available in Demo Mode.");
                return;
            }
            // If sidebar is collapsed and we're about to expand a parent, expand the sidebar first
            // This ensures the user can see the expanded submenu items
            if (IsCollapsed && clickedItem.HasChildren)
            {
                // Setting IsCollapsed to false saves the state to the registry, so expanding a
                // parent from icon-only mode also changes the remembered preference.
                IsCollapsed = false;
            }

            // If item has children and is already expanded, collapse it and hide the panel entirely
            if (clickedItem.IsExpanded && clickedItem.HasChildren)
            {
                clickedItem.IsExpanded = false;
                clickedItem.IsSelected = false;

                // Clear green ancestor highlights immediately on collapse
                ClearAllAncestorHighlights();

                // Recursively collapse all child items and descendants completely
                foreach (var child in clickedItem.Children)
                {
                    child.CollapseAll();
                }
            }
            else
            {
                // ✅ Record & Permission clearance gate for leaf items
                if (clickedItem.RecordType == EntityType.Voucher || clickedItem.RecordType == EntityType.Master)
                {
                    // The list permission is checked here and again in OnMenuItemSelected, so a
                    // permitted Voucher or Master click runs canList twice before MenuItemSelected
                    // fires.
                    UIExecutionGuard.run(
                        new System.Func<bool>[]{
                            clickedItem.RecordType == EntityType.Voucher
                                ? VoucherPolicy.canList(clickedItem.EntityType)
                                : MasterPolicy.canList(clickedItem.EntityType)
                        },
                        () =>
                        {
                            // Clear all previous selections FIRST
                            ClearAllSelections();
                            // Also clear green gradients immediately (prevents lingering green tint during nav)
                            ClearAllAncestorHighlights();

                            // Highlight the clicked/leaf item
                            clickedItem.IsSelected = true;
                            SelectedItem = clickedItem;

                            // Highlight all ancestors (parents/grandparents) with a soft green tint
                            HighlightAncestors(clickedItem);

                            // Expand if has children
                            if (clickedItem.HasChildren)
                            {
                                clickedItem.IsExpanded = true;
                            }

                            OnMenuItemSelected(clickedItem);
                        });
                    // This return skips the shared highlight code below, which would otherwise run
                    // even when the guard denied access.
                    return;
                }

                // Clear all previous selections/highlights FIRST before highlighting new item
                ClearAllSelections();

                // Also clear green gradients immediately (prevents lingering green tint during nav)
                ClearAllAncestorHighlights();

                // Highlight the clicked item as current page (it becomes the lighting rod)
                clickedItem.IsSelected = true;
                SelectedItem = clickedItem;

                // Highlight all ancestors (parents/grandparents) with a soft green tint
                HighlightAncestors(clickedItem);

                // Expand if has children
                if (clickedItem.HasChildren)
                {
                    clickedItem.IsExpanded = true;
                }

                // Raise event for navigation
                OnMenuItemSelected(clickedItem);
            }
        }

        /// <summary>
        /// Handle plus button click
        /// </summary>
        private void OnPlusClicked(SideBarItemViewModel item)
        {
            // ✅ Record & Permission clearance gate for Plus buttons (Create access)
            if (item.RecordType == EntityType.Voucher || item.RecordType == EntityType.Master)
            {
                // Plus buttons check create permission rather than list permission; highlight and
                // the PlusButtonClicked event happen only inside the guarded action.
                UIExecutionGuard.run(
                    new System.Func<bool>[]{
                        item.RecordType == EntityType.Voucher
                            ? VoucherPolicy.canCreate(item.EntityType)
                            : MasterPolicy.canCreate(item.EntityType)
                    },
                    () =>
                    {
                        // Clear all selections FIRST
                        ClearAllSelections();
                        // Also clear green gradients immediately (prevents lingering green tint during nav)
                        ClearAllAncestorHighlights();

                        // Highlight parent item and plus button
                        item.IsSelected = true;
                        item.IsPlusSelected = true;
                        SelectedItem = item;

                        // Highlight all ancestors
                        HighlightAncestors(item);

                        OnPlusButtonClicked(item);
                    });
                return;
            }

            // Clear all selections FIRST
            ClearAllSelections();
            // Also clear green gradients immediately (prevents lingering green tint during nav)
            ClearAllAncestorHighlights();

            // Highlight parent item and plus button
            item.IsSelected = true;
            item.IsPlusSelected = true;
            SelectedItem = item;

            // Highlight all ancestors
            HighlightAncestors(item);

            OnPlusButtonClicked(item);
        }

        /// <summary>
        /// Clear selection state from all items
        /// </summary>
        private void ClearAllSelections()
        {
            // Both MenuItems and FooterItems are cleared so only one item stays selected.
            foreach (var item in MenuItems)
            {
                ClearSelectionsRecursive(item);
            }
            foreach (var item in FooterItems)
            {
                ClearSelectionsRecursive(item);
            }
        }

        private void ClearSelectionsRecursive(SideBarItemViewModel item)
        {
            item.IsSelected = false;
            item.IsPlusSelected = false;

            foreach (var child in item.Children)
            {
                ClearSelectionsRecursive(child);
            }
        }

        private void ClearAllAncestorHighlights()
        {
            // Footer items are not walked, which is consistent with footer items being added only
            // at Level 1 with no parent chain.
            foreach (var item in MenuItems)
            {
                ClearAncestorHighlightsRecursive(item);
            }
        }

        private void ClearAncestorHighlightsRecursive(SideBarItemViewModel item)
        {
            item.IsAncestorOfSelected = false;
            foreach (var child in item.Children)
            {
                ClearAncestorHighlightsRecursive(child);
            }
        }

        private void HighlightAncestors(SideBarItemViewModel item)
        {
            var current = item.Parent;
            while (current != null)
            {
                current.IsAncestorOfSelected = true;
                current = current.Parent;
            }
        }

        /// <summary>
        /// Collapse every expanded item in the whole tree except:
        ///   - the target item itself
        ///   - any item that is an ancestor of the target (kept expanded so the user can see the path)
        /// This ensures that switching the active branch automatically closes all irrelevant dropdowns.
        /// </summary>
        private void CollapseNonAncestors(SideBarItemViewModel targetItem)
        {
            foreach (var item in MenuItems)
            {
                CollapseNonAncestorsRecursive(item, targetItem);
            }
        }

        private void CollapseNonAncestorsRecursive(SideBarItemViewModel currentItem, SideBarItemViewModel targetItem)
        {
            // An item counts as an ancestor when the target is its descendant, so the check walks
            // up from the target rather than down from the current item; it is evaluated before
            // the expansion check so ancestors are always descended into.
            bool isAncestorOfTarget  = targetItem.IsDescendantOf(currentItem);
            bool isTargetItself      = currentItem == targetItem;

            // A collapsed non-ancestor is not reset here but is still recursed into through the
            // else branch, so stray expanded descendants under a collapsed parent also get closed.
            if (!isAncestorOfTarget && !isTargetItself && currentItem.IsExpanded)
            {
                // Fully close this item and all its descendants
                currentItem.CollapseAll();
            }
            else
            {
                // Item is the target or an ancestor — keep it open but check children
                foreach (var child in currentItem.Children)
                {
                    CollapseNonAncestorsRecursive(child, targetItem);
                }
            }
        }

        /// <summary>
        /// Collapse all popup panels (Level 4+) in the whole tree,
        /// keeping the active selection halo visible.
        /// Called on mouse-leave of the sidebar so flyout menus auto-hide.
        /// </summary>
        public void CollapseAllPopups()
        {
            foreach (var item in MenuItems)
            {
                item.CollapsePopups();
            }
        }

        /// <summary>
        /// Event raised when a menu item is selected
        /// </summary>
        public event EventHandler<SideBarItemViewModel>? MenuItemSelected;

        protected virtual void OnMenuItemSelected(SideBarItemViewModel item)
        {
            // ✅ Record & Permission clearance gate for MenuItemSelected
            if (item.RecordType == EntityType.Voucher || item.RecordType == EntityType.Master)
            {
                // This gate also applies to items selected by subclasses or other callers, not
                // only through OnItemClicked.
                UIExecutionGuard.run(
                    new System.Func<bool>[]{
                        item.RecordType == EntityType.Voucher
                            ? VoucherPolicy.canList(item.EntityType)
                            : MasterPolicy.canList(item.EntityType)
                    },
                    () => MenuItemSelected?.Invoke(this, item));
            }
            else
            {
                MenuItemSelected?.Invoke(this, item);
            }
        }

        /// <summary>
        /// Event raised when plus button is clicked
        /// </summary>
        public event EventHandler<SideBarItemViewModel>? PlusButtonClicked;

        protected virtual void OnPlusButtonClicked(SideBarItemViewModel item)
        {
            PlusButtonClicked?.Invoke(this, item);
        }

        /// <summary>
        /// Add an empty separator row to the sidebar
        /// </summary>
        public void AddSeparator()
        {
            var item = new SideBarItemViewModel
            {
                IsSeparator = true,
                Level = 1
            };
            MenuItems.Add(item);
        }

        /// <summary>
        /// Add an empty separator to a parent item's children
        /// </summary>
        public void AddChildSeparator(SideBarItemViewModel parent)
        {
            var item = new SideBarItemViewModel
            {
                IsSeparator = true,
                Level = parent.Level + 1,
                Parent = parent
            };
            parent.Children.Add(item);
        }

        /// <summary>
        /// Add the top header item representing the application name
        /// </summary>
        public SideBarItemViewModel AddAppNameItem(string caption, bool hasPlusButton = false,
            ImageSource? bulbIcon = null, ImageSource? bulbIconHover = null)
        {
            var item = new SideBarItemViewModel
            {
                Caption = caption,
                Level = 1,
                Parent = null,
                IsAppName = true,
                HasPlusButton = hasPlusButton,
                BulbIconSource = bulbIcon,
                HoverBulbIconSource = bulbIconHover
            };

            if (hasPlusButton)
            {
                // The app-name row gets a plus command but no ClickCommand, so its ClickCommand
                // stays null despite the null-forgiving declaration.
                item.PlusClickCommand = new RelayCommand(param => OnPlusClicked(item));
            }

            MenuItems.Add(item);
            return item;
        }

        /// <summary>
        /// Add an empty vertical spacer with configurable height and no icons/text
        /// </summary>
        public SideBarItemViewModel AddSpacer(double height = 16.0)
        {
            var item = new SideBarItemViewModel
            {
                IsSpacer = true,
                SpacerHeight = height,
                Level = 1
            };
            MenuItems.Add(item);
            return item;
        }

        /// <summary>
        /// Add a menu item to the footer collection of the sidebar
        /// </summary>
        public SideBarItemViewModel AddFooterMenuItem(
            string code,
            string caption,
            ImageSource? icon = null,
            ImageSource? hoverIcon = null,
            ImageSource? arrowRight = null,
            ImageSource? arrowDown = null,
            bool isPreLoginControl = false)
        {
            var item = new SideBarItemViewModel
            {
                Code = code,
                Caption = caption,
                IconSource = icon,
                HoverIconSource = hoverIcon,
                ArrowRightSource = arrowRight,
                ArrowDownSource = arrowDown,
                Level = 1,
                Parent = null,
                IsPreLoginControl = isPreLoginControl
            };

            // Footer items never get a PlusClickCommand, demo restriction, RecordType or
            // EntityType, so their clicks skip the permission gate.
            item.ClickCommand = new RelayCommand(param => OnItemClicked(item));

            FooterItems.Add(item);
            return item;
        }

        /// <summary>
        /// Add a separator to the footer collection
        /// </summary>
        public void AddFooterSeparator()
        {
            var item = new SideBarItemViewModel
            {
                IsSeparator = true,
                Level = 1
            };
            FooterItems.Add(item);
        }

        /// <summary>
        /// Add an empty vertical spacer to the footer collection with configurable height
        /// </summary>
        public void AddFooterSpacer(double height = 16.0)
        {
            var item = new SideBarItemViewModel
            {
                IsSpacer = true,
                SpacerHeight = height,
                Level = 1
            };
            FooterItems.Add(item);
        }

        /// <summary>
        /// GST/Report menu codes that are disabled in demo copy mode.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> DemoRestrictedGstCodes =
            new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
            {
                // Reports (M07 group)
                "M07-02-09","M07-02-10","M07-02-11","M07-02-12","M07-02-13",
                "M07-02-13-01","M07-02-13-02","M07-02-13-03","M07-02-13-04","M07-02-15",
                "M07-04-02",
                "M07-05","M07-05-01","M07-05-02","M07-05-03","M07-05-04",
                "M07-05-05","M07-05-06","M07-05-07","M07-05-09",
                "M07-11","M07-11-01","M07-11-02","M07-11-03","M07-11-04",
                "M07-11-05","M07-11-06","M07-11-07","M07-11-08",
                "M07-11-11","M07-11-12","M07-11-13",
                "M07-12","M07-12-01","M07-12-02","M07-12-03",
                "M07-13","M07-13-01","M07-13-02",
                "M07-15-01",
                "M04-03-03","M04-03-04",
                "M05-03-03","M05-03-04",
                "M07-17-04"
            };
    }
}
