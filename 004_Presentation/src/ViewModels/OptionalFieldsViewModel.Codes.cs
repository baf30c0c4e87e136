using Controller.Constants;

namespace Presentation.ViewModels
{
    // Codes the optional-fields screen names, from the master constants.
    public partial class OptionalFieldsViewModel
    {
        /// <summary>Company date type (CompSettings.DateType): 2 = Bikram Sambat (Nepali) dates, as
        /// FrmCarryPendingBankEntries and SaveGSTR2A test it.</summary>
        private enum DateType
        {
            Nepali = 2,
        }

        /// <summary>
        /// Parent master kinds whose "pure master" optional fields (a text field with its own master
        /// list, VchSubDetails 2) get a master type and browse record type of their own: field n of a
        /// kind is that kind's OfText base + n-1 (master type) and OfRecName base + n-1 (help record
        /// type), as MasterFormHelper.getOFRecType pairs them (OF1_ACC_MAST 251 with H1_OF1_ACCMAST 351).
        /// Of the kinds below the master constants keep such ranges for accounts, items, material
        /// centres and cost centres (the kinds whose pages open this popup); account groups and
        /// brokers have none, and there are no fin-table, other-master or exchange masters here, so
        /// those kinds carry negative codes that no master type matches.
        /// </summary>
        private enum EntMastType
        {
            MastAccountGroup = MasterConstants.AGRP_MAST,
            MastAccount = MasterConstants.ACC_MAST,
            MastBroker = MasterConstants.BROKER_MAST,
            MastFinTable = -1,
            MastOtherMaster = -2,
            MastExchange = -3,
            MastItem = MasterConstants.ITEM_MAST,
            MastMC = MasterConstants.MC_MAST,
            MastCC = MasterConstants.CC_MAST,
            /// <summary>No optional-field master range: stays negative for every field number (1..20).</summary>
            NoOFRange = -1000,

            PureMastAccountOfText = MasterConstants.OF1_ACC_MAST,
            PureMastAccountOfRecName = MasterConstants.H1_OF1_ACCMAST,
            PureMastItemOfText = MasterConstants.OF1_ITEM_MAST, PureMastItemOfRecName = MasterConstants.H1_OF1_ITEMMAST,
            PureMastMCOfText = MasterConstants.OF1_MC_MAST, PureMastMCOfRecName = MasterConstants.H1_OF1_MCMAST,
            PureMastCCOfText = MasterConstants.OF1_CC_MAST, PureMastCCOfRecName = MasterConstants.H1_OF1_CCMAST,
            PureMastAccountGroupOfText = NoOFRange, PureMastAccountGroupOfRecName = NoOFRange,
            PureMastBrokOfText = NoOFRange, PureMastBrokOfRecName = NoOFRange,
            PureMastFinTableOfText = NoOFRange, PureMastFinTableOfRecName = NoOFRange,
            PureMastOtherMasterOfText = NoOFRange, PureMastOtherMasterOfRecName = NoOFRange,
            PureMastExchOfText = NoOFRange, PureMastExchOfRecName = NoOFRange,
        }
    }
}
