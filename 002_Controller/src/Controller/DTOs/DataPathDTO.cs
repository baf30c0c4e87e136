/*
 * Holds path and lock settings for a property id. DataPath and dataPath are separate properties
 * that differ only in letter case.
 */
namespace Controller.DTOs
{
    public class DataPathDTO
    {
        public int PropID { get; set; }
        public string DataPath { get; set; }
        public string LockName { get; set; }
        public string dataPath { get; set; }
        public int mode { get; set; }
        public string securityFilePath { get; set; }
    }
}
