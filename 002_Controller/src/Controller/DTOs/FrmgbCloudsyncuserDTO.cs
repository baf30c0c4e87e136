/*
 * Holds a subset of cloud sync user settings under upper-case names. Every property has a
 * counterpart in CloudSyncUserDTO with the same type whose name differs only in letter case.
 * Copying between the two must therefore match names ignoring case or pair each property
 * explicitly.
 */
namespace Controller.DTOs
{
    public class FrmgbCloudsyncuserDTO
    {
        public string ALIASNAME { get; set; }
        public string CONFIGFOLDER { get; set; }
        public string CONFIGXMLFILE { get; set; }
        public int PUSHPORT { get; set; }
        public bool SYNCALLDATA { get; set; }
        public bool SYNCEDOMAUSERS { get; set; }
        public bool SYNCEDOMBUSERS { get; set; }
        public bool SYNCMASTERS { get; set; }
        public bool SYNCMASTERSFOROFFLINE { get; set; }
        public bool SYNCMASTERSFORDAYEND { get; set; }
        public bool SYNCTRANSACTION { get; set; }
        public bool SYNCITEMSOFTRANSACTION { get; set; }
        public bool SUCCESSFULLTRANSACTION { get; set; }
        public bool REPLACELOCAL { get; set; }
        public bool ENTIREACCOUNTSYNCSTATEMENT { get; set; }
        public bool ACCOUNTSSYNC { get; set; }
        public bool BILLSONLY { get; set; }
        public bool ITEMSETUP { get; set; }
        public bool HSNSACMASTER { get; set; }
        public bool SYNCINVENTORYMASTER { get; set; }
        public bool SYNCACCOUNTINGMASTER { get; set; }
        public bool SYNCDAYENDMASTER { get; set; }
        public bool SYNCOTHERLEDGERS { get; set; }
        public bool ITEMSETUPLOCATION { get; set; }
        public bool SYNCIMAGE { get; set; }
        public bool SYNCVOUCHER { get; set; }
        public bool NEXTVOUCHERDOWNLOAD { get; set; }
        /// <summary>
        /// These three ids are int, matching their int counterparts in CloudSyncUserDTO rather than
        /// its long ids.
        /// </summary>
        public int LASTSYNCMASTERID { get; set; }
        public int LASTSYNCTRANSACTIONID { get; set; }
        public int LASTSYNCACCOUNTID { get; set; }
    }
}
