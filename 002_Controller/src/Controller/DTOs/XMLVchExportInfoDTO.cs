/*
 * Declares the private state of the partial XMLVchExportInfoDTO: ids and settings, a list of
 * XMLVchDetDTO entries, billed-date limits, bool switches and two delegates.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class XMLVchExportInfoDTO
    {
        private string _avdTaxId;
        private long _cmpId;
        /// <summary>
        /// A Func from string to int, and below it an Action of two ints and a string. Both start
        /// null, so invoking either before it is set throws NullReferenceException.
        /// </summary>
        private Func<string, int> _enterpriseVTypeById;
        private bool _exportSelected;
        private Action<int, int, string> _onInfo;

        private List<XMLVchDetDTO> _lstVchDet;

        private List<long> _lstVchIds;
        private DateTime _maxBilledFrDt;

        private DateTime _maxBilledToDt;
        private int _rjnUsrId;
        private string _strMACAdd;
        private string _strTMName;
        private int _tMDtl;
        private bool _tran;
        private bool _vchAsonDt;
        private bool _vchOnBilledDt;

        private bool _vchOnEntDt;

    }
}
