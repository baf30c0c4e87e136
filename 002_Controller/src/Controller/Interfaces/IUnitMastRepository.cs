using Domain.Entities;

namespace Controller.Interfaces
{
    /// <summary>
    /// Contract for unit masters.
    /// </summary>
    public interface IUnitMastRepository
    {
        bool createUnitMaster(string unitName, ref string errorMessage);
        bool modifyUnitMaster(string oldName, string newName, ref string errorMessage);
        /// <summary>
        /// An overload that creates a unit from a full entity rather than a name.
        /// </summary>
        bool createUnitMaster(Master1Entity entity);
        string getUnitMasterByName(string unitName);
        /// <summary>
        /// A separate lookup for OCR input.
        /// </summary>
        string getUnitMasterByNameForOcr(string unitName);
        bool checkIfUnitMasterExists(string unitName);
    } 
}
