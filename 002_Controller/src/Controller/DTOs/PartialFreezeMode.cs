namespace Controller.DTOs
{
    /// <summary>
    /// Numeric values are set explicitly so stored or serialized numbers stay stable; do not
    /// renumber them.
    /// </summary>
    public enum PartialFreezeMode
    {
        /// <summary>
        /// 0 is also the default of an unset field of this enum.
        /// </summary>
        None = 0,
        ApplyToAll = 1,
        ApplyOnSeries = 2,
        /// <summary>
        /// The names the freeze checks use: one date for the voucher type, or dates per series.
        /// </summary>
        SingleDate = ApplyToAll,
        MultipleDate = ApplyOnSeries,
        DateWise = ApplyToAll,
        SeriesWise = ApplyOnSeries,
    }
}
