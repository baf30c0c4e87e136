/*
 * Holds a party's name, its Gstin, Pan, Msme and Fssai codes, two address lines and an email, as
 * plain strings with no checks.
 */
using Controller.DTOs;
using Domain.Entities;

namespace Controller.OCR
{
    public class OcrParty
    {
        public string Gstin { get; set; }
        public string Name { get; set; }
        public string Pan { get; set; }
        public string Msme { get; set; }
        public string Fssai { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Email { get; set; }



    }
}
