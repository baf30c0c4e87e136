using System;
using Domain.Helpers;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Controller.Helpers
{
    public sealed partial class NpoiExcelReader : IDisposable
    {
        /// <summary>
        /// Workbook, sheet, evaluator and formatter are nullable and stay null until a workbook is
        /// opened.
        /// </summary>
        private IWorkbook? _wb;
        private ISheet? _sheet;
        private IFormulaEvaluator? _eval;
        private DataFormatter? _fmt;
        /// <summary>
        /// Marks that disposal has run, so a second Dispose can be told apart.
        /// </summary>
        private bool _disposed;
    }
}
