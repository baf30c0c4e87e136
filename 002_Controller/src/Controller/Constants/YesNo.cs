namespace Controller.Constants
{
    /// <summary>
    /// Yes/no as the warning-alarm settings store the start-up alarms (WarningAlarmDTO.PDCStartup,
    /// OBDifferenceStartup: WarningConfigViewModel writes 2 for yes and 1 for no). Int constants, as those members
    /// are int.
    /// </summary>
    public static class YesNo
    {
        public const int No = 1;
        public const int Yes = 2;
    }
}
