/*
 * Answers piezometer requests without any data source: each method returns a newly created empty
 * list or default-constructed measurement, whatever arguments it gets.
 */
using Domain.Entities.Account;
using Domain.Entities;
using Domain.Entities.ProductionSequenceModels;
using NPOI.SS.Formula.Functions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.ProductionSequence
{
    public class PiezometerController
    {
        public List<Piezometer> List()
        {
            return new List<Piezometer>();
        }
        /// <summary>
        /// Ignores id and date range; the result is always empty.
        /// </summary>
        public List<PiezometerMeasurement> SearchMeasurementList(int id, DateTime fromDate, DateTime toDate)
        {
            return new List<PiezometerMeasurement>();
        }

        public PiezometerMeasurement GetMeasurement(int id)
        {
            return new PiezometerMeasurement();
        }
    }
}
