using Controller.DTOs;
using Domain.Entities;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;

namespace Controller.Interfaces
{
    /// <summary>
    /// Named BCN auto-structure formats: saving one reports through a ref message, and the other
    /// methods load, test, list, rename or delete formats by name.
    /// </summary>
    public interface IBCNAutoStructRepository
    {
        bool saveBCNAutoStructConfig(BCNAutoStructDTO BCNAutoStruct, ref string message);

        BCNAutoStructDTO loadBCNAutoStructConfig(string formatName);

        bool deleteBCNAutoStructure(string formatName);
        
        bool isBCNAutoStructureExists(string formatName);
        
        List<string> getAllBCNAutoStructureFormats();

        /// <summary>
        /// Renames the format formatName to txtNewName and reports success as a bool.
        /// </summary>
        bool updateBCNAutoStructureName(string formatName, string txtNewName);
    }
}
