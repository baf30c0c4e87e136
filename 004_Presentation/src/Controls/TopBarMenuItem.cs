// A drop-down entry of the top bar menus (PopupService calls
// TopBarMenuItem.CloseAllOpenMenus() before it shows a popup so no menu stays open over it).
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Presentation.Controls
{
    public class TopBarMenuItem : MenuItem
    {
        private static readonly List<WeakReference<TopBarMenuItem>> items = new List<WeakReference<TopBarMenuItem>>();

        public TopBarMenuItem()
        {
            lock (items) items.Add(new WeakReference<TopBarMenuItem>(this));
        }

        /// <summary>Closes the sub-menu of every top bar menu item that is still alive.</summary>
        public static void CloseAllOpenMenus()
        {
            lock (items)
            {
                items.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (var w in items)
                    if (w.TryGetTarget(out var item) && item.IsSubmenuOpen)
                        item.IsSubmenuOpen = false;
            }
        }
    }
}
