/*
 * Holds one offer or buy-group redemption record as plain data. DONE, VISCOUNT_DONE and DONTCOUNT
 * are short values, so the type does not limit them to 0 and 1.
 */
using System;

namespace Domain.Entities
{
    public class Tran5Entity
    {
        private int YYYYCCCCCCRRRRRRRRRR;
        private int OFFER_NO;
        private int BUYGROUP_NO;
        private short DONE;
        private short VISCOUNT_DONE;
        private DateTime DONE_DATETIME;
        private string DONE_BILLNO;
        private int SRNO;
        private double QTY;
        private double BOGO_DISC_AMT;
        private double COUP_AMT;
        private double BMIX_DISC_AMT;
        private short TYPE;
        private string REDNUMBER;
        private string Redeemed_Offerno;
        private short DONTCOUNT;
    }
}
