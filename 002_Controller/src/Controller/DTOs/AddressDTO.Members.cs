using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The AddressDTO members the program reads and sets.
    /// </summary>
    public partial class AddressDTO
    {
        public string AadharNo { get; set; }
        public string AccName { get; set; }
        public string AccNo { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string AliasName { get; set; }
        public string C1 { get; set; }
        public string C10 { get; set; }
        public string C2 { get; set; }
        public string C3 { get; set; }
        public string C4 { get; set; }
        public string C5 { get; set; }
        public string C6 { get; set; }
        public string C7 { get; set; }
        public string C8 { get; set; }
        public string C9 { get; set; }
        public string CST { get; set; }
        public string Contact { get; set; }
        public string CountryName { get; set; }
        public string DLNo { get; set; }
        public string DLNo2 { get; set; }
        public double Distance { get; set; }
        public string Email { get { return _eMail; } set { _eMail = value; } }
        public string Fax { get; set; }
        public string FormattedAddress { get; set; }
        public string GSTNo { get { return _gstNo; } set { _gstNo = value; } }
        public string IECode { get; set; }
        public string ITPAN { get; set; }
        public string ITWard { get; set; }
        public string LST { get; set; }
        public string Mobile { get { return _mobile; } set { _mobile = value; } }
        public OptionalFieldsDTO OF { get; set; }
        public string PINCode { get; set; }
        public string Place { get; set; }
        public object ST37 { get; set; }
        public string StateName { get; set; }
        public string Station { get; set; }
        public string TINNo { get; set; }
        public string TelNo { get; set; }
        public string Transport { get { return _transport; } set { _transport = value; } }
        public string WhatsAppNo { get; set; }
    }
}
