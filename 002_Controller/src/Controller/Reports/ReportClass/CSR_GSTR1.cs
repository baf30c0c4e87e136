using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the GSTR-1 return tables, with one section index per table.
    /// </summary>
    public class CSR_GSTR1:IScreenReport
    {
        /// <summary>
        /// Section indexes run without gaps from 0 to 22, so SectionCount must stay one more than
        /// the last index.
        /// </summary>
        const int SecB2B = 0; // b2b
        const int SecB2CLarge = 1; //b2c large
        const int SecB2COthers = 2;//b2c others
        const int SecCdr = 3;//cdr
        const int SecCdu = 4;//cdu
        const int SecExpWithPay = 5;//exp wpay
        const int SecExpWithoutPay = 6;//exp wopay
        const int SecExempt = 7;//exmptget
        const int SecTcs = 8; //Supplies Against TCS
        const int SecEcm = 9;//ecm
        const int SecB2BReverse = 10; //b2b reverse charge
        const int SecExportsIut = 11;//exports with iut
        const int SecExportsNotIut = 12;//exports with not iut
        const int SecIsd = 13;//isd
        const int SecCdrReverse = 14; //cdr reverse charge
        const int SecCduReverse = 15; //cdu reverse charge
        const int SecImportServices = 16;//Import of Services
        const int SecSezIut = 17;//b2b sez with iut
        const int SecSezNotIut = 18;//b2b sez not iut
        const int SecSalesUrd = 19;//slaes to urd
        const int SecLiabIut = 20;//liab with iut
        const int SecLiabNotIut = 21;//liab notiut
        const int SecLateFee = 22;//late fill
        /// <summary>
        /// Any new section needs an index below this count, and the count raised to match.
        /// </summary>
        const int SectionCount = 23;
        /// <summary>
        /// Detail level at which rows are expanded when details are shown.
        /// </summary>
        private const int DetailLevel = 2;
        private bool _showDetails;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}
