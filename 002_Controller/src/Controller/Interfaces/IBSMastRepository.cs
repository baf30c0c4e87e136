using Domain.Entities;

namespace Controller.Interfaces
{
    /// <summary>
    /// Interface for BillSundry Master operations
    /// </summary>
    public interface IBSMastRepository
    {
        /// <summary>
        /// Creates a bill sundry master from a row string, with errors in msg.
        /// </summary>
        bool createBSMast(string items, ref string msg);
        bool modifyBSMast(string filldata, string fieldnames, ref string msg);

        /// <summary>
        /// Overload that creates from an entity.
        /// </summary>
        bool createBSMast(Master1Entity masterObj);

        /// <summary> To Get BS Master Name </summary>
        string getBSMastByName(string strName);

        /// <summary>
        /// The bill sundry master of the name as a BSMastDTO; null when the name is no bill sundry.
        /// </summary>
        Controller.DTOs.BSMastDTO getBSMastDTOByName(string name);

        /// <summary>
        /// Returns the nature code of the named bill sundry.
        /// </summary>
        int getBSNatureByName(string strName);

        /// <summary>To fetch BS property Over AMT/ Above AMT</summary>
        /// <param name="strName">BS Name</param>
        bool getMRPOverNAboveByName(string strName);
        
        /// <summary>
        /// Sets the MRP over or above flag for the named bill sundry.
        /// </summary>
        void setMRPOverNAboveByName(string strName, bool MRPAboveOver);

        /// <summary>get BS Name on the basis of BS Nature</summary>
        (string bsName, long bsCode) getBSNameByNature(int nature);
    }
}
