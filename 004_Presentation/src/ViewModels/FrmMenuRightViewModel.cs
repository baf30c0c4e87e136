/*
 * Builds a tree of menu-permission checkboxes from JSON text, can lay previously saved checked
 * states over it, and hands the edited tree back as JSON when the user saves. Loading parses the
 * text with brace counting and regular expressions into MenuJsonItem objects, converts them into
 * MenuItemViewModel nodes that share one PeerSyncContext, rebuilds the peer index, and then
 * applies the List/Modify/Delete/Cancel rules from the top down. Saved states are written without
 * cascades, and a settle pass then works out IsEnabled again from each parent. Save and Back both
 * end in RequestClose when a subscriber exists, and the caller receives the serialized tree or
 * null. Serialization writes each node's children last, and the parser depends on that layout.
 */
using Controller.Authorization.AuthServices;
using Domain.Enums;
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    // Argument passed back to the caller when the dialog is closed.
    // MenuRightsJson  : JSON string of the current menu rights (null when cancelled).
    // IsSaved         : TRUE  = user pressed SAVE
    //                   FALSE = user pressed back/cancel
    public class MenuRightsResultEventArgs : EventArgs
    {
        public string MenuRightsJson { get; }
        public bool IsSaved { get; }

        public MenuRightsResultEventArgs(string menuRightsJson, bool isSaved)
        {
            MenuRightsJson = menuRightsJson;
            IsSaved = isSaved;
        }
    }

    public class FrmMenuRightViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private ObservableCollection<MenuItemViewModel> menuItems;

        // PeerSyncContext links siblings that represent the same business object 
        // across multiple parent menu containers, enabling 
        // cross-container synchronization such that:
        //   - Checking a node activates all its peers
        //   - Unchecking a node deactivates all its peers
        //   - The child is disabled whenever the parent (within this container) is unchecked or disabled
        private readonly PeerSyncContext _peerSync = new PeerSyncContext();

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, or for the calling member when no name is
        /// passed.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        // ─────────────────────────────────────────────────────────────────
        // PROPERTIES
        // ─────────────────────────────────────────────────────────────────

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// The setter raises a change notification, so a bound tree view refreshes when
        /// initializeViewModel swaps in a new collection.
        /// </summary>
        public ObservableCollection<MenuItemViewModel> MenuItems
        {
            get => menuItems;
            set { menuItems = value; onPropertyChanged(nameof(MenuItems)); }
        }

        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }

        // ─────────────────────────────────────────────────────────────────
        // COMMANDS (SelectAll / DeselectAll)
        // ─────────────────────────────────────────────────────────────────

        public ICommand SelectAllCommand { get; set; }
        public ICommand DeselectAllCommand { get; set; }
        // ─────────────────────────────────────────────────────────────────
        // EVENT — fired when the user closes the dialog.
        // The caller (code-behind / NavigateForm) should subscribe to
        // this event and handle savedJson accordingly.
        // ─────────────────────────────────────────────────────────────────
        public event EventHandler<MenuRightsResultEventArgs> RequestClose;

        // ─────────────────────────────────────────────────────────────────
        // CONSTRUCTOR (after commands and properties)
        // ─────────────────────────────────────────────────────────────────

        // Parameterless constructor — loads JSON from default source
        public FrmMenuRightViewModel()
        {
            // Must run before loadMenuFromJson, which clears and fills MenuItems and would fail on
            // a null collection.
            initializeViewModel();
            UserService userService = new UserService();
            var json = userService.loadDefaultUserMenuRights();
            loadMenuFromJson(json);
        }

        // Parameterized constructor — loads JSON from default source and
        // overlays any previously saved checked states from jsonData.
        public FrmMenuRightViewModel(string jsonData)
        {
            // Same start as the parameterless constructor: the default tree from UserService
            // always gives the structure, and jsonData only supplies checked states.
            initializeViewModel();
            UserService userService = new UserService();
            var json = userService.loadDefaultUserMenuRights();
            loadMenuFromJson(json);
            // A null, empty or blank jsonData leaves the default tree exactly as loaded.
            if (!string.IsNullOrWhiteSpace(jsonData))
            {
                applySavedPermissions(jsonData);
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // applySavedPermissions
        // Walk the previously saved JSON tree and for every node whose
        // nodeCode matches a node in the current MenuItems tree, restore
        // its IsChecked state to whatever was saved.
        // ─────────────────────────────────────────────────────────────────
        private void applySavedPermissions(string savedJson)
        {
            // Any exception while collecting or applying states ends the overlay early, which can
            // leave some nodes restored and others not.
            try
            {
                // Parse saved states into a dictionary: nodeCode → isChecked
                var savedStates = new Dictionary<string, bool>();
                // States are collected completely first, so applying them does not depend on the
                // order of nodes in the saved text.
                collectNodeStates(savedJson, savedStates);

                // Walk the live menu tree and apply.
                foreach (var item in MenuItems)
                {
                    applySavedCheckedStatesRecursive(item, savedStates);
                }

                // Post-set sweep: now that all checked states are loaded, re-apply
                // IsEnabled values by walking the tree and applying parent-gate rule.
                foreach (var item in MenuItems)
                {
                    // Runs only after every saved state is in place, because a child's IsEnabled
                    // depends on its parent's final IsChecked and IsEnabled.
                    settleTreeRecursive(item);
                }
            }
            catch (Exception)
            {
                // Silently ignore parsing errors
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // collectNodeStates
        // Helper method to walk raw JSON string and
        // extract { nodeCode → checked } pairs using regex.
        // ─────────────────────────────────────────────────────────────────
        private void collectNodeStates(string json, Dictionary<string, bool> states)
        {
            // Matches "nodeCode": "some_value" and "checked": true/false separately
            var nodeCodeMatches = Regex.Matches(json, "\"nodeCode\"\\s*:\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase);
            // Both searches run over the whole text, nested children included, so they yield one
            // flat list in document order.
            var checkedMatches = Regex.Matches(json, "\"checked\"\\s*:\\s*(true|false)", RegexOptions.IgnoreCase);

            // Both lists are in the same document order, so zip them together.
            int count = Math.Min(nodeCodeMatches.Count, checkedMatches.Count);
            // Pairs matches by index: the first nodeCode goes with the first checked value, and so
            // on. With 3 nodeCode matches and 2 checked matches, only the first two nodes are
            // recorded.
            for (int i = 0; i < count; i++)
            {
                string nodeCode = nodeCodeMatches[i].Groups[1].Value;
                bool isChecked = checkedMatches[i].Groups[1].Value.ToLower() == "true";
                // When a nodeCode appears more than once, the later occurrence overwrites the
                // earlier value.
                states[nodeCode] = isChecked;
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // applySavedCheckedStatesRecursive
        // ─────────────────────────────────────────────────────────────────
        private void applySavedCheckedStatesRecursive(
            MenuItemViewModel item, Dictionary<string, bool> savedStates)
        {
            // A node whose code is not in the saved states keeps whatever state the default tree
            // gave it.
            if (savedStates.TryGetValue(item.NodeCode, out bool savedChecked))
            {
                // Writes the state without the setter's cascade or peer sync, so a saved unchecked
                // child under a saved checked parent keeps its own value.
                item.setCheckedDirect(savedChecked);
            }

            foreach (MenuItemViewModel child in item.Children)
            {
                applySavedCheckedStatesRecursive(child, savedStates);
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // settleTreeRecursive
        // ─────────────────────────────────────────────────────────────────
        private void settleTreeRecursive(MenuItemViewModel item)
        {
            // Example: a parent that is checked but disabled yields false here, so all its direct
            // children become disabled.
            foreach (MenuItemViewModel child in item.Children)
            {
                child.IsEnabled = item.IsChecked && item.IsEnabled;
            }

            // Runs after the children's IsEnabled is set and before recursing, so the List/Modify
            // gating can uncheck or disable children before their own subtrees are settled.
            item.applyChildDependencyRules();

            foreach (MenuItemViewModel child in item.Children)
            {
                // The recursion goes top-down; a root's IsEnabled is never changed here and keeps
                // its current value.
                settleTreeRecursive(child);
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // initializeViewModel
        // ─────────────────────────────────────────────────────────────────
        private void initializeViewModel()
        {
            MenuItems = new ObservableCollection<MenuItemViewModel>();
            // All four commands take an execute action only, with no can-execute check.
            SaveCommand = new RelayCommand(executeSave);
            BackCommand = new RelayCommand(executeBackCommand);
            SelectAllCommand = new RelayCommand(executeSelectAll);
            DeselectAllCommand = new RelayCommand(executeDeselectAll);

            // The top bar's back button calls the same handler as BackCommand, so it also raises
            // RequestClose when a subscriber exists.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Menu Rights",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        // ─────────────────────────────────────────────────────────────────
        // loadMenuFromJson
        // ─────────────────────────────────────────────────────────────────
        public void loadMenuFromJson(string jsonData)
        {
            try
            {
                // Blank input returns before MenuItems is cleared or the peer index is rebuilt, so
                // the current tree stays as it is.
                if (string.IsNullOrWhiteSpace(jsonData))
                    return;

                jsonData = jsonData.Trim();

                // Text that starts with neither '[' nor '{' leaves MenuItems unchanged, but the
                // peer index is still rebuilt and the rules are still applied.
                if (jsonData.StartsWith("["))
                {
                    var items = parseJsonArray(jsonData);
                    MenuItems.Clear();
                    foreach (var item in items)
                    {
                        var viewModel = convertToViewModel(item);
                        MenuItems.Add(viewModel);
                    }
                }
                else if (jsonData.StartsWith("{"))
                {
                    var singleItem = parseJsonObject(jsonData);
                    // parseJsonObject always returns an object, so this branch always replaces the
                    // tree with one root.
                    if (singleItem != null)
                    {
                        var viewModel = convertToViewModel(singleItem);
                        MenuItems.Clear();
                        MenuItems.Add(viewModel);
                    }
                }

                // Build the peer-sync index BEFORE applying dependency rules so
                // the very first settle pass already reflects peer state.
                _peerSync.build(MenuItems);

                // Unlike settleTreeRecursive, this pass does not reset each child's IsEnabled from
                // its parent; it only applies the sibling rules under each node.
                applyAllDependencyRules();
            }
            catch (Exception ex)
            {
                // Errors raised while parsing or converting are shown in a message box, and
                // MenuItems may then hold only the roots added before the failure.
                MessageBox.Show($"Failed to load menu data: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // parseJsonArray
        // ─────────────────────────────────────────────────────────────────
        private List<MenuJsonItem> parseJsonArray(string json)
        {
            var items = new List<MenuJsonItem>();
            json = json.Trim();

            // Strips one outer bracket pair so that the scan below starts at depth zero between
            // top-level objects.
            if (json.StartsWith("["))
                json = json.Substring(1);
            if (json.EndsWith("]"))
                json = json.Substring(0, json.Length - 1);

            int braceCount = 0;
            int objectStart = -1;

            for (int i = 0; i < json.Length; i++)
            {
                char c = json[i];

                if (c == '{')
                {
                    // Remembers where a top-level object starts. Example: for {"a":{}},{"b":1} the
                    // count goes 1,2,1,0 and then 1,0, which cuts two object slices.
                    if (braceCount == 0)
                        objectStart = i;
                    braceCount++;
                }
                else if (c == '}')
                {
                    braceCount--;
                    if (braceCount == 0 && objectStart >= 0)
                    {
                        // The slice includes both braces, and nested children stay inside it for
                        // parseJsonObject to recurse into.
                        string objectJson = json.Substring(objectStart, i - objectStart + 1);
                        var item = parseJsonObject(objectJson);
                        if (item != null)
                            items.Add(item);
                        objectStart = -1;
                    }
                }
            }

            return items;
        }

        // ─────────────────────────────────────────────────────────────────
        // parseJsonObject
        // ─────────────────────────────────────────────────────────────────
        private MenuJsonItem parseJsonObject(string json)
        {
            var item = new MenuJsonItem();

            // Finds where this node's children array begins; the scalar fields are searched only
            // in the text before it, so a child's title or nodeCode is never taken for the
            // parent's.
            var childrenMatch = Regex.Match(json, "\"children\"\\s*:\\s*\\[", RegexOptions.IgnoreCase);
            string jsonWithoutChildren = childrenMatch.Success
                ? json.Substring(0, childrenMatch.Index)
                : json;

            // getMenuAsJson writes children as the last field of each object, so every scalar
            // field it writes lies before this cut.
            var titleMatch = Regex.Match(jsonWithoutChildren, "\"title\"\\s*:\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase);
            if (titleMatch.Success)
                item.Title = titleMatch.Groups[1].Value;

            var nodeCodeMatch = Regex.Match(jsonWithoutChildren, "\"nodeCode\"\\s*:\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase);
            if (nodeCodeMatch.Success)
                item.NodeCode = nodeCodeMatch.Groups[1].Value;

            var checkedMatch = Regex.Match(jsonWithoutChildren, "\"checked\"\\s*:\\s*(true|false)", RegexOptions.IgnoreCase);
            if (checkedMatch.Success)
                item.Checked = checkedMatch.Groups[1].Value.ToLower() == "true";

            // The quotes around the digits are optional, so both "entitytype": 5 and "entitytype":
            // "5" give 5.
            var entityTypeMatch = Regex.Match(jsonWithoutChildren, "\"entitytype\"\\s*:\\s*\"?(\\d+)\"?", RegexOptions.IgnoreCase);
            if (entityTypeMatch.Success)
                item.entityType = int.Parse(entityTypeMatch.Groups[1].Value);

            var recordTypeMatch = Regex.Match(jsonWithoutChildren, "\"recordType\"\\s*:\\s*\"?(\\d+)\"?", RegexOptions.IgnoreCase);
            if (recordTypeMatch.Success)
                item.recordType = int.Parse(recordTypeMatch.Groups[1].Value);

            if (childrenMatch.Success)
            {
                // bracketStart points just past the '[' that the children regex matched.
                int bracketStart = childrenMatch.Index + childrenMatch.Length;
                string childrenArrayJson = extractArrayContent(json, bracketStart);
                item.Children = parseChildrenArray(childrenArrayJson);
            }

            return item;
        }

        // ─────────────────────────────────────────────────────────────────
        // extractArrayContent
        // ─────────────────────────────────────────────────────────────────
        private string extractArrayContent(string json, int startIndex)
        {
            // The count starts at 1 for the '[' already consumed; the loop stops when the matching
            // ']' brings it back to 0.
            int bracketCount = 1;
            int endIndex = startIndex;

            for (int i = startIndex; i < json.Length && bracketCount > 0; i++)
            {
                if (json[i] == '[') bracketCount++;
                else if (json[i] == ']') bracketCount--;
                endIndex = i;
            }

            // endIndex stops on the matching ']', so the returned text is the array's contents
            // without either bracket.
            return json.Substring(startIndex, endIndex - startIndex);
        }

        // ─────────────────────────────────────────────────────────────────
        // parseChildrenArray
        // ─────────────────────────────────────────────────────────────────
        private List<MenuJsonItem> parseChildrenArray(string arrayJson)
        {
            // Same depth-zero brace scan as parseJsonArray, but the input already has its brackets
            // removed by extractArrayContent.
            var items = new List<MenuJsonItem>();
            int braceCount = 0;
            int objectStart = -1;

            for (int i = 0; i < arrayJson.Length; i++)
            {
                char c = arrayJson[i];

                if (c == '{')
                {
                    if (braceCount == 0)
                        objectStart = i;
                    braceCount++;
                }
                else if (c == '}')
                {
                    braceCount--;
                    if (braceCount == 0 && objectStart >= 0)
                    {
                        string objectJson = arrayJson.Substring(objectStart, i - objectStart + 1);
                        var item = parseJsonObject(objectJson);
                        if (item != null)
                            items.Add(item);
                        objectStart = -1;
                    }
                }
            }

            return items;
        }

        // ─────────────────────────────────────────────────────────────────
        // convertToViewModel
        // ─────────────────────────────────────────────────────────────────
        private MenuItemViewModel convertToViewModel(MenuJsonItem jsonItem)
        {
            // During this initializer Children is still empty and Parent and PeerSync are not yet
            // set, so the IsChecked setter's cascade, sibling rules and peer sync all have nothing
            // to act on; the loaded value stays as it is in the JSON.
            var viewModel = new MenuItemViewModel
            {
                Title = jsonItem.Title,
                NodeCode = jsonItem.NodeCode,
                IsChecked = jsonItem.Checked,
                EntityType = jsonItem.entityType == null ? 0 : Convert.ToInt32(jsonItem.entityType),
                RecordType = jsonItem.recordType == null
                             ? EntityType.Account
                             : (EntityType)jsonItem.recordType,
                PeerSync = _peerSync,
            };

            if (jsonItem.Children != null)
            {
                foreach (var child in jsonItem.Children)
                {
                    var childViewModel = convertToViewModel(child);
                    // Parent links are set after each child exists, so peer keys, which read
                    // Parent, are only valid once the whole tree is built; _peerSync.build runs
                    // after that.
                    childViewModel.Parent = viewModel;
                    viewModel.Children.Add(childViewModel);
                }
            }

            return viewModel;
        }

        // ─────────────────────────────────────────────────────────────────
        // executeSave
        // ─────────────────────────────────────────────────────────────────
        private void executeSave(object parameter)
        {
            // If nothing subscribes to RequestClose, Save builds the JSON and discards it.
            var currentJson = getMenuAsJson();
            RequestClose?.Invoke(this, new MenuRightsResultEventArgs(currentJson, isSaved: true));
        }

        // ─────────────────────────────────────────────────────────────────
        // executeSelectAll / executeDeselectAll
        // ─────────────────────────────────────────────────────────────────
        private void executeSelectAll(object parameter)
        {
            // Runs through the IsChecked setter for each root, so peers in other containers follow
            // as well.
            foreach (var item in MenuItems)
                setAllChecked(item, isChecked: true);
        }

        private void executeDeselectAll(object parameter)
        {
            foreach (var item in MenuItems)
                setAllChecked(item, isChecked: false);
        }

        private void setAllChecked(MenuItemViewModel item, bool isChecked)
        {
            // Assigned through the IsChecked setter, so the usual cascade
            // and dependency rules run for every node.
            item.IsChecked = isChecked;
            // The recursion also visits nodes the parent's cascade has already aligned; for those
            // the setter's equality check makes the assignment do nothing.
            foreach (var child in item.Children)
                setAllChecked(child, isChecked);
        }

        // ─────────────────────────────────────────────────────────────────
        // applyAllDependencyRules
        // ─────────────────────────────────────────────────────────────────
        private void applyAllDependencyRules()
        {
            foreach (var rootItem in MenuItems)
                applyDependencyRulesRecursive(rootItem);
        }

        // ─────────────────────────────────────────────────────────────────
        // applyDependencyRulesRecursive
        // ─────────────────────────────────────────────────────────────────
        private void applyDependencyRulesRecursive(MenuItemViewModel item)
        {
            // Each node's own rules run before its children's rules, so deeper levels see the
            // gating already applied above them.
            item.applyChildDependencyRules();

            foreach (var child in item.Children)
                applyDependencyRulesRecursive(child);
        }

        private void executeBackCommand(object obj)
        {
            // A) Dialog mode — raise event so caller can close the dialog cleanly.
            if (RequestClose != null)
            {
                // Dialog mode reports a cancel: the JSON is null and IsSaved is false, and the
                // method returns without navigating.
                RequestClose(this, new MenuRightsResultEventArgs(null, false));
                return;
            }

            // B) Navigation mode — navigate back in the frame history.
            if (obj is DependencyObject dep)
            {
                // With no RequestClose subscriber and no DependencyObject parameter, the back
                // action does nothing.
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }

                // C) Floating window mode — close the hosting Window.
                var window = Window.GetWindow(dep);
                window?.Close();
            }
        }

        // ─────────────────────────────────────────────────────────────────
        // getMenuAsJson
        // ─────────────────────────────────────────────────────────────────
        public string getMenuAsJson()
        {
            // An empty tree serializes as "[]" with no line break, while a filled tree ends with
            // one.
            if (MenuItems.Count == 0)
                return "[]";

            var sb = new StringBuilder();
            sb.AppendLine("[");

            for (int i = 0; i < MenuItems.Count; i++)
            {
                sb.Append(convertToJson(MenuItems[i], 1));
                if (i < MenuItems.Count - 1)
                {
                    // Each object ends with "}" followed by the two-character line break that
                    // AppendLine wrote; dropping those two characters and appending "," then a new
                    // line break gives "},". The last object is left unchanged.
                    sb.Remove(sb.Length - 2, 2);
                    sb.AppendLine(",");
                }
            }

            sb.AppendLine("]");
            return sb.ToString();
        }

        // ─────────────────────────────────────────────────────────────────
        // convertToJson
        // ─────────────────────────────────────────────────────────────────
        private string convertToJson(MenuItemViewModel item, int indent)
        {
            // Indent is counted in levels of two spaces. Example: roots use indent 1, so their
            // braces get 2 spaces and their fields 4 spaces.
            string indentStr = new string(' ', indent * 2);
            string childIndent = new string(' ', (indent + 1) * 2);

            var sb = new StringBuilder();
            sb.AppendLine($"{indentStr}{{");
            sb.AppendLine($"{childIndent}\"title\": \"{item.Title}\",");
            sb.AppendLine($"{childIndent}\"checked\": {item.IsChecked.ToString().ToLower()},");
            sb.AppendLine($"{childIndent}\"nodeCode\": \"{item.NodeCode}\",");
            sb.AppendLine($"{childIndent}\"recordType\": {(int)item.RecordType},");
            // Written without a trailing comma because it is the last field when the node has no
            // children.
            sb.AppendLine($"{childIndent}\"entitytype\": {item.EntityType}");

            if (item.Children.Count > 0)
            {
                // Turns the entitytype line's ending into ",", so the "children" field can follow.
                sb.Remove(sb.Length - 2, 2);
                sb.AppendLine(",");
                sb.AppendLine($"{childIndent}\"children\": [");

                for (int i = 0; i < item.Children.Count; i++)
                {
                    // The child objects sit one level inside the "children" line, hence indent +
                    // 2. Example: a root at indent 1 writes its children at indent 3, which is 6
                    // spaces.
                    sb.Append(convertToJson(item.Children[i], indent + 2));
                    if (i < item.Children.Count - 1)
                    {
                        sb.Remove(sb.Length - 2, 2);
                        sb.AppendLine(",");
                    }
                }

                // The closing bracket lines up with the "children" key at the field indent.
                sb.AppendLine($"{childIndent}]");
            }

            sb.AppendLine($"{indentStr}}}");
            return sb.ToString();
        }

        // ─────────────────────────────────────────────────────────────────
        // IDataErrorInfo interface — unused stubs
        // ─────────────────────────────────────────────────────────────────
        public string Error => null;
        public string this[string columnName] => null;
    }
}
