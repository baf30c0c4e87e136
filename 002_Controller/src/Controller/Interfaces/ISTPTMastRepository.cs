namespace Controller.Interfaces
{
    /// <summary>
    /// Contract for STPT masters, found by name or by code within a master type.
    /// </summary>
    public interface ISTPTMastRepository
    {
        /// <summary>
        /// Reports failure by returning false and filling errorMessage.
        /// </summary>
        bool createStPtMaster(short mastType, string stptName, ref string errorMessage);
        bool modifyStPtMaster(short mastType, string oldName, string newName, ref string errorMessage);
        string getStPtMasterByName(short stPtMastType, string name);
        string getStPtMasterByCode(short stPtMastType, long masterCode);
    }
}
