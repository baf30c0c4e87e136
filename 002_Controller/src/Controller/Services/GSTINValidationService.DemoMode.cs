namespace Controller.Services
{
    /// <summary>
    /// The demo copy's allowance of online GSTIN/HSN validations (FrmAccountOther's Validate GSTIN).
    /// </summary>
    public partial class GSTINValidationService
    {
        /// <summary>
        /// True when a validation may run: always in a licensed copy; in the demo copy while the
        /// repository's demo counter says validations are left (chkToValidateGSTIN_HSNInDemoMode
        /// above 0), counting this one. Otherwise false with the reason in msg.
        /// </summary>
        public bool ChkToValidateGSTIN_HSNInDemoMode(ref string msg)
        {
            if (!Controller.Constants.GlobalVars.DEMO_COPY) return true;
            if (Repo.chkToValidateGSTIN_HSNInDemoMode() <= 0)
            {
                msg = "The demo copy's GSTIN/HSN validations are used up.";
                return false;
            }
            Repo.updateValidateGstinHsnDemoCtr();
            return true;
        }
    }
}
