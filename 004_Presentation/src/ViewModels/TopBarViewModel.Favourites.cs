/*
 * Builds the user-account submenu and keeps the "Favourites" entry of LeftMenu in step with
 * FavoritesService, and it also opens several forms behind guard checks. Each favourite becomes a
 * PopupItemsViewModel whose commands navigate to it, delete it, or edit its title inline. The add,
 * remove and rename handlers each look up the Favourites entry by caption and match submenu rows
 * by their displayed Text. A fixed placeholder row stands in whenever the list is empty. After
 * every add or rename, the rows are re-sorted in place with a natural, case-insensitive order.
 */
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Presentation.ViewModels
{
    public partial class TopBarViewModel : INotifyPropertyChanged,IDisposable
    {
        private ObservableCollection<PopupItemsViewModel> buildUserSubMenu()
        {
            var subMenuItems = new ObservableCollection<PopupItemsViewModel>();
            bool isSuperUserExisting = false;
            try
            {
                // If either policy check throws, the flag stays false, so Create User and Manage
                // User are left out and only the three entries open to every user are offered.
                isSuperUserExisting = Domain.Users.Policies.UserPolicy.isSuperUser().Invoke() || Domain.Users.Policies.UserPolicy.isNoUserExists().Invoke();
            }
            catch
            {

            }

            if (isSuperUserExisting)
            {
                subMenuItems.Add(new PopupItemsViewModel
                {
                    Text = "Create User",
                    Command = new RelayCommand(o => openUserForm(true))
                });
                subMenuItems.Add(new PopupItemsViewModel
                {
                    Text = "Manage User",
                    Command = new RelayCommand(o => openUserListingForm()),
                });
            }
            // These three entries are added whether or not the caller is a super user, so the menu
            // always holds at least three items.
            subMenuItems.Add(new PopupItemsViewModel
            {
                Text = "Change Password",
                Command = new RelayCommand(o => openChangeUserForm())
            });

            subMenuItems.Add(new PopupItemsViewModel
            {
                Text = "Switch User",
                Command = new RelayCommand(o => switchUser())
            });
            subMenuItems.Add(new PopupItemsViewModel
            {
                Text = "Logout",
                Command = new RelayCommand(o =>
                {
                    // Refuse logout while a BusyMagic sync is in progress.
                    if (isBusyMagicSyncBlocking())
                        return;
                    // The sync check runs first, so a running background sync stops the logout and
                    // shows an info popup instead.
                    logOut();
                })
            });

            return subMenuItems;
        }

        private void openChangeUserForm()
        {
            // When authentication is off and no user exists, the user is told to enable
            // authentication and no form opens.
            if (exclusiveOperationInProgress()) return;
            Controller.Authorization.AuthServices.UserService userService = new Controller.Authorization.AuthServices.UserService();
            if (!userService.checkIfAuthEnabledInBusy() && Domain.Users.Policies.UserPolicy.isNoUserExists().Invoke())
            {
                PopupService.Instance.ShowError(
                    "Error",
                    "Authentication is not enabled in the company, kindly enable authentication and then log in!",
                    null
                );
                return;
            }
            // The super-user form opens only when the user list is empty and the policy also
            // reports no user, and only if the prompt is answered yes; in any other case the
            // change-password form opens.
            if (userService.getUserList(true, false).Count() == 0 && Domain.Users.Policies.UserPolicy.isNoUserExists().Invoke())
            {
                if (PopupService.Instance.AskYesNo("No user exists in the company, would you like to create one now?", "Confirm"))
                {
                    NavigationService.Instance.NavigateTo(new Presentation.Views.FrmSuperUser(0, ""));
                }
            }
            else
                NavigationService.Instance.NavigateTo(new Presentation.Views.FrmChangePassword());
        }

        private void openUserListingForm()
        {
            // The sync check comes before the exclusive-operation check, so during a sync only the
            // sync message is shown.
            if (isBusyMagicSyncBlocking()) return;
            if (exclusiveOperationInProgress()) return;
            NavigationService.Instance.NavigateTo(new Presentation.Views.UserListing(false));
        }

        /// <summary>
        /// Returns true (and asks the user to retry) while a BusyMagic
        /// background sync is running. Static so other entry points
        /// can share the same check.
        /// </summary>
        public static bool isBusyMagicSyncBlocking()
        {
            // When no sync is running, this returns false without showing any popup, so callers
            // can simply return early when it is true.
            if (!Authorization.CompLoginServices.IsSyteRiaSyncInProgress) return false;
            PopupService.Instance.ShowInfo("Background Process",
                "Some background process is currently running in BusyMagic. Please try again in a few moments.", null);
            return true;
        }

        private void openUserForm(bool createUser = false)
        {
            if (exclusiveOperationInProgress()) return;
            // With createUser false the method does nothing after the guard. Otherwise, the
            // super-user form opens when no super user exists yet, and the normal profile form
            // opens when one does.
            if (createUser)
            {
                if (!new Controller.Authorization.AuthServices.UserService().checkIfSuperUserExists())
                {
                    NavigationService.Instance.NavigateTo(new Presentation.Views.FrmSuperUser(1, ""));
                }
                else
                    NavigationService.Instance.NavigateTo(new Presentation.Views.FrmUserProfile(1, ""));
            }
        }

        private void LoadExistingFavorites()
        {
            // A null LeftMenu gives a null favItem through the null-conditional call, and the
            // method returns. When there are no stored favourites, the placeholder row is left in
            // place.
            var favItem = LeftMenu?.FirstOrDefault(m => m.Caption == "Favourites");

            if (favItem == null || Presentation.Services.FavoritesService.Favorites.Count == 0)
                return;

            // The placeholder is found only by its exact text, so this string must match the one
            // added in OnFavoriteRemoved.
            var placeholderItem = favItem.SubMenuItems?.FirstOrDefault(i => i.Text == "To create a favorite, click the star icon next to any header.");
            if (placeholderItem != null)
            {
                favItem.SubMenuItems.Remove(placeholderItem);
            }

            // Load favorites from FavoritesService
            foreach (var item in Services.FavoritesService.Favorites)
            {
                var favoriteItem = new PopupItemsViewModel 
                { 
                    Text = item.Title,
                    Icon = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-filled.png"),
                    IsFavoriteItem = true,
                    Command = new RelayCommand(o => NavigateToFavorite(item.NodeKey)),
                    DeleteCommand = new RelayCommand(o => DeleteFavorite(item.Title, item.OriginalTitle)),
                };
                // These commands are set after the initializer because their lambdas capture
                // favoriteItem itself, and a local cannot be used inside its own initializer.
                favoriteItem.EditCommand = new RelayCommand(o => StartInlineEdit(favoriteItem));
                favoriteItem.SaveEditCommand = new RelayCommand(o => SaveInlineEdit(favoriteItem));
                favoriteItem.CancelEditCommand = new RelayCommand(o => CancelInlineEdit(favoriteItem));
                favItem.SubMenuItems.Add(favoriteItem);
            }

            // Sorting runs once, after all rows are added, instead of once per row.
            SortFavouritesSubMenu(favItem.SubMenuItems);
        }

        private void OnFavoriteAdded(object sender, FavoriteItem item)
        {
            var favItem = LeftMenu?.FirstOrDefault(m => m.Caption == "Favourites");
            if (favItem != null)
            {
                var placeholderItem = favItem.SubMenuItems?.FirstOrDefault(i => i.Text == "To create a favorite, click the star icon next to any header.");
                if (placeholderItem != null)
                {
                    favItem.SubMenuItems.Remove(placeholderItem);
                }

                // Built the same way as in LoadExistingFavorites. Navigation is bound to NodeKey,
                // and deletion is bound to the title current at this point.
                var favoriteItem = new PopupItemsViewModel 
                { 
                    Text = item.Title,
                    Icon = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-filled.png"),
                    IsFavoriteItem = true,
                    Command = new RelayCommand(o => NavigateToFavorite(item.NodeKey)),
                    DeleteCommand = new RelayCommand(o => DeleteFavorite(item.Title, item.OriginalTitle)),
                };
                favoriteItem.EditCommand = new RelayCommand(o => StartInlineEdit(favoriteItem));
                favoriteItem.SaveEditCommand = new RelayCommand(o => SaveInlineEdit(favoriteItem));
                favoriteItem.CancelEditCommand = new RelayCommand(o => CancelInlineEdit(favoriteItem));
                favItem.SubMenuItems.Add(favoriteItem);
                SortFavouritesSubMenu(favItem.SubMenuItems);
            }
        }

        private void OnFavoriteRemoved(object sender, FavoriteItem item)
        {
            var favItem = LeftMenu?.FirstOrDefault(m => m.Caption == "Favourites");
            if (favItem != null)
            {
                // Rows are matched by displayed title, so only the first row whose Text equals the
                // removed favourite's title is taken out.
                var subMenuItem = favItem.SubMenuItems?.FirstOrDefault(i => i.Text == item.Title);
                if (subMenuItem != null)
                {
                    favItem.SubMenuItems.Remove(subMenuItem);
                }

                // Add placeholder back if no favorites remain
                if (favItem.SubMenuItems?.Count == 0)
                {
                    // The placeholder has no commands and IsFavoriteItem is false, so it cannot be
                    // navigated to, edited or deleted.
                    favItem.SubMenuItems.Add(new PopupItemsViewModel { Text = "To create a favorite, click the star icon next to any header.", IsFavoriteItem = false });
                }
            }
        }

        private void OnFavoriteRenamed(object sender, FavoriteRenamedEventArgs args)
        {
            var favItem = LeftMenu?.FirstOrDefault(m => m.Caption == "Favourites");
            if (favItem != null)
            {
                var subMenuItem = favItem.SubMenuItems?.FirstOrDefault(i => i.Text == args.OldTitle);
                if (subMenuItem != null)
                {
                    subMenuItem.Text = args.NewTitle;
                    // The old DeleteCommand captured the old title, so it is rebuilt around the
                    // new one. The edit commands take the row object itself and need no rebinding.
                    subMenuItem.DeleteCommand = new RelayCommand(o => DeleteFavorite(args.NewTitle, args.Item.OriginalTitle));
                }
                // The new title can change the row's place in the order, so the list is sorted
                // again. This also runs when no row matched.
                SortFavouritesSubMenu(favItem.SubMenuItems);
            }
        }

        private void SortFavouritesSubMenu(ObservableCollection<PopupItemsViewModel> items)
        {
            if (items == null || items.Count <= 1)
                return;

            // Sorted items are listed into a separate list first, and the live collection is then
            // rearranged to match it.
            var sorted = items
                .OrderBy(i => i.Text ?? "", Comparer<string>.Create(NaturalCompare))
                .ToList();

            // Moving rather than clearing and re-adding keeps the same row objects and raises move
            // notifications. Example: [C, A, B] with targets [A, B, C]: at index 0, A is at 1, so
            // Move(1,0) gives [A, C, B]; at index 1, B is at 2, so Move(2,1) gives [A, B, C]; C is
            // already in place.
            for (int targetIndex = 0; targetIndex < sorted.Count; targetIndex++)
            {
                int currentIndex = items.IndexOf(sorted[targetIndex]);
                if (currentIndex != targetIndex)
                {
                    items.Move(currentIndex, targetIndex);
                }
            }
        }

        private static int NaturalCompare(string x, string y)
        {
            // A null string sorts before any non-null one, and two nulls compare equal.
            if (x == null) return y == null ? 0 : -1;
            if (y == null) return 1;

            int ix = 0, iy = 0;
            while (ix < x.Length && iy < y.Length)
            {
                if (char.IsDigit(x[ix]) && char.IsDigit(y[iy]))
                {
                    // Each run of digits is read as a whole number, so "Item 2" sorts before "Item
                    // 10" because 2 < 10. Equal runs such as "01" and "1" fall through, with both
                    // indices already past their digits.
                    long nx = 0, ny = 0;
                    while (ix < x.Length && char.IsDigit(x[ix])) nx = nx * 10 + (x[ix++] - '0');
                    while (iy < y.Length && char.IsDigit(y[iy])) ny = ny * 10 + (y[iy++] - '0');
                    if (nx != ny) return nx.CompareTo(ny);
                }
                else
                {
                    // Non-digit characters are compared after upper-casing, so "apple" sorts
                    // before "Banana".
                    int cmp = char.ToUpperInvariant(x[ix]).CompareTo(char.ToUpperInvariant(y[iy]));
                    if (cmp != 0) return cmp;
                    ix++; iy++;
                }
            }
            // When one string runs out first, or all parts are equal, the shorter string comes
            // first. Example: "a01" vs "a1" parse to equal numbers, and the lengths 3 vs 2 put
            // "a1" first.
            return x.Length.CompareTo(y.Length);
        }

        private void StartInlineEdit(PopupItemsViewModel item)
        {
            // The edit box starts from the current title, so saving without changes leaves it as
            // it is.
            item.EditText = item.Text;
            item.IsEditing = true;
        }

        private void SaveInlineEdit(PopupItemsViewModel item)
        {
            var newTitle = item.EditText?.Trim();
            var oldTitle = item.Text;

            // A blank title, or one that is unchanged after trimming, is ignored. The row's Text
            // is not set here, so the shown title changes only when a rename notification reaches
            // OnFavoriteRenamed.
            if (!string.IsNullOrWhiteSpace(newTitle) && newTitle != oldTitle)
            {
                FavoritesService.RenameFavorite(oldTitle, newTitle);
            }

            // Edit mode ends whether or not a rename was requested.
            item.IsEditing = false;
        }

        private void CancelInlineEdit(PopupItemsViewModel item)
        {
            // Resetting EditText throws away whatever was typed, so the next edit starts from the
            // saved title.
            item.EditText = item.Text;
            item.IsEditing = false;
        }

        private void DeleteFavorite(string title, string originalTitle)
        {
            // Only the title is passed on to the service. The submenu row is removed in
            // OnFavoriteRemoved, not here.
            Services.FavoritesService.RemoveFavorite(title);
        }

        private void NavigateToFavorite(string nodeKey)
        {
            var favItem = LeftMenu?.FirstOrDefault(m => m.Caption == "Favourites");
            if (favItem != null)
            {
                // The popup is closed before the event is raised, so the menu is not left open
                // over the page the event leads to.
                favItem.IsPopupOpen = false;
            }
            // With no subscribers, nothing happens beyond closing the popup.
            FavoriteNavigationRequested?.Invoke(this, nodeKey);
        }

        private string formatFY(int finYr)
        {
            // The last two digits of the year are used, so 2024 gives "24" and then 25, which
            // yields "FY 24-25". The year needs at least two digits for Substring to succeed.
            var lastTwoDigits = finYr.ToString().Substring(finYr.ToString().Length - 2);
            var nextTwoDigits = (int.Parse(lastTwoDigits) + 1).ToString();
            return "FY " + lastTwoDigits + "-" + nextTwoDigits;
        }
        private void openCarryITCEntries()
        {
            if (exclusiveOperationInProgress()) return;

            try
            {
                // The cast reads the data manager's next-year flag, and the carry-forward form
                // opens only when it is true.
                if ((bool)Controller.BusyObjects.BusyObj.dataManager.NextYearExist)
                {
                    NavigationService.Instance.NavigateTo(new Presentation.Views.FrmCarryITCEntriesToBeTagged());
                }
                else
                {
                    PopupService.Instance.ShowError(
                            "Financial Year Missing !",
                            "Pending ITC Entries cannot be carried forward because Next F.Y. does not Exists."
                        );
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while reading the flag, is shown as an error
                // popup and no form opens.
                PopupService.Instance.ShowError("Error", ex.Message);
                return;
            }
        }

        private void openCarryPendingBankEntries()
        {
            if (exclusiveOperationInProgress()) return;
            try
            {
                // Uses the same next-year check as openCarryITCEntries, but it leads to the
                // bank-reconciliation carry-forward form and its own message.
                if ((bool)Controller.BusyObjects.BusyObj.dataManager.NextYearExist)
                {
                    NavigationService.Instance.NavigateTo(new Presentation.Views.FrmCarryPendingBankEntries());
                }
                else
                {
                    PopupService.Instance.ShowError(
                            "Financial Year Missing !",
                            "Bank Reconciliation Entries cannot be carried forward because Next F.Y. does not Exists."
                        );
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", ex.Message);
                return;
            }
        }
    }
}
