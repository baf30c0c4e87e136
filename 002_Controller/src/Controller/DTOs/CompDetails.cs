/*
 * Links a database name and a table name to three integer ids: PARID, PROPID and LOCID.
 */
namespace Controller.DTOs
{
    public partial class CompDetails
    {
        public int PARID { get; set; }
        public int PROPID { get; set; }
        public int LOCID { get; set; }
        public string DBNAME { get; set; }
        public string TABLENAME { get; set; }
    }
}
