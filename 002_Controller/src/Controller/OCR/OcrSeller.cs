/*
 * Holds a seller's identity, contact and address strings, from two address lines down to taluka,
 * city, district, state and pincode, plus registration codes. It also holds a nested OcrBank for
 * bank details, which stays null unless assigned.
 */
namespace Controller.OCR
{
    public class OcrSeller
    {

        public string Gstin {  get; set; }
        public string Pan {  get; set; }
        public string Name {  get; set; }
        public string Phone {  get; set; }
        public string Email {  get; set; }
        public string AddressLine1 {  get; set; }
        public string AddressLine2 {  get; set; }
        public string Taluka {  get; set; }
        public string City {  get; set; }
        public string District {  get; set; }
        public string State {  get; set; }
        public string Pincode {  get; set; }
        public string Fssai {  get; set; }
        public string Msme {  get; set; }
        public OcrBank BankDetails {  get; set; }
    }

}
