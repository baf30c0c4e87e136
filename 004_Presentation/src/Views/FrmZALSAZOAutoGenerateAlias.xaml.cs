/*
 * Sets up the alias auto-generation page. The constructor themes the page and its two popup cards,
 * makes a new view model the data context and only then configures the input boxes, because that
 * setup reads the view model's lists. Item type and item group become boxes tied to list boxes
 * bound to those lists and shown at startup. Prefix and suffix are limited to three characters,
 * and the starting number to four.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class FrmZALSAZOAutoGenerateAlias : Page
    {
        private FrmZALSAZOAutoGenerateAliasViewModel _viewModel;

        public FrmZALSAZOAutoGenerateAlias()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupItemTypeCard);
            ThemeManager.Attach(PopupItemGroupCard);

            _viewModel = new FrmZALSAZOAutoGenerateAliasViewModel();
            this.DataContext = _viewModel;

            initializeControls();
        }

        private void initializeControls()
        {
            // Item Type
            LstItemType.Visibility = Visibility.Visible;
            // WPF throws if ItemsSource is set while Items still holds entries, so the list is
            // emptied before binding.
            LstItemType.Items.Clear();
            TxtItemType.BoxType = 4;
            TxtItemType.MaxChar = 40;
            TxtItemType.MaxElmt = 5;
            LstItemType.ItemsSource = _viewModel.ItemTypeList;
            // Called after ItemsSource is assigned so the box is joined to the list already bound
            // to the view model's item types.
            TxtItemType.UpdateListBox(LstItemType);
            TxtItemType.ShowListAtStartup = true;

            // Item Group
            LstItemGroup.Visibility = Visibility.Visible;
            LstItemGroup.Items.Clear();
            TxtItemGroup.BoxType = 4;
            TxtItemGroup.MaxChar = 40;
            // Item group allows 100 elements where item type allows 5; the other settings match.
            TxtItemGroup.MaxElmt = 100;
            LstItemGroup.ItemsSource = _viewModel.ItemGroupList;
            TxtItemGroup.UpdateListBox(LstItemGroup);
            TxtItemGroup.ShowListAtStartup = true;

            // Prefix
            TxtPrefix.BoxType = 0;
            TxtPrefix.MaxChar = 3;

            // Suffix
            TxtSuffix.BoxType = 0;
            TxtSuffix.MaxChar = 3;

            // Starting Number
            TxtStartingNumber.BoxType = 1;
            TxtStartingNumber.MaxChar = 4;
        }
    }
}
