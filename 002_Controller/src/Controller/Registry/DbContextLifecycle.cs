/*
 * Lets the data layer plug in hooks: callbacks for context start and disposal, factories for
 * form-load and financial-year scopes, and a check on whether a year can be opened. When a factory
 * is unset, the scope methods return one shared scope whose Dispose does nothing, so callers can
 * always wrap them in a using block.
 */
using System;

namespace Controller.Registry
{
    public static class DbContextLifecycle
    {
        public static Action OnContextInitialized;
        public static Action OnContextDisposing;
        public static Func<IDisposable> OpenFormLoadScopeFactory;
        public static Func<int, IDisposable> OpenFinancialYearScopeFactory;
        public static Func<int, bool> FinancialYearAvailableCheck;
        private static readonly IDisposable noOpScope = new NoOpScope();

        private sealed class NoOpScope : IDisposable
        {
            public void Dispose() { }
        }

        public static IDisposable openFormLoadScope()
        {
            // The ?? also covers a registered factory that returns null.
            return OpenFormLoadScopeFactory?.Invoke() ?? noOpScope;
        }

        public static IDisposable openFinancialYearScope(int fy)
        {
            return OpenFinancialYearScopeFactory?.Invoke(fy) ?? noOpScope;
        }

        /// <summary>
        /// False when no data layer has registered a check, since no other year can then be opened.
        /// </summary>
        public static bool financialYearAvailable(int fy)
        {
            return FinancialYearAvailableCheck != null && FinancialYearAvailableCheck(fy);
        }
    }
}
