/*
 * Offers a helper that raises any EventArgs-based event, and string names for query filters so the
 * same key is used wherever a filter is referenced.
 */
using System;
using System.Linq.Expressions;

namespace Application
{
    public static class ExtensionMethods
    {
        public static void RaiseWith<TActionData>(
            this EventHandler<TActionData> eventHandler,
            object sender,
            TActionData actionData)
           where TActionData : System.EventArgs
        {
            // The null-conditional call means raising with no subscribers does nothing rather than
            // throwing.
            eventHandler?.Invoke(sender, actionData);
        }

        public static class FilterNames
        {
            public const string IsActive = "IsActive";
            public const string NotDeleted = "NotDeleted";
        }
    }


}
