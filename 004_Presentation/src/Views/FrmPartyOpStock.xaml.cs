/*
 * Builds a page with a view model that holds a party name and a grid of ten numbered rows, each
 * with item, quantity and amount columns. The parameterless constructor creates the view model,
 * sets it as DataContext and then builds the grid. The party-name overload chains to that
 * constructor first, so vm already exists when PartyName is assigned.
 */
using Controller;
using Controller.DTOs;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Presentation.Views
{
	public partial class FrmPartyOpStock : Page
	{
		private FrmPartyOpStockViewModel vm;
		
		public FrmPartyOpStock()
		{
			InitializeComponent();
			vm = new FrmPartyOpStockViewModel();
			DataContext = vm;
			SetupItemsGrid();
		}

		public FrmPartyOpStock(string partyName) : this()
		{
			vm.PartyName = partyName;
		}

		/// <summary>
		/// The "#" column is defined in the list but left out of LoadColumns by GetRange(1, Count -
		/// 1); it is set up on its own through SetColumnHeader and SetColumnWidth.
		/// </summary>
		private void SetupItemsGrid()
		{
			// Configure grid
			grdItems.FixedCols = 1;
			grdItems.GridWidth = 800;
			grdItems.GridHeight = 400;
			
			// Define columns
			List<GridColDef> columns = new List<GridColDef>()
			{
				new GridColDef() { Name = "#", Width = 60 },
				new GridColDef() { Name = "Item", Width = 350, EditorType = "QuaraNex", Hint = "Enter Item Name", HasList = true, BoxType = Presentation.Controls.QuaraNex.InputBoxType.Masters, MasterType = Controller.Constants.MasterConstants.ITEM_MAST, RecType = Controller.Constants.MasterConstants.H1_ITEM, MaxChar = 100, ShowAllMasters = false, ShowListAtStartup = true },
				new GridColDef() { Name = "Qty (Main Unit)", Width = 150, Hint = "Enter Quantity", HasList = false, BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric },
				new GridColDef() { Name = "Amount", Width = 150, Hint = "Enter Amount", HasList = false, BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric }
			};
			
			// Add rows
			grdItems.AddRows(10);
			
			// Load columns (excluding # column)
			grdItems.LoadColumns(columns.GetRange(1, columns.Count - 1));
			
			// Set header and width for # column
			grdItems.SetColumnHeader(0, "#");
			grdItems.SetColumnWidth(0, 60);
			
			// Populate row numbers
			for (int i = 0; i < 10; i++)
			{
				// Row labels start at 1: row 0 shows "1" and row 9 shows "10". The loop bound of
				// 10 matches AddRows(10), so the two must change together.
				grdItems.SetGridText(i, 0, (i + 1).ToString());
			}
			
			// Assign editors
			List<QuaraNex> editors = new List<QuaraNex>()
			{
				new QuaraNex() { Hint = "Enter Item Name" },
				new QuaraNex() { Hint = "Enter Quantity" },
				new QuaraNex() { Hint = "Enter Amount" }
			};
			// The three editors follow the order of the three loaded columns: item, quantity,
			// amount.
			grdItems.AssignEditors(editors);
		}
	}
}
