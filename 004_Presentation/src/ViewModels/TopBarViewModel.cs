/*
 * Holds the state a top bar view binds to: three menu collections, a company list, and flags and a
 * logo image that raise PropertyChanged so the view updates. RefreshUserName and
 * RefreshLicenseInfo rewrite the caption of the first item in LeftMenu or BusySubMenu, so each has
 * an effect only once that collection holds an item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Heimdall.Licensing;
using Presentation.Services;

namespace Presentation.ViewModels
{
public partial class TopBarViewModel : INotifyPropertyChanged, IDisposable
{
    public ObservableCollection<TopBarMenuItemViewModel> LeftMenu { get; set; }
    public ObservableCollection<TopBarMenuItemViewModel> CenterMenu { get; set; }
    public ObservableCollection<TopBarMenuItemViewModel> BusySubMenu { get; set; }
    private CompanyService companyService;
    public List<CompanyInfoDTO> companies { get; set; }
    private readonly Action onLogoutCallback;
    private readonly INavigationService navigationService;
    private bool isPostLogin;

    public event EventHandler<string> FavoriteNavigationRequested;
    public event EventHandler<CompanyInfoDTO> CompanySwitchRequested;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public void RefreshUserName()
    {
        // The first left-menu item carries the current user's name; a null or empty menu, or a
        // null first item, leaves everything unchanged.
        if (LeftMenu != null && LeftMenu.Count > 0 && LeftMenu[0] != null)
        {
            LeftMenu[0].Caption = GlobalVars.currUser;
        }
    }

    public void RefreshLicenseInfo(LicenseCacheDTO cache)
    {
        // Without a sub-menu item or a cache, the caption already shown is kept.
        if (BusySubMenu == null || BusySubMenu.Count == 0 || cache == null)
            return;
        // Release version, serial number and ValidUpto are joined between pipe separators, with
        // the date written as two-digit day, two-digit month and four-digit year.
        BusySubMenu[0].CaptionNormal = "|" + "  Rel " + GlobalVars.productReleaseVersion + "  |" + "  " + "Serial No: " + cache.SerialNo + string.Format("  |  Valid upto {0:dd-MM-yyyy}  | ",cache.ValidUpto);
    }

    public bool IsPostLogin
    {
        get { return isPostLogin; }
        set
        {
            isPostLogin = value;
            OnPropertyChanged(nameof(IsPostLogin));
        }
    }

    private bool _isTopBarEnabled;

    public bool IsTopBarEnabled
    {
        get => _isTopBarEnabled;
        set
        {
            // Notifies only on an actual change, whereas IsPostLogin and LogoSource raise
            // PropertyChanged on every set, even with an equal value.
            if (_isTopBarEnabled != value)
            {
                _isTopBarEnabled = value;
                OnPropertyChanged(nameof(IsTopBarEnabled));
            }
        }
    }



    private ImageSource logoSource;
    public ImageSource LogoSource
    {
        get => logoSource;
        set { logoSource = value; OnPropertyChanged(nameof(LogoSource)); } // ✅ Notify UI
    }



    private bool _logOutInProgress = false;


    public ICommand HomeCommand { get; private set; }

    public event PropertyChangedEventHandler PropertyChanged;


}
}
