using System.Collections.Generic;
using Domain.Entities;

namespace Controller.Interfaces
{
    /// <summary>
    /// Creates, lists and removes branch masters.
    /// </summary>
    public interface IBranchRepository
    {
        /// <summary>
        /// To create a new Branch list in Busy Database for Import Merger excel import
        /// </summary>
        bool createBranch(string items, ref string msg);

        /// <summary> To modify an existing Branch in Busy Database for BranchList excel import </summary>
        bool modifyBranch(string filldata, string fieldnames, ref string msg);

        /// <summary>
        /// Looks up a branch by its name.
        /// </summary>
        string getBranchByName(string strName);

        bool checkIfBranchExists(string strName);

        List<Master1Entity> getBranchList();

        /// <summary>
        /// Deletes a branch by its code.
        /// </summary>
        bool deleteBranch(long lngBranchCode);

        /// <summary> Checks if a branch alias is valid or needs changes. </summary>
        bool validBranchAlias(string branchName, string newAlias, ref string errorMessage);
    }
}
