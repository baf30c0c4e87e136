/*
 * Declares the private state of the partial XmlMastersExportInfoDTO: a run of bool switches, an
 * as-on date, a from–to date pair, a list of XmlMastDetDTO entries and a long-to-double map.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class XmlMastersExportInfoDTO
    {
        private string _avdVendorID;
        private bool _EM;
        private bool _EmpM;
        /// <summary>
        /// Holds at most one double for each long key.
        /// </summary>
        private Dictionary<long, double> _empMapByEmpTyDetId;
        private double _empPer;
        private bool _exportAll;
        private bool _exportSelected;
        private bool _GUSM;
        private bool _IM;
        private bool _includeInactive;
        private bool _LM;
        private bool _MCM;
        private bool _MM;
        private DateTime _mstAsOnDt;
        private List<XmlMastDetDTO> _mstDetLst;

        private DateTime _mstExpFrDt;

        private DateTime _mstExpToDt;
        private bool _PM;

        private bool _SCM;
        private bool _smm;
    }
}
