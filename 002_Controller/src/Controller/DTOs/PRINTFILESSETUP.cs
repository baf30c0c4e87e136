/*
 * Configures how one print file is produced and named: location, render type, name format and
 * display name, form and template, printing method, recipients and copies codes, plus record id,
 * mode flag and insert time.
 */
using System;

namespace Controller.DTOs
{
    public class PRINTFILESSETUP
    {
        public int FILEID { get; set; }
        public string FILELOCATION { get; set; }
        public int FILERENDERTYPE { get; set; }
        public string FILENAMEFORMAT { get; set; }
        public string FILEFORM { get; set; }
        /// <summary>
        /// FILESAVINGFORM is a nullable bool, so it has three states: true, false and unset.
        /// </summary>
        public bool? FILESAVINGFORM { get; set; }
        public string TEMPLATENAME { get; set; }
        public int? REPORTNATUREID { get; set; }
        public int? UNITID { get; set; }
        public string FILENAMEDISPLAY { get; set; }
        public int? CODEID { get; set; }
        public string PRINTINGMETHOD { get; set; }
        public string PRINTINGMETHODFLAG { get; set; }
        public string COPIESTOCODE { get; set; }
        public string RECIPIENTSTOCODE { get; set; }
        public int RID { get; set; }
        public string MODEFLAG { get; set; }
        public DateTime? INSERTTIMEDATE { get; set; }
    }
}
