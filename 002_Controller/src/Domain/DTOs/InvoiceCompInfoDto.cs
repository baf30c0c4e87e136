
/*
 * Company header settings for invoice printing, identified by company, branch and vch type. Each
 * printed element, from name and address through signatory, gets an integer font size, font style
 * and alignment. The string fields hold the text to print, tax and registration numbers, bank
 * details and image paths.
 */
namespace Domain.DTOs
{
    public class InvoiceCompInfoDto
    {
        /// <summary>
        /// Together these three identify which company, branch and vch type a settings row belongs
        /// to.
        /// </summary>
        private int companyCode;
        private int branchCode;
        private int vchType;
        private bool printCompanyName;
        private bool printLogo;
        /// <summary>
        /// Each element from here to signatory repeats the same triple of size, style and
        /// alignment, fifteen elements in all.
        /// </summary>
        private int nameFontSize;
        private int nameFontStyle;
        private int nameAlignment;
        private int addressFontSize;
        private int addressFontStyle;
        private int addressAlignment;
        private int phoneFontSize;
        private int phoneFontStyle;
        private int phoneAlignment;
        private int emailFontSize;
        private int emailFontStyle;
        private int emailAlignment;
        private int gstinFontSize;
        private int gstinFontStyle;
        private int gstinAlignment;
        private int panFontSize;
        private int panFontStyle;
        private int panAlignment;
        private int cinFontSize;
        private int cinFontStyle;
        private int cinAlignment;
        private int websiteFontSize;
        private int websiteFontStyle;
        private int websiteAlignment;
        private int stateFontSize;
        private int stateFontStyle;
        private int stateAlignment;
        private int taglineFontSize;
        private int taglineFontStyle;
        private int taglineAlignment;
        private int headerFontSize;
        private int headerFontStyle;
        private int headerAlignment;
        private int titleFontSize;
        private int titleFontStyle;
        private int titleAlignment;
        private int footerFontSize;
        private int footerFontStyle;
        private int footerAlignment;
        private int declarationFontSize;
        private int declarationFontStyle;
        private int declarationAlignment;
        private int signatoryFontSize;
        private int signatoryFontStyle;
        private int signatoryAlignment;
        /// <summary>
        /// These two stand alone, outside the per-element triples.
        /// </summary>
        private int logoPosition;
        private int lineSpacing;
        /// <summary>
        /// companyName and printName are separate strings, so the printed name can differ from the
        /// stored one.
        /// </summary>
        private string companyName;
        private string printName;
        /// <summary>
        /// Four free address lines, followed by city, state, PIN and country.
        /// </summary>
        private string address1;
        private string address2;
        private string address3;
        private string address4;
        private string city;
        private string stateName;
        private string pinCode;
        private string country;
        private string phone;
        private string mobile;
        private string fax;
        private string email;
        private string website;
        /// <summary>
        /// Tax and registration identifiers are held as strings, so leading zeros and letters are
        /// kept as entered.
        /// </summary>
        private string gstin;
        private string pan;
        private string cin;
        private string tin;
        private string cst;
        private string serviceTaxNo;
        private string drugLicenseNo;
        private string fssaiNo;
        private string iecCode;
        private string msmeNo;
        private string tagline;
        /// <summary>
        /// Three header lines and three footer lines, numbered 1 to 3.
        /// </summary>
        private string headerText1;
        private string headerText2;
        private string headerText3;
        private string footerText1;
        private string footerText2;
        private string footerText3;
        private string declaration;
        private string jurisdiction;
        /// <summary>
        /// Bank name, account number, IFSC and branch.
        /// </summary>
        private string bankName;
        private string bankAccountNo;
        private string bankIfsc;
        private string bankBranch;
        private string signatoryName;
        private string signatoryDesignation;
        private string invoiceTitle;
        private string copyCaption;
        /// <summary>
        /// Logo, signature and stamp are held as path strings rather than image data.
        /// </summary>
        private string logoPath;
        private string signaturePath;
        private string stampPath;
    }
}
