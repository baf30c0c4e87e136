/*
 * Holds per-item figures for one voucher tax summary row as plain mutable values, with no logic or
 * validation in any setter; each public property reads and writes only its own private field.
 */
namespace Domain.DTOs
{
    public class VchVatSumItemWiseData
    {
        private double _basentrywise;
        public double basentrywise { get { return _basentrywise; } set { _basentrywise = value; } }
        private double _taxentryonbasitem;
        public double taxentryonbasitem { get { return _taxentryonbasitem; } set { _taxentryonbasitem = value; } }
        private double _taxamt;
        public double taxamt { get { return _taxamt; } set { _taxamt = value; } }
        private double _neteffectofextaxitemwise;
        public double neteffectofextaxitemwise { get { return _neteffectofextaxitemwise; } set { _neteffectofextaxitemwise = value; } }
        private double _fronttaxaltmillingamt;
        public double fronttaxaltmillingamt { get { return _fronttaxaltmillingamt; } set { _fronttaxaltmillingamt = value; } }
        private double _fronttaxrebntmillingamt;
        public double fronttaxrebntmillingamt { get { return _fronttaxrebntmillingamt; } set { _fronttaxrebntmillingamt = value; } }
        private int _slno;
        public int slno { get { return _slno; } set { _slno = value; } }
        /// <summary>
        /// A new instance has every amount at 0, slno at 0 and sign false; nothing in this class
        /// applies sign to any amount, so callers decide how it combines with the figures.
        /// </summary>
        private bool _sign;
        public bool sign { get { return _sign; } set { _sign = value; } }
    }
}
