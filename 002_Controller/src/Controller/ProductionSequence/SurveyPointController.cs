/*
 * Loads survey points and their measurements from SQL Server into DataTables for callers. Each
 * method builds a SqlDataAdapter on the shared AppData connection string, names a database object,
 * binds any parameters and fills a new table, which it returns even when no rows come back.
 */
using Controller.Authentication;
using CrossCutting;
using Domain.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Controller.ProductionSequence
{
    public class SurveyPointController
    {
        public DataTable List()
        {
            DataTable dtPointList = new DataTable();
            SqlDataAdapter sqlDa = new SqlDataAdapter("PointView", AppData.ConnectionString);
            // Fill opens and closes the connection itself, so no explicit Open is needed.
            sqlDa.Fill(dtPointList);
            return dtPointList;
        }

        public DataTable SearchMeasurementList(int id, DateTime fromDate, DateTime toDate)
        {
            DataTable dt = new DataTable();
            SqlDataAdapter sqlDa = new SqlDataAdapter("SearchSurveyMeasurement", AppData.ConnectionString);
            // Marks the name as a stored procedure so the three parameters below are passed to it
            // by name.
            sqlDa.SelectCommand.CommandType = CommandType.StoredProcedure;
            sqlDa.SelectCommand.Parameters.AddWithValue("@PointId", id);
            sqlDa.SelectCommand.Parameters.AddWithValue("@FromDate", fromDate);
            sqlDa.SelectCommand.Parameters.AddWithValue("@ToDate", toDate);
            sqlDa.Fill(dt);
            return dt;
        }

        public DataTable GetMeasurement(int id)
        {
            DataTable dt = new DataTable();
            SqlDataAdapter sqlDa = new SqlDataAdapter("SurveyMeasurementView", AppData.ConnectionString);
            sqlDa.SelectCommand.CommandType = CommandType.StoredProcedure;
            sqlDa.SelectCommand.Parameters.AddWithValue("@MeasurementId", id);
            sqlDa.Fill(dt);
            return dt;
        }
    }


}
