using System;

namespace Domain.Users.Execution
{
    /// <summary>
    /// Runs an action only when the given policies allow it. The policies (Domain.Users.Policies)
    /// are evaluated in order at the moment of the call; the first that refuses stops the run with
    /// an UnauthorizedAccessException carrying its reason (a fixed message when it gives none), and
    /// no action runs. Otherwise the actions run in order, or the func's result is returned.
    /// </summary>
    public static class ExecutionGuard
    {
        private const string DefaultReason = "You are not authorized to perform this action.";

        public static void run(Func<bool> policy, Action action) => run(new[] { policy }, new[] { action });
        public static void run(Func<bool> policy, Action[] actions) => run(new[] { policy }, actions);
        public static void run(Func<bool>[] policies, Action action) => run(policies, new[] { action });

        public static void run(Func<bool>[] policies, Action[] actions)
        {
            demand(policies);
            foreach (var action in actions)
            {
                action();
            }
        }

        public static T run<T>(Func<bool> policy, Func<T> func)
        {
            demand(new[] { policy });
            return func();
        }

        public static void run(Func<(bool allowed, string reason)> policy, Action action) => run(new[] { policy }, new[] { action });
        public static void run(Func<(bool allowed, string reason)> policy, Action[] actions) => run(new[] { policy }, actions);
        public static void run(Func<(bool allowed, string reason)>[] policies, Action action) => run(policies, new[] { action });

        public static void run(Func<(bool allowed, string reason)>[] policies, Action[] actions)
        {
            demand(policies);
            foreach (var action in actions)
            {
                action();
            }
        }

        public static T run<T>(Func<(bool allowed, string reason)> policy, Func<T> func)
        {
            demand(new[] { policy });
            return func();
        }

        private static void demand(Func<bool>[] policies)
        {
            foreach (var policy in policies)
            {
                if (!policy())
                {
                    throw new UnauthorizedAccessException(DefaultReason);
                }
            }
        }

        private static void demand(Func<(bool allowed, string reason)>[] policies)
        {
            foreach (var policy in policies)
            {
                var (allowed, reason) = policy();
                if (!allowed)
                {
                    throw new UnauthorizedAccessException(string.IsNullOrEmpty(reason) ? DefaultReason : reason);
                }
            }
        }
    }
}
