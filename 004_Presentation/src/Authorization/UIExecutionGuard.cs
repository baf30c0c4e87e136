/*
 * Wraps the ExecutionGuard.run overloads for UI callers: every public run method hands its
 * policies and actions unchanged to the matching ExecutionGuard.run, inside execute. If that call
 * throws UnauthorizedAccessException, the exception is caught and a Permission Denied error popup
 * is shown through PopupService.Instance instead. Any other exception still reaches the caller.
 * The value-returning overloads give back defaultValue in that case, so callers receive a value
 * rather than an exception. The overloads cover a single policy or an array of policies, one
 * action or an array of actions, and either bool policies or (allowed, reason) tuple policies.
 */
using Domain.Users.Execution;
using Presentation.Services;
using System;

namespace Presentation.Authorization
{
    public static class UIExecutionGuard
    {
        // ------------------------------
        // Single Guard
        // ------------------------------

        public static void run(
            Func<bool> policy,
            Action action)
        {
            execute(() =>
                ExecutionGuard.run(policy, action)
            );
        }

        /// <summary>
        /// On denial the caller gets defaultValue, which is default(T) when omitted, for example 0
        /// for int or null for a reference type.
        /// </summary>
        public static T run<T>(
            Func<bool> policy,
            Func<T> func,
            T defaultValue = default)
        {
            return execute(
                () => ExecutionGuard.run(policy, func),
                defaultValue
            );
        }

        // ------------------------------
        // Multiple Actions
        // ------------------------------

        public static void run(
            Func<bool> policy,
            Action[] actions)
        {
            execute(() =>
                ExecutionGuard.run(policy, actions)
            );
        }

        /// <summary>
        /// How the several policies combine and in what order they run is decided by
        /// ExecutionGuard.run, not here.
        /// </summary>
        public static void run(
            Func<bool>[] policies,
            Action action)
        {
            execute(() =>
                ExecutionGuard.run(policies, action)
            );
        }

        public static void run(
            Func<bool>[] policies,
            Action[] actions)
        {
            execute(() =>
                ExecutionGuard.run(policies, actions)
            );
        }

        // ------------------------------
        // Tuple Guard (Reason Aware)
        // ------------------------------

        public static void run(
            Func<(bool allowed, string reason)> policy,
            Action action)
        {
            execute(() =>
                ExecutionGuard.run(policy, action)
            );
        }

        public static T run<T>(
            Func<(bool allowed, string reason)> policy,
            Func<T> func,
            T defaultValue = default)
        {
            return execute(
                () => ExecutionGuard.run(policy, func),
                defaultValue
            );
        }

        // ------------------------------
        // Multiple Actions (Tuple)
        // ------------------------------

        public static void run(
            Func<(bool allowed, string reason)> policy,
            Action[] actions)
        {
            execute(() =>
                ExecutionGuard.run(policy, actions)
            );
        }

        public static void run(
            Func<(bool allowed, string reason)>[] policies,
            Action action)
        {
            execute(() =>
                ExecutionGuard.run(policies, action)
            );
        }

        public static void run(
            Func<(bool allowed, string reason)>[] policies,
            Action[] actions)
        {
            execute(() =>
                ExecutionGuard.run(policies, actions)
            );
        }

        // ------------------------------
        // Execution wrappers
        // ------------------------------

        private static void execute(Action action)
        {
            // Only UnauthorizedAccessException is caught here, so any other exception from a
            // policy or an action passes through unchanged.
            try
            {
                action();
            }
            catch (UnauthorizedAccessException ex)
            {
                showPermissionError(ex.Message);
            }
        }

        private static T execute<T>(Func<T> func, T defaultValue)
        {
            try
            {
                return func();
            }
            catch (UnauthorizedAccessException ex)
            {
                showPermissionError(ex.Message);
                // Returning this value lets the UI call site carry on without handling the
                // exception itself.
                return defaultValue;
            }
        }

        private static void showPermissionError(string message)
        {
            // The popup always shows the same title and text, and the third argument is passed as
            // null.
            PopupService.Instance.ShowError(
                "Permission Denied",
                "You are not authorized to perform this action.",
                null
            );
        }
    }
}
