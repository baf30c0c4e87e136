/*
 * Carries SQL command text with server, login, prompt and file-path settings as plain strings. It
 * also holds int mode and SQLStructureXMLData codes whose meaning this class does not fix.
 */
namespace Controller.DTOs
{
    public class SqlDTO
    {
        public string CommandText { get; set; }
        public string SqlCommandPrompt { get; set; }
        public string SqlPromptPassword { get; set; }
        public int SQLStructureXMLData { get; set; }
        public string SQLStructureXMLFile { get; set; }
        public string serverName { get; set; }
        public string sqlUserName { get; set; }
        public string sqlPassword { get; set; }
        public int mode { get; set; }
        public string securityFilePath { get; set; }
    }
}
