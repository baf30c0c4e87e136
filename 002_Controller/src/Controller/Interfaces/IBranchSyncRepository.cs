/*
 * Branch sync settings: lists branches, loads a branch by msCode and updates its sync flag, short
 * code and the branch it syncs with. Other methods read its group series codes, notes of the other
 * sync branches, and two guard checks.
 */
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface IBranchSyncRepository
    {
        IReadOnlyList<BranchListItemDTO> ListBranches();
        BranchSyncLoadDTO Load(long msCode);
        void UpdateSyncConfig(long msCode, bool syncMasters, string syncShortCode, long msCodeToSyncWith);
        List<long> LoadGroupSeriesCodes(long msCode);
        /// <summary>
        /// The branch passed in is excluded, so a branch does not see its own note.
        /// </summary>
        IReadOnlyDictionary<long, string> LoadOtherSyncBranchNotes(long excludeBranchMsCode);

        bool IsBranchTaggedInAnyUser(long msCode);
        bool AnyAccountRequiresBranchwiseBal();
    }
}
