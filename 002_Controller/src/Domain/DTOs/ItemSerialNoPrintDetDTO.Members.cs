using System;
using System.Collections.Generic;

namespace Domain.DTOs
{
    /// <summary>
    /// The ItemSerialNoPrintDetDTO members the program reads and sets.
    /// </summary>
    public partial class ItemSerialNoPrintDetDTO
    {
        public int AmountChar { get; set; }
        public bool AmountReq { get; set; }
        public bool BCNReq { get; set; }
        public int BCNWidth { get; set; }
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
        public int Param1Char { get; set; }
        public bool Param1Req { get; set; }
        public int Param2Char { get; set; }
        public bool Param2Req { get; set; }
        public int Param3Char { get; set; }
        public bool Param3Req { get; set; }
        public int Param4Char { get; set; }
        public bool Param4Req { get; set; }
        public int Param5Char { get; set; }
        public bool Param5Req { get; set; }
        public int ParamAlias1Char { get; set; }
        public bool ParamAlias1Req { get; set; }
        public int ParamAlias2Char { get; set; }
        public bool ParamAlias2Req { get; set; }
        public int ParamAlias3Char { get; set; }
        public bool ParamAlias3Req { get; set; }
        public int ParamAlias4Char { get; set; }
        public bool ParamAlias4Req { get; set; }
        public int ParamAlias5Char { get; set; }
        public bool ParamAlias5Req { get; set; }
        public int PriceChar { get; set; }
        public bool PriceReq { get; set; }
        public int SNAltQtyChar { get; set; }
        public bool SNAltQtyReq { get; set; }
        public int SNDescChar { get; set; }
        public bool SNDescReq { get; set; }
        public int SNMRPChar { get; set; }
        public bool SNMRPReq { get; set; }
        public bool SNSPReq { get; set; }
        public int SNSalesPriceChar { get; set; }
        public bool SNWarrDateReq { get; set; }
        public int SNWarrMonChar { get; set; }
        public bool SNWarrMonReq { get; set; }
    }
}
