namespace Controller.Interfaces
{
    /// <summary>
    /// Vouchers the user put on hold during the session.
    /// </summary>
    public interface IHoldVoucherService
    {
        bool HasAnyHolds();

        void ClearAll();
    }
}
