using Controller.Interfaces;
using Domain;
using Domain.Constants;
using Domain.Enums;
using Domain.Extensions;
using System.Dynamic;
using System;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF.Helpers;
using Domain.ViewModels;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Holds untyped working objects for the current transaction and local master, shared by every
    /// method of the instance.
    /// </summary>
    public class BSMastRepository : IBSMastRepository
    {
        private object oTrans = null;
        private object oLocalClsMast = null;

        private readonly IMasterDbContext oDbcontext;

        public BSMastRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static short bsType => Controller.Constants.MasterConstants.BS_MAST;

        /// <summary>
        /// A bill sundry keeps its nature in Option1, its type (additive or subtractive) in Option2
        /// and its "MRP over and above" option in Flag1.
        /// </summary>
        private static int natureOf(Master1Entity m) => m?.Option1 ?? 0;

        /// <summary>
        /// Config.RecType of a bill sundry's whole BSMastDTO as the bill sundry screen saved it (Code = the
        /// bill sundry code, Value = JSON): the Dto member of the record JSON the service passes.
        /// </summary>
        public const short RECTYPE_BS_DTO = 187;

        private void keepDto(int code, string recordJson)
        {
            string dto = (string)Newtonsoft.Json.Linq.JObject.Parse(recordJson)["Dto"];
            if (string.IsNullOrEmpty(dto)) return;
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BS_DTO && c.Code == code);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BS_DTO, Code = code, Value = dto });
            else row.Value = dto;
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// items is the JSON of the new bill sundry's Master1Entity record (with its whole BSMastDTO as Dto).
        /// </summary>
        public bool createBSMast(string items, ref string msg)
        {
            Master1Entity record = string.IsNullOrWhiteSpace(items) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(items);
            var bs = ShortMasterStore.Create(oDbcontext, bsType, record?.Name, ref msg, m => ShortMasterStore.ApplyJson(m, items));
            if (bs == null) return false;
            keepDto(bs.Code, items);
            return true;
        }

        /// <summary>
        /// filldata is the JSON of the bill sundry's record (found by its Code, else by Name);
        /// fieldnames names the columns to take from it.
        /// </summary>
        public bool modifyBSMast(string filldata, string fieldnames, ref string msg)
        {
            if (string.IsNullOrWhiteSpace(filldata))
            {
                msg = "No bill sundry data.";
                return false;
            }
            var record = Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(filldata);
            var bs = ShortMasterStore.FindByCode(oDbcontext, bsType, record.Code) ?? ShortMasterStore.FindByName(oDbcontext, bsType, record.Name);
            if (bs == null)
            {
                msg = "Bill sundry not found.";
                return false;
            }
            string newName = ShortMasterStore.NameAfterApply(bs, filldata, fieldnames);
            bool clash = ShortMasterStore.NameUsedByOther(oDbcontext, bsType, newName, bs.Code);
            if (string.IsNullOrWhiteSpace(newName) || clash)
            {
                msg = string.IsNullOrWhiteSpace(newName) ? "Name cannot be blank." : "'" + newName + "' already exists.";
                return false;
            }
            ShortMasterStore.ApplyJson(bs, filldata, fieldnames);
            bs.ModifiedOn = DateTime.Now;
            Help1Store.Keep(oDbcontext, bs);
            oDbcontext.SaveChanges();
            keepDto(bs.Code, filldata);
            return true;
        }

        public bool createBSMast(Master1Entity masterObj)
        {
            string msg = null;
            return masterObj != null && ShortMasterStore.Create(oDbcontext, bsType, masterObj.Name, ref msg,
                m => ShortMasterStore.ApplyJson(m, Newtonsoft.Json.JsonConvert.SerializeObject(masterObj))) != null;
        }

        public string getBSMastByName(string strName) => ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, bsType, strName));

        /// <summary>
        /// The bill sundry as the BSMastDTO the screen saved, with its Master1 row's code, name, alias,
        /// print name, nature (Option1), type (Option2: additive or subtractive) and "MRP over and above"
        /// (Flag1).
        /// </summary>
        public Controller.DTOs.BSMastDTO getBSMastDTOByName(string name)
        {
            var bs = ShortMasterStore.FindByName(oDbcontext, bsType, name);
            if (bs == null) return null;
            string json = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BS_DTO && c.Code == bs.Code).Select(c => c.Value).FirstOrDefault();
            var dto = string.IsNullOrEmpty(json) ? new Controller.DTOs.BSMastDTO() : Newtonsoft.Json.JsonConvert.DeserializeObject<Controller.DTOs.BSMastDTO>(json);
            dto.tmpCode = bs.Code;
            dto.Name = bs.Name;
            dto.Alias = bs.Alias;
            dto.PrintName = bs.PrintName;
            dto.BSNatureInt = natureOf(bs);
            dto.Type = bs.Option2 ?? 0;
            dto.MRPOverNAbove = bs.Flag1 == true;
            return dto;
        }

        public int getBSNatureByName(string strName) => natureOf(ShortMasterStore.FindByName(oDbcontext, bsType, strName));

        public bool getMRPOverNAboveByName(string strName) => ShortMasterStore.FindByName(oDbcontext, bsType, strName)?.Flag1 == true;

        public void setMRPOverNAboveByName(string strName, bool MRPAboveOver)
        {
            var bs = ShortMasterStore.FindByName(oDbcontext, bsType, strName);
            if (bs == null) return;
            bs.Flag1 = MRPAboveOver;
            bs.ModifiedOn = DateTime.Now;
            Help1Store.Keep(oDbcontext, bs);
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The first bill sundry (lowest code) of the nature; ("", 0) when there is none.
        /// </summary>
        public (string bsName, long bsCode) getBSNameByNature(int nature)
        {
            var bs = oDbcontext.Master1Set.Where(m => m.MasterType == bsType && m.Option1 == nature).OrderBy(m => m.Code).FirstOrDefault();
            return bs == null ? ("", 0L) : (bs.Name, (long)bs.Code);
        }
    }
}
