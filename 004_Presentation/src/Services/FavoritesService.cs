using System;
using System.Collections.ObjectModel;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Presentation.Services
{
    
    
   
    /// <summary>
    /// Static holder for the user's favourite reports, kept in memory and mirrored to the database
    /// through IUserControlService. Every change updates the in-memory collection first, then the
    /// database, then raises the matching event.
    /// </summary>
    public static class FavoritesService
    {
        private static IUserControlService _userControlService;

        /// <summary>
        /// Resolved lazily on first use and cached. It stays null while IUserControlService is
        /// unregistered, and every caller uses ?. so the in-memory change still happens without a
        /// database.
        /// </summary>
        private static IUserControlService UserControlService
        {
            get
            {
                if (_userControlService == null && ServiceRegistry.IsRegistered<IUserControlService>())
                    _userControlService = ServiceRegistry.Resolve<IUserControlService>();
                return _userControlService;
            }
        }
        
        // Store navigation path for currently viewed report (e.g., "Reports → Purchase Register → Supplierwise")
       
        public static string CurrentNavigationPath { get; set; }
        
        // Store the NodeKey from the menu item for stable identification
       
        public static string CurrentNodeKey { get; set; }
        
        // Store the Rectype from the menu item for navigation to the correct Display instance
     
        public static short CurrentRectype { get; set; } = 200;
        
        // Private instance Favorites collection
        private static ObservableCollection<FavoriteItem> _favorites = new ObservableCollection<FavoriteItem>();
        
        // Favorites Collection - public access to collection
        
        
        public static ObservableCollection<FavoriteItem> Favorites 
        { 
            get 
            { 
                return _favorites;
            } 
        }
        
        // Check if a title is in favorites
       
        public static bool IsFavorite(string title)
        {
            return _favorites.Any(f => f.Title == title);
        }
        
        // Check if original title is in favorites
       
        public static bool IsFavoriteByOriginalTitle(string originalTitle)
        {
            return _favorites.Any(f => f.OriginalTitle == originalTitle);
        }
        
        // Event for notifying when a favorite is added
        
        public static event EventHandler<FavoriteItem> FavoriteAdded;
        
     
        /// <summary>
        /// Adds a favourite only when CurrentNodeKey is set, so the caller must set CurrentNodeKey
        /// and CurrentRectype first. A title that is already stored, or a NodeKey already present,
        /// is silently ignored.
        /// </summary>
        public static void AddFavorite(string title, string displayPath = null)
        {
            // Require NodeKey to be set (should be set by caller before calling AddFavorite)
            if (string.IsNullOrEmpty(CurrentNodeKey))
            {
                // No NodeKey means this isn't from a menu item, so don't add it
                return;
            }
            
            // Check for duplicates - first by title
            if (IsFavoriteByOriginalTitle(title))
                return;
            
            // Check for duplicates - by NodeKey (most reliable indicator)
            if (_favorites.Any(f => f.NodeKey == CurrentNodeKey))
                return;
            
            // Title is what the ribbon shows; OriginalTitle keeps the plain title so duplicate
            // checks and toggles still match after a display path or rename is applied.
            var addedTitle = displayPath ?? title; // Use display path if available, otherwise original title
            var item = new FavoriteItem 
            { 
                Title = addedTitle, 
                OriginalTitle = title,
                NodeKey = CurrentNodeKey,
                Rectype = CurrentRectype
            };
            
            // Goes into the collection before the database call, so the item stays in memory even
            // when no service is registered. The data out value is never read.
            _favorites.Add(item);
            
            // Save to database
            var favDto = new UserControlDTO
            {
                UserName = Controller.Constants.GlobalVars.currUser,
                NodeKey = item.NodeKey,
                NodeCaption = item.Title,
                OriginalCaption = item.OriginalTitle,
                Rectype = item.Rectype,
                FinYrs = Presentation.Helpers.CommonFunctions.GetZeroDate()
            };
            string data;
            UserControlService?.AddToFavorites(favDto, out data);
            
            // Notify subscribers (e.g., ribbon tabs)
            FavoriteAdded?.Invoke(null, item);
        }
        // Event for notifying when a favorite is removed
      
        public static event EventHandler<FavoriteItem> FavoriteRemoved;
        
       
        /// <summary>
        /// Matches on the displayed Title, which may be renamed, not on OriginalTitle. Only the
        /// first match is removed, and an unknown title does nothing.
        /// </summary>
        public static void RemoveFavorite(string title)
        {
            var itemToRemove = _favorites.FirstOrDefault(f => f.Title == title);
            if (itemToRemove != null)
            {
                _favorites.Remove(itemToRemove);
                
                // Remove from database using NodeKey
                string data;
                // The database row is removed by NodeKey, so a renamed favourite is still found
                // there.
                UserControlService?.RemoveFromFavorites(itemToRemove.NodeKey, out data);
                
                // Notify subscribers (e.g., ribbon tabs)
                FavoriteRemoved?.Invoke(null, itemToRemove);
            }
        }

      
        
        // Remove favorite by original title
     
        public static void RemoveFavoriteByOriginalTitle(string originalTitle)
        {
            var itemToRemove = _favorites.FirstOrDefault(f => f.OriginalTitle == originalTitle);
            if (itemToRemove != null)
            {
                _favorites.Remove(itemToRemove);
                
                // Remove from database using NodeKey
                string data;
                UserControlService?.RemoveFromFavorites(itemToRemove.NodeKey, out data);
                
                // Notify subscribers (e.g., ribbon tabs)
                FavoriteRemoved?.Invoke(null, itemToRemove);
            }
        }

       
        /// <summary>
        /// Changes only Title; OriginalTitle and NodeKey stay fixed so duplicate detection and the
        /// database key are unaffected. An unknown oldTitle does nothing.
        /// </summary>
        public static void RenameFavorite(string oldTitle, string newTitle)
        {
            var itemToRename = _favorites.FirstOrDefault(f => f.Title == oldTitle);
            if (itemToRename != null)
            {
                var oldItemTitle = itemToRename.Title;
                itemToRename.Title = newTitle;
                // Keep OriginalTitle unchanged for renames
                
                // Update in database
                string data;
                UserControlService?.UpdateFavoriteCaption(itemToRename.NodeKey, newTitle, out data);
                
                // Notify subscribers (e.g., ribbon tabs)
                FavoriteRenamed?.Invoke(null, new FavoriteRenamedEventArgs
                {
                    OldTitle = oldItemTitle,
                    NewTitle = newTitle,
                    Item = itemToRename
                });
            }
        }

        // Event for notifying when a favorite is renamed

        public static event EventHandler<FavoriteRenamedEventArgs> FavoriteRenamed;

        // Toggle favorite by original title
      
        public static void ToggleFavorite(string title, string displayPath = null)
        {
            // Toggles on OriginalTitle, so a favourite that was renamed or given a display path is
            // still recognised as the same menu item.
            if (IsFavoriteByOriginalTitle(title))
                RemoveFavoriteByOriginalTitle(title);
            else
                AddFavorite(title, displayPath);
        }
        #region Database Loading

        // Load favorites from database
        public static void LoadFavoritesFromDb()
        {
            // Any exception is written to the console and swallowed, so a failed load can leave
            // the collection cleared or only partly filled.
            try
            {
                var favorites = UserControlService?.GetFavorites();
                // A null result, for example from an unregistered service, leaves the current
                // collection untouched. An empty list clears it.
                if (favorites != null)
                {
                    // Clear existing favorites and load from DB
                    _favorites.Clear();
                    
                    // Track NodeKeys to prevent duplicates
                    var loadedNodeKeys = new System.Collections.Generic.List<string>();
                    
                    // Rows with a null DTO or an empty NodeKey are skipped. For a repeated NodeKey
                    // only the first row in database order is kept. Example: keys A, B, A gives
                    // two items.
                    foreach (var favDto in favorites)
                    {
                        // Skip if already loaded with this NodeKey
                        if (favDto != null && !string.IsNullOrEmpty(favDto.NodeKey) && 
                            !loadedNodeKeys.Contains(favDto.NodeKey))
                        {
                            loadedNodeKeys.Add(favDto.NodeKey);
                            // A missing caption falls back to the NodeKey. An empty
                            // OriginalCaption falls back to the caption, so older rows without it
                            // still dedupe.
                            _favorites.Add(new FavoriteItem 
                            { 
                                Title = favDto.NodeCaption ?? favDto.NodeKey, 
                                OriginalTitle = string.IsNullOrEmpty(favDto.OriginalCaption) ? (favDto.NodeCaption ?? favDto.NodeKey) : favDto.OriginalCaption,
                                NodeKey = favDto.NodeKey,
                                Rectype = favDto.Rectype
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Log error but don't crash
                System.Console.WriteLine($"Error loading favorites from DB: {ex.Message}");
            }
        }
        /// <summary>
        /// Removes every database row whose NodeKey occurs more than once, beyond the first,
        /// without reloading the in-memory collection.
        /// </summary>
        private static void CleanupDuplicatesInternal()
        {
            try
            {
                var favorites = UserControlService?.GetFavorites();
                if (favorites == null || favorites.Count == 0)
                    return;

                // Group by NodeKey and remove duplicates, keeping the first one
                var duplicatesToRemove = favorites
                    .GroupBy(f => f.NodeKey)
                    .Where(g => g.Count() > 1)
                    .SelectMany(g => g.Skip(1))
                    .ToList();

                foreach (var duplicate in duplicatesToRemove)
                {
                    string data;
                    // Removal is by NodeKey alone, so the kept first row may be deleted along with
                    // its copies, depending on how RemoveFromFavorites matches rows.
                    UserControlService?.RemoveFromFavorites(duplicate.NodeKey, out data);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Error cleaning up duplicates: {ex.Message}");
            }
        }

        #endregion


        #region Helper Methods

        // Helper method to get favorite by title

        public static FavoriteItem GetFavoriteByTitle(string title)
        {
            return _favorites.FirstOrDefault(f => f.Title == title);
        }

        // Remove all duplicate favorites from database based on NodeKey
     
        public static void CleanupDuplicates()
        {
            try
            {
                // Unlike the internal version, an empty list still goes on to the reload below.
                var favorites = UserControlService?.GetFavorites();
                if (favorites == null) return;

                // Group by NodeKey and remove duplicates, keeping the first one
                var duplicatesToRemove = favorites
                    .GroupBy(f => f.NodeKey)
                    .Select(g => g.First())  // Keep first occurrence
                    .ToList();

                // Also remove additional duplicates with the same NodeKey
                var allDuplicates = favorites
                    .GroupBy(f => f.NodeKey)
                    .SelectMany(g => g.Skip(1))  // Skip first, get the rest
                    .ToList();

                // Remove all duplicates from database
                foreach (var duplicate in allDuplicates)
                {
                    // Each extra copy triggers one call. Example: three rows with key A give two
                    // calls for A.
                    string data;
                    UserControlService?.RemoveFromFavorites(duplicate.NodeKey, out data);
                }

                // Reload favorites to reflect cleaned up database
                LoadFavoritesFromDb();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"Error cleaning up duplicates: {ex.Message}");
            }
        }

        #endregion
    }

    #region FavoriteItem Class
    
    // Represents a favorite item with custom title support
    // Stores both display title and original title for duplicate detection
  
    public class FavoriteItem
    {
        // Display title shown in the ribbon tab
        public string Title { get; set; }
        
        // Original title (used for duplicate detection)
        public string OriginalTitle { get; set; }
        
        // Unique node key from the menu system (for stable favorites tracking)
        public string NodeKey { get; set; }

        // Rectype of the Display instance this favorite row opens

        public short Rectype { get; set; }
    }
    
    // Event args for favorite renaming
 
    public class FavoriteRenamedEventArgs : EventArgs
    {
        /// <summary>
        /// OldTitle carries the display title before the rename, since Item.Title already holds the
        /// new one when the event fires.
        /// </summary>
        public string OldTitle { get; set; }
        public string NewTitle { get; set; }
        public FavoriteItem Item { get; set; }
    }
    #endregion
}
