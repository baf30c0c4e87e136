using System;
using System.Data.Entity;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Misc.Queries;
using Domain;
using Newtonsoft.Json;
namespace Infrastructure.Repositories.EF
{
	public class BankRecoExportRepository : IBankRecoExportRepository
	{
		/// <summary>
		/// Without an initializer this holds default(DateTime), the smallest DateTime value.
		/// </summary>
		private static readonly DateTime MinDate;
		/// <summary>
		/// Batch size of 500.
		/// </summary>
		private const int BatchSize = 500;
		/// <summary>
		/// Mutable public fields; status is a short, so it ranges from -32768 to 32767.
		/// </summary>
		private sealed class BankRecoExportRow
		{
			public int rowNumber;
			public int pageNumber;
			public string description;
			public string reference;
			public DateTime entryDate;
			public short status;
		}
		/// <summary>
		/// All fields are private and no constructor is shown, so nothing outside the class sets
		/// them.
		/// </summary>
		private sealed class BankRecoExportSummary
		{
			private int firstId;
			private int secondId;
			private DateTime startDate;
			private DateTime endDate;
			private double amount;
			private string name;
			private string narration;
			private short type;
			private string code;
		}
	}
}
