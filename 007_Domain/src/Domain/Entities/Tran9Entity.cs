/*
 * Holds one commission record: number, type, creditor, date, remarks, year reference and amount.
 */
using System;

namespace Domain.Entities
{
    public class Tran9Entity
    {
        private int YYYYCCCCCCRRRRRRRRRR;
        private int NEWSYR;
        private int COMMISSIONNO;
        private short COMMISSIONTYPE;
        private short CREDITOR;
        private DateTime COMMISSIONDATE;
        private string REMARKS;
        private int COMMISYRREF;
        private double COMMISSIONAMT;
    }
}
