using System.Runtime.CompilerServices;
using Controller.DTOs;
using Controller.Interfaces;
using Domain;
using JetEntityFrameworkProvider;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
namespace Infrastructure.Repositories.EF
{
	public class AILogInfoRepository : IAILogInfoRepository
	{
		/// <summary>
		/// Capped at 200 records; as a const, the value is fixed into any code that uses it at
		/// compile time.
		/// </summary>
		private const int MaxRecords = 200;

		/// <summary>
		/// Every log record is a Config row of this record type, Code = LogID, Value = the record as JSON.
		/// Kind tells the OCR scans (AILogInfoDTO.OCR_TYPE) from the bank statement banks (BANK_RECO_TYPE:
		/// FileName = narration key, PartyName = bank master) and the statement lines (BANK_RECO_LINE_TYPE:
		/// FileMd5 = the statement file's MD5, FileName = the line).
		/// </summary>
		public const short RECTYPE_AI_LOG = 124;
		/// <summary>
		/// A scan's standard JSON, apart from its log row so the lists stay light (Code = the LogID).
		/// </summary>
		public const short RECTYPE_AI_STANDARD_JSON = 164;

		private sealed class StoredLog
		{
			public int LogID;
			public int Kind;
			public string FileName;
			public string FilePath;
			public string DocType;
			public string PartyName;
			public string VchNo;
			public DateTime ScanDateTime;
			public int Status;
			public string ErrorMessage;
			public string CreatedBy;
			public string CloudFileId;
			public string FileMd5;
		}

		private readonly IMasterDbContext oDbcontext;

		public AILogInfoRepository(IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
		}

		private List<(ConfigEntity row, StoredLog log)> all(int kind)
			=> oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_AI_LOG).ToList()
				.Select(c => (c, JsonConvert.DeserializeObject<StoredLog>(c.Value))).Where(x => x.Item2.Kind == kind).ToList();

		private (ConfigEntity row, StoredLog log) byId(int id)
		{
			var c = oDbcontext.ConfigSet.FirstOrDefault(r => r.RecType == RECTYPE_AI_LOG && r.Code == id);
			return (c, c == null ? null : JsonConvert.DeserializeObject<StoredLog>(c.Value));
		}

		private int add(StoredLog log)
		{
			log.LogID = (oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_AI_LOG).Select(c => (int?)c.Code).Max() ?? 0) + 1;
			oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_AI_LOG, Code = log.LogID, Value = JsonConvert.SerializeObject(log) });
			oDbcontext.SaveChanges();
			return log.LogID;
		}

		private void change(int id, Action<StoredLog> edit)
		{
			var (row, log) = byId(id);
			if (row == null) return;
			edit(log);
			row.Value = JsonConvert.SerializeObject(log);
			oDbcontext.SaveChanges();
		}

		private static AILogInfoDTO toDto(StoredLog l) => l == null ? null : new AILogInfoDTO
		{
			LogID = l.LogID, FileName = l.FileName, FilePath = l.FilePath, DocType = l.DocType, PartyName = l.PartyName,
			VchNo = l.VchNo, ScanDateTime = l.ScanDateTime, Status = l.Status, ErrorMessage = l.ErrorMessage, CreatedBy = l.CreatedBy
		};

		/// <summary>
		/// Records a new OCR scan; gives back its LogID.
		/// </summary>
		public int Insert(AILogInfoDTO dto)
		{
			return add(new StoredLog
			{
				Kind = AILogInfoDTO.OCR_TYPE, FileName = dto.FileName, FilePath = dto.FilePath, DocType = dto.DocType, PartyName = dto.PartyName,
				VchNo = dto.VchNo, ScanDateTime = dto.ScanDateTime, Status = dto.Status, ErrorMessage = dto.ErrorMessage, CreatedBy = dto.CreatedBy
			});
		}

		/// <summary>
		/// Sets the status; the other values replace the stored ones only when given (not null).
		/// </summary>
		public void UpdateStatus(int id, int status, string fileName = null, string filePath = null, string cloudFileId = null, string fileMd5 = null)
			=> change(id, l =>
			{
				l.Status = status;
				if (fileName != null) l.FileName = fileName;
				if (filePath != null) l.FilePath = filePath;
				if (cloudFileId != null) l.CloudFileId = cloudFileId;
				if (fileMd5 != null) l.FileMd5 = fileMd5;
			});

		/// <summary>
		/// The OCR scans neither processed nor dismissed, newest first, at most MaxRecords.
		/// </summary>
		public List<AILogInfoDTO> GetActive()
			=> all(AILogInfoDTO.OCR_TYPE).Select(x => x.log)
				.Where(l => l.Status != AILogInfoDTO.ST_PROCESSED && l.Status != AILogInfoDTO.ST_DISMISSED)
				.OrderByDescending(l => l.ScanDateTime).ThenByDescending(l => l.LogID).Take(MaxRecords).Select(toDto).Select(withStandardJson).ToList();

		public AILogInfoDTO GetById(int id) => withStandardJson(toDto(byId(id).log));

		private AILogInfoDTO withStandardJson(AILogInfoDTO dto)
		{
			if (dto != null)
				dto.StandardJson = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_AI_STANDARD_JSON && c.Code == dto.LogID).Select(c => c.Value).FirstOrDefault();
			return dto;
		}

		public void SaveStandardJson(int id, string standardJson)
		{
			if (byId(id).row == null) return;
			var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_AI_STANDARD_JSON && c.Code == id);
			if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_AI_STANDARD_JSON, Code = id, Value = standardJson });
			else row.Value = standardJson;
			oDbcontext.SaveChanges();
		}

		public void MarkProcessed(int id) => change(id, l => l.Status = AILogInfoDTO.ST_PROCESSED);

		public void Dismiss(int id) => change(id, l => l.Status = AILogInfoDTO.ST_DISMISSED);

		public void UpdateDocType(int id, string docType) => change(id, l => l.DocType = docType);

		/// <summary>
		/// Scans left in the scanning state (the program stopped mid-scan) go back to pending.
		/// </summary>
		public void ResetStaleScanning()
		{
			foreach (var (row, log) in all(AILogInfoDTO.OCR_TYPE).Where(x => x.log.Status == AILogInfoDTO.ST_SCANNING))
			{
				log.Status = AILogInfoDTO.ST_PENDING;
				row.Value = JsonConvert.SerializeObject(log);
			}
			oDbcontext.SaveChanges();
		}

		public void SaveBankRecoStatementBank(string narrationKey, string masterName)
		{
			var found = all(AILogInfoDTO.BANK_RECO_TYPE).FirstOrDefault(x => x.log.FileName == narrationKey);
			if (found.row == null)
			{
				add(new StoredLog { Kind = AILogInfoDTO.BANK_RECO_TYPE, FileName = narrationKey, PartyName = masterName, ScanDateTime = DateTime.Now });
				return;
			}
			found.log.PartyName = masterName;
			found.row.Value = JsonConvert.SerializeObject(found.log);
			oDbcontext.SaveChanges();
		}

		public string GetBankRecoStatementBank(string narrationKey)
			=> all(AILogInfoDTO.BANK_RECO_TYPE).Select(x => x.log).FirstOrDefault(l => l.FileName == narrationKey)?.PartyName;

		public void DeleteBankRecoStatementBank(string narrationKey)
		{
			oDbcontext.ConfigSet.RemoveRange(all(AILogInfoDTO.BANK_RECO_TYPE).Where(x => x.log.FileName == narrationKey).Select(x => x.row).ToList());
			oDbcontext.SaveChanges();
		}

		public List<KeyValuePair<string, string>> GetAllBankRecoStatementBanks()
			=> all(AILogInfoDTO.BANK_RECO_TYPE).Select(x => new KeyValuePair<string, string>(x.log.FileName, x.log.PartyName)).ToList();

		public bool TryGetAllBankRecoStatementBanks(out List<KeyValuePair<string, string>> result)
		{
			try
			{
				result = GetAllBankRecoStatementBanks();
				return true;
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is System.Data.Common.DbException || ex is System.Data.Entity.Core.EntityException || ex is JsonException)
			{
				result = new List<KeyValuePair<string, string>>();
				return false;
			}
		}

		/// <summary>
		/// The lines saved for a statement file: pairs of (file MD5, line).
		/// </summary>
		public List<KeyValuePair<string, string>> GetBankRecoLines(string fileMD5)
			=> all(AILogInfoDTO.BANK_RECO_LINE_TYPE).Select(x => x.log).Where(l => l.FileMd5 == fileMD5)
				.OrderBy(l => l.LogID).Select(l => new KeyValuePair<string, string>(l.FileMd5, l.FileName)).ToList();

		/// <summary>
		/// Saves statement lines given as (file MD5, line) pairs.
		/// </summary>
		public void SaveBankRecoLines(List<KeyValuePair<string, string>> lines)
		{
			foreach (var line in lines)
				add(new StoredLog { Kind = AILogInfoDTO.BANK_RECO_LINE_TYPE, FileMd5 = line.Key, FileName = line.Value, ScanDateTime = DateTime.Now });
		}

		/// <summary>
		/// Deletes the saved lines with these texts.
		/// </summary>
		public void DeleteBankRecoLines(List<string> phrases)
		{
			var set = new HashSet<string>(phrases ?? new List<string>());
			oDbcontext.ConfigSet.RemoveRange(all(AILogInfoDTO.BANK_RECO_LINE_TYPE).Where(x => set.Contains(x.log.FileName)).Select(x => x.row).ToList());
			oDbcontext.SaveChanges();
		}
	}
}
