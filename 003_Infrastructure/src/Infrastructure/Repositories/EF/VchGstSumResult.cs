/*
 * Holds the fields of a voucher GST summary result: whether records exist, their count, and the
 * total addition, deduction, gross and taxable amounts, each nullable.
 */
using System.Transactions;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using static Infrastructure.DBContext.DBGateway;

namespace Infrastructure.Repositories.EF;

public class VchGstSumResult
{

    #region Private Fields

    private bool? _HasRecords;
    private int? _RecordCount;
    private double? _TotalAddition;
    private double? _TotalDeduction;
    private double? _TotalGross;
    private double? _TotalTaxable;

    #endregion Private Fields
}
