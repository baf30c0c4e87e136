using System;

namespace Controller.BusyObjects
{
    /// <summary>
    /// Marshals work on the legacy engine's objects to the thread the application chose (the UI
    /// thread, whose apartment created them). Until Initialize is called, work runs on the
    /// calling thread.
    /// </summary>
    public static class ComDispatcher
    {
        private static Action<Action> invoker;

        public static void Initialize(Action<Action> invoker)
        {
            ComDispatcher.invoker = invoker;
        }

        public static void Invoke(Action action)
        {
            Action<Action> current = invoker;
            if (current == null)
                action();
            else
                current(action);
        }

        public static T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Invoke(() => { result = func(); });
            return result;
        }
    }
}
