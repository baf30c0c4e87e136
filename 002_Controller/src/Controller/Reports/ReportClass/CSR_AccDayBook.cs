using System.Collections.Generic;
using System.Data.OleDb;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Heimdall.DBContext;
using Controller.Services;
using Controller.Helpers;
using Controller.ModelsDBMD;
using Controller.Services.Configuration;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Day book report.
    /// </summary>
    public class CSR_AccDayBook : IScreenReport
    {
        /// <summary>
        /// Running opening and closing totals; "P" marks the previous-period values.
        /// </summary>
        private double totPOpen;
        private double totPClose;
        private double totOpen;
        private double totClose;
        /// <summary>
        /// nextDR and nextCR track the positions of the next debit row and the next credit row.
        /// </summary>
        private int nextDR;
        private int nextCR;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
    }
}
