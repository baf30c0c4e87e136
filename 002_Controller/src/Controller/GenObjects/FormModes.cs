namespace Controller.GenObjects
{
    /// <summary>
    /// A screen's state as its view model reports it (IKeyHandler.FormState); REGULAR (0) is the
    /// state every entry screen is in when no save or popup is in progress.
    /// </summary>
    public static class FormState
    {
        public const int REGULAR = 0;
    }

    /// <summary>
    /// A screen's input mode as its view model reports it (IKeyHandler.InputMode: 1 add, 2 modify);
    /// BROWSE is the modify mode, in which a saved record is shown and can be deleted or paged.
    /// </summary>
    public static class InputMode
    {
        public const int BROWSE = 2;
    }
}
