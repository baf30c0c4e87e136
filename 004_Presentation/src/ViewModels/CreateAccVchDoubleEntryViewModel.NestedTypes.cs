/*
 * Declares types nested in the double-entry voucher view model: a public set of actions to take
 * after saving, a private row pairing a label with a numeric delta and a flag, and a private
 * marker for which TDS step is pending.
 */
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.OCR;
using Controller.Services;
using CrossCutting;
using Presentation.Services;
using Presentation.ViewModels.Reports;
using Presentation.Views;
using Presentation.Views.Reports;


namespace Presentation.ViewModels
{
	public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {

        public enum AfterSaveActionType
        {

            PrintDocument,

            PrintAccVch,

            Email,

            SMS
        }

        /// <summary>
        /// As a struct, each row is copied on assignment.
        /// </summary>
        private struct SavePerfRow
        {

            public string Label;

            public long Delta;

            public bool User;
        }

        /// <summary>
        /// None is the default value, so an unset field of this type reads as None.
        /// </summary>
        private enum TDSPendingContext
        {

            None,

            Case2_AccountCommit,

            Case3_Advance,

            Case3_ExpenseAfterParty
        }
    }
}
