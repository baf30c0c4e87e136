/*
 * Storage for scan log rows and bank reconciliation lookups: rows are inserted, then have their
 * status, file details, document type and standard JSON updated before being marked processed or
 * dismissed. Apart from the rows, it keeps narration-to-bank name mappings and statement lines.
 */
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;

namespace Controller.Interfaces
{
    public interface IAILogInfoRepository
    {
        /// <summary>
        /// Every row method after Insert identifies its row by an int id.
        /// </summary>
        int Insert(AILogInfoDTO dto);
        /// <summary>
        /// The file details are optional and default to null, so a status change alone needs only
        /// the id and status.
        /// </summary>
        void UpdateStatus(int id, int status, string fileName = null, string filePath = null, string cloudFileId = null, string fileMd5 = null);
        List<AILogInfoDTO> GetActive();
        AILogInfoDTO GetById(int id);
        void MarkProcessed(int id);
        void Dismiss(int id);
        void UpdateDocType(int id, string docType);
        /// <summary>
        /// Keeps a finished scan's data in the standard JSON form with its log row; GetById and GetActive
        /// give it back in AILogInfoDTO.StandardJson.
        /// </summary>
        void SaveStandardJson(int id, string standardJson);
        void ResetStaleScanning();

        void SaveBankRecoStatementBank(string narrationKey, string masterName);
        string GetBankRecoStatementBank(string narrationKey);
        void DeleteBankRecoStatementBank(string narrationKey);
        List<KeyValuePair<string, string>> GetAllBankRecoStatementBanks();
        /// <summary>
        /// Offers the same mappings as GetAllBankRecoStatementBanks, but reports success through a
        /// bool with the list as an out parameter.
        /// </summary>
        bool TryGetAllBankRecoStatementBanks(out List<KeyValuePair<string, string>> result);

        /// <summary>
        /// Statement lines are fetched by the MD5 of their file and come back as key-value pairs.
        /// </summary>
        List<KeyValuePair<string, string>> GetBankRecoLines(string fileMD5);
        void SaveBankRecoLines(List<KeyValuePair<string, string>> lines);
        void DeleteBankRecoLines(List<string> phrases);
    }
}
