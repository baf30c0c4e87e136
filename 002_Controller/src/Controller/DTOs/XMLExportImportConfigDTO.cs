/*
 * Declares the private state of the partial XMLExportImportConfigDTO: text and numeric options, a
 * run of bool switches, period dates, and two detail lists, one of VchDet2ExportDTO and one of
 * MastDet2ExportDTO.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class XMLExportImportConfigDTO
    {
        private string _avdTaxId;
        private int _bookPrefix;
        private double _brokerageAmt;
        private bool _chkSummIssRcpt;
        private int _cmpBook;
        /// <summary>
        /// _coFrDate, _coTDt and _paymentTo start at DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _coFrDate;
        private DateTime _coTDt;
        private bool _eAAcB;
        private bool _eABO;
        private bool _eBACo;
        private bool _eBAsm;
        private bool _eBCo;
        private bool _eDAeP;
        private bool _eDC;
        private int _fiscOption;
        private int _hSummCaseAMstDet;
        private int _hSummCaseBMstDet;
        private int _hSummCaseCMstDet;
        /// <summary>
        /// Both lists start null, not empty.
        /// </summary>
        private List<VchDet2ExportDTO> _lstVchDet2XML;
        private List<MastDet2ExportDTO> _lstXMLMastDet2;
        private int _mAMRpt;
        private int _mPortRef;
        private bool _mRepOpt;
        private DateTime _paymentTo;
    }
}
