using System;
using System.Collections.Generic;

namespace Domain.DTOs
{
    /// <summary>
    /// The ItemSerialNoPrintDetDTO members the program reads and sets.
    /// </summary>
    public partial class ItemSerialNoPrintDetDTO
    {
        public object AmountChar { get; set; }
        public bool AmountReq { get; set; }
        public bool BCNReq { get; set; }
        public object BCNWidth { get; set; }
        public bool ConcatenateParamNameAlso { get; set; }
        public int DueDateChar { get; set; }
        public bool DueDateReq { get; set; }
        public int ItemSNChar { get; set; }
        public bool ItemSNReq { get; set; }
        public int MainQtyChar { get; set; }
        public bool MainQtyReq { get; set; }
        public int MfgDateChar { get; set; }
        public bool MfgDateReq { get; set; }
        public int OptionType { get; set; }
        public object Param1Char { get; set; }
        public bool Param1Req { get; set; }
        public object Param2Char { get; set; }
        public bool Param2Req { get; set; }
        public object Param3Char { get; set; }
        public bool Param3Req { get; set; }
        public object Param4Char { get; set; }
        public bool Param4Req { get; set; }
        public object Param5Char { get; set; }
        public bool Param5Req { get; set; }
        public string ParamAlias1Char { get; set; }
        public bool ParamAlias1Req { get; set; }
        public string ParamAlias2Char { get; set; }
        public bool ParamAlias2Req { get; set; }
        public string ParamAlias3Char { get; set; }
        public bool ParamAlias3Req { get; set; }
        public string ParamAlias4Char { get; set; }
        public bool ParamAlias4Req { get; set; }
        public string ParamAlias5Char { get; set; }
        public bool ParamAlias5Req { get; set; }
        public object PriceChar { get; set; }
        public bool PriceReq { get; set; }
        public int SNAltQtyChar { get; set; }
        public bool SNAltQtyReq { get; set; }
        public string SNDescChar { get; set; }
        public string SNDescReq { get; set; }
        public object SNMRPChar { get; set; }
        public bool SNMRPReq { get; set; }
        public bool SNSPReq { get; set; }
        public object SNSalesPriceChar { get; set; }
        public bool SNWarrDateReq { get; set; }
        public object SNWarrMonChar { get; set; }
        public bool SNWarrMonReq { get; set; }
    }
}
