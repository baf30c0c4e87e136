using Domain.Enums;
using System.Collections.Generic;

namespace Presentation.ViewModels
{
    // Central cross-container peer-sync manager.
    //
    // A node gets seated in this context if its (RecordType, EntityType)
    // pair identifies a concrete business object, or if its parent's pair does.
    //
    // For nested nodes that live under several different roots,
    // there are as many MenuItemViewModel instances
    // as there are parent roots.  They are grouped together by peer key
    // and seated in the _peerGroups Dictionary.  
    //
    // When one of them is checked/unchecked, all its peers react via syncPeers().
    // This is exclusively a UI-state operation; it must NOT
    // persist any DB rows.
    public class PeerSyncContext
    {
        // Map from peer key -> seated list of sibling nodes.
        private readonly Dictionary<string, List<MenuItemViewModel>> _peerGroups =
            new Dictionary<string, List<MenuItemViewModel>>();

        // Re-entrancy guard: while we are walking peers, none of the
        // peer callee should re-trigger sync events.
        private bool _isSyncing = false;

        // Rebuild the peer map. Safe to call multiple times.
        public void build(IEnumerable<MenuItemViewModel> rootItems)
        {
            _peerGroups.Clear();
            foreach (var root in rootItems)
            {
                walk(root);
            }
        }

        // For each parent that has a child node with the same Title,
        // we treat them as PEERS if their parents carry the same RecordType and EntityType.
        // So the key is built as:
        //  "<parentRecordType>|<parentEntityType>|child:<childTitle>"
        //
        // When the parent discriminator is absent (root node), we fall back to the node's own key
        // so such nodes can still be peers across trees.
        private void walk(MenuItemViewModel node)
        {
            string key = getPeerKey(node);
            if (key != null)
            {
                if (!_peerGroups.TryGetValue(key, out var list))
                {
                    list = new List<MenuItemViewModel>();
                    _peerGroups[key] = list;
                }
                // Grouping is by key only; nodes in the same tree with the same key also become
                // peers.
                list.Add(node);
            }

            foreach (var child in node.Children)
                walk(child);
        }

        // The peer key is derived from the parent's discriminator + this node's Title.
        // When the parent has no discriminator (e.g. a root row), we use the node's own key alone.
        private static string getPeerKey(MenuItemViewModel node)
        {
            // Try: parent discriminator + "|child:" + Title
            if (node.Parent != null)
            {
                string parentKey = getOwnKey(node.Parent);
                if (parentKey != null)
                    return parentKey + "|child:" + (node.Title ?? string.Empty);
            }

            // Root: own key alone
            return getOwnKey(node);
        }

        // Returns the node's own discriminator key (RecordType|EntityType) or null if the node has no valid RecordType.
        private static string getOwnKey(MenuItemViewModel node)
        {
            if (node == null)
                return null;

            // Nodes with the default RecordType (Account) are not peer objects.
            if (node.RecordType == EntityType.Account)
                return null;

            // Book and Box record types take no part in peer sync.
            if (node.RecordType == EntityType.Book || node.RecordType == EntityType.Box)
                return null;

            // Without an EntityType value the node does not identify a business object.
            if (node.EntityType == 0)
                return null;

            // Key = RecordType|EntityType
            return ((int)node.RecordType) + "|" + node.EntityType;
        }

        // Called from MenuItemViewModel.IsChecked setter / updateChildrenCheckedState whenever a seated node changes checked state.
        // Propagates the change to all peers (same peer key).
        //
        // Rules applied to every peer:
        //   1. peer.IsEnabled <- newValue, or true when every ancestor of the peer is checked
        //   2. peer.IsChecked <- newValue   (except the source itself)
        //
        // Peers are updated through the IsChecked setter so their own downward
        // cascade inside updateChildrenCheckedState still fires.
        public void syncPeers(MenuItemViewModel source, bool newValue)
        {
            // Only the outermost sync runs; peer setter calls made inside the loop return here, so
            // peers of peers are not walked again.
            if (_isSyncing)
                return;
            string key = getPeerKey(source);
            if (key == null)
                return;

            if (!_peerGroups.TryGetValue(key, out var peers))
                return;

            // A key with a single node has no one else to update.
            if (peers.Count <= 1)
                return;

            _isSyncing = true;
            try
            {
                foreach (var peer in peers)
                {
                    // 1) A peer is enabled when the new value is ON or every ancestor is checked.
                    bool canEnable = newValue || isAncestorChainChecked(peer);
                    if (peer.IsEnabled != canEnable)
                        peer.IsEnabled = canEnable;

                    // 2) Mirror IsChecked on the peer (skip the source itself and peers that are already at the desired value).
                    if (!ReferenceEquals(peer, source) && peer.IsChecked != newValue)
                        peer.IsChecked = newValue;
                }
            }
            finally
            {
                _isSyncing = false;
            }
        }

        // Walks up the parent chain; every ancestor must be checked for
        // this to return true.
        private static bool isAncestorChainChecked(MenuItemViewModel node)
        {
            // Starts at the parent, so the node's own checked state does not count; a root returns
            // true.
            MenuItemViewModel cur = node.Parent;
            while (cur != null)
            {
                if (!cur.IsChecked)
                    return false;
                cur = cur.Parent;
            }
            return true;
        }
    }
}
