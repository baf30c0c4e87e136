/*
 * Code-behind for the e-way bill details page. It builds its view model for the given bill type,
 * binds it, and goes back one page when the view model raises RequestClose. It also sets both date
 * boxes to date entry with a 10-character limit.
 */
using Presentation.Services;
using Presentation.ViewModels;

using System.Windows;
using System;
using System.Windows.Controls;
using Controller.Enum;

namespace Presentation.Views;

/// <summary>
/// Interaction logic for frmEWayBillDetails.xaml
/// </summary>
public partial class frmEWayBillDetails : Page
{

    public frmEWayBillDetailsViewModel vm { get; set; }
    public frmEWayBillDetails(EWayBillType billType)
    {
        InitializeComponent();
        ThemeManager.Attach(this);

        vm = new frmEWayBillDetailsViewModel(billType);
        DataContext = vm;
        vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        // Initialize controls
        initializeControls();


    }

    private void initializeControls()
    {
        // QuaraNex controls for date entry
        txtStartDate.BoxType = CrossCutting.Enum.enmBoxType.Date;
        txtStartDate.MaxChar = 10;

        txtEndDate.BoxType = CrossCutting.Enum.enmBoxType.Date;
        txtEndDate.MaxChar = 10;
    }
}
