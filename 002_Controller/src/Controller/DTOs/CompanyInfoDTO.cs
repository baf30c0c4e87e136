/*
 * Records a user's machine and connection details: IP, time, key code, instance number, login and
 * computer names, version and host id, plus a source database and a division number held as a
 * double. FIRSTSYNCDATE is text, unlike COMPTIME.
 */
using System;

namespace Controller.DTOs
{
    public partial class CompanyInfoDTO
    {

        public string UNAME { get; set; }
        public string COMPIP { get; set; }
        public DateTime COMPTIME { get; set; }
        public string KEYCODE { get; set; }
        public int INSTANCE { get; set; }
        public string CLASSNAME { get; set; }
        public string DMPATH { get; set; }
        public string WINDOWS_LOGIN_NAME { get; set; }
        public string COMPUTERNAME { get; set; }
        public string VERSION { get; set; }
        public string HOSTID { get; set; }
        public double FROMDIV { get; set; }
        public string FROMDBNAME { get; set; }
        public string FIRSTSYNCDATE { get; set; }
    }
}
