/*
 * One credential entry tied to FILEID: a type and value pair, a nullable real-file flag, record
 * id, mode flag and insert time.
 */
using System;

namespace Controller.DTOs
{
    public class PRINTFILECREDENTIAL
    {
        public int FILEID { get; set; }
        public string CREDENTIALTYPE { get; set; }
        public string CREDENTIALVALUE { get; set; }
        public bool? ISREALFILE { get; set; }
        public int RID { get; set; }
        public string MODEFLAG { get; set; }
        public DateTime? INSERTTIMEDATE { get; set; }
    }
}
