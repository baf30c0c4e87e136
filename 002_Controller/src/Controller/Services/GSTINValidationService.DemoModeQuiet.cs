namespace Controller.Services
{
    public partial class GSTINValidationService
    {
        /// <summary>The demo-copy check of ChkToValidateGSTIN_HSNInDemoMode(ref msg) for callers that need no reason.</summary>
        public bool ChkToValidateGSTIN_HSNInDemoMode()
        {
            string msg = "";
            return ChkToValidateGSTIN_HSNInDemoMode(ref msg);
        }
    }
}
