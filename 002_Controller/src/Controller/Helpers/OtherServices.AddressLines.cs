using Controller.Printing.Services;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>Four address parts as two lines (parts 1-2 and 3-4, each joined with ", ", blanks skipped), as the print formats make them.</summary>
        public void MakeAddressIn2Lines(string address1, string address2, string address3, string address4,
            ref string line1, ref string line2)
        {
            PrintingService.makeAddressIn2Lines(address1, address2, address3, address4, out line1, out line2);
        }
    }
}
