using Controller.DTOs;

namespace Controller.Interfaces
{
    /// <summary>
    /// Queries for machine, application and company identity strings, a security check and
    /// signature details read from XML content.
    /// </summary>
    public interface IApiRepository
    {
        string getSecInfoCol();
        string getSigDetModel();
        string getCurrentIPAddress();
        string getBusyAppVersion();
        string getAMCExpiryDate();
        string getCompGUID();
        string getSerialNo();
        /// <summary>
        /// Returns a string and also passes a message back through an out parameter.
        /// </summary>
        string checkSecurity(out string message);
        SignatureDetDTO getSignatureDet(string XmlContent);
    }
}
