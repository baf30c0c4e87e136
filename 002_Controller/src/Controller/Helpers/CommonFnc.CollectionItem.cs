using Microsoft.VisualBasic;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Whether the collection holds an item under the key; the item comes back in item, else null. A Collection's
        /// keys ignore case and it does not keep them, so caseSensitive cannot narrow the lookup.
        /// </summary>
        public static bool CheckItemInColIfExists(Collection col, string key, bool caseSensitive, out object item)
        {
            item = null;
            if (col == null || key == null || !col.Contains(key)) return false;
            item = col[key];
            return true;
        }
    }
}
