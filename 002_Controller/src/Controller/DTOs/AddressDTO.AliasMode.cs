namespace Controller.DTOs
{
    public partial class AddressDTO
    {
        /// <summary>
        /// What an account alias's address row carries (as text): "0" none, "11" address, GSTIN and
        /// contact details (the multiple-address screen sets it; billing reads it).
        /// </summary>
        public string Mode { get; set; }

        /// <summary>The alias wants its own details but its four address lines are blank.</summary>
        public bool? BlankAddressLines { get; set; }

        /// <summary>Master code of the state of the address (0 when none).</summary>
        public long StateCode { get; set; }
    }
}
