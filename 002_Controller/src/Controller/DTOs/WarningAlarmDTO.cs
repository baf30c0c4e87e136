/*
 * Declares the private state of the partial WarningAlarmDTO. Most fields are ints whose names end
 * in Base; there are also seven bool switches and two double values. Each field starts at its type
 * default (0, false or 0.0) until set.
 */
namespace Controller.DTOs
{
    public partial class WarningAlarmDTO
    {
        private int _bkBase;
        private int _bkCatBase;
        private int _bkMasBase;
        private int _bkVchBase;
        private int _cEdnOutBase;
        private int _cFMastBase;
        private int _ckBase;

        private int _ckCatBase;

        private int _ckMasBase;

        private int _ckVchBase;
        private int _dcOutBase;
        private int _dcRcvdBase;
        private int _dEntMandBase;
        /// <summary>
        /// _dEntMandBase2 is an int separate from _dEntMandBase, not an alias for it. The same
        /// holds for _dMastDaysBase2 and _dYearMandBase2 beside their unnumbered partners.
        /// </summary>
        private int _dEntMandBase2;
        private int _dgMisMatchBase;
        private int _dgPKeyBase;
        private int _dMastDaysBase;
        private int _dMastDaysBase2;
        private int _dMonthBase;
        private int _dvRefDtBase;
        private int _dYearBase;
        private int _dYearMandBase;
        private int _dYearMandBase2;
        private int _eAlredyUsedBase;
        private int _eAmzCommsionBase;
        private bool _ebmEntMand;
        private bool _ebmEntMandInv;
        private bool _eBmRefInv;
        private bool _ebmVchRef;
        private int _eCC;
        private int _eClvnCost;
        private int _emlSnt;
        private double _eNtAssetValue;
        private bool _eOf;
        private bool _eOInv;
        private bool _eOInvRef;
        private double _scmPers;


    }
}
