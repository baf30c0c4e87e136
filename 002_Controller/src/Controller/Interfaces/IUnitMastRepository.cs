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

        /// <summary>
        /// Adds the unit with every column of unit; the reason of a refusal goes to errorMessage.
        /// </summary>
        bool createUnitMaster(Master1Entity unit, ref string errorMessage);

        /// <summary>
        /// Updates every column of the unit named oldName from unit (code and type kept), refusing a
        /// name another unit has.
        /// </summary>
        bool modifyUnitMaster(string oldName, Master1Entity unit, ref string errorMessage);
        string getUnitMasterByName(string unitName);
        /// <summary>
        /// A separate lookup for OCR input.
        /// </summary>
        string getUnitMasterByNameForOcr(string unitName);
        bool checkIfUnitMasterExists(string unitName);
    } 
}
