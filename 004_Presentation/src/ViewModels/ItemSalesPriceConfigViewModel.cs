/*
 * Holds the choices of a dialog that configures how an item's sale price is worked out, for a WPF
 * view to bind to. Each option list is a fixed ObservableCollection of strings. Each matching
 * Selected property, plus Value and NearestRounding, holds a free string and raises
 * PropertyChanged on every set. SaveCommand reads all six current values and shows them in a
 * message box. CloseCommand only raises RequestClose so the hosting window can close itself.
 */
using Presentation.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class ItemSalesPriceConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Sets the title through its property so any bound view is notified; both commands ignore
        /// their parameter.
        /// </summary>
        public ItemSalesPriceConfigViewModel()
        {
            TitleText = "Item Sale Price config";
            SaveCommand = new RelayCommand(_ => Save());
            CloseCommand = new RelayCommand(_ => RequestClose?.Invoke());
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by CloseCommand; the null-conditional call means nothing happens when no window
        /// has subscribed.
        /// </summary>
        public event Action RequestClose;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private string _TitleText;
        public string TitleText
        {
            get => _TitleText;
            // Raises the change on every assignment, even when the new text equals the old one.
            set { _TitleText = value; OnPropertyChanged("TitleText"); }
        }

        /// <summary>
        /// Fixed at construction; the property has no setter, so a view can only bind this same
        /// collection instance.
        /// </summary>
        public ObservableCollection<string> SalePriceCalculationOptions { get; } =
            new ObservableCollection<string>
            {
                "On Cost", "On MRP", "Flat", "Markup %"
            };

        private string _selectedSalePriceCalculation;
        public string SelectedSalePriceCalculation
        {
            get => _selectedSalePriceCalculation;
            set { _selectedSalePriceCalculation = value; OnPropertyChanged(nameof(SelectedSalePriceCalculation)); }
        }
        public ObservableCollection<string> CalculationBasisOptions { get; } =
            new ObservableCollection<string>
            {
                "Percentage", "Amount", "Margin"
            };

        private string _selectedCalculationBasis;
        public string SelectedCalculationBasis
        {
            get => _selectedCalculationBasis;
            set { _selectedCalculationBasis = value; OnPropertyChanged(nameof(SelectedCalculationBasis)); }
        }
        /// <summary>
        /// Kept as text rather than a number, so nothing here checks that it parses.
        /// </summary>
        private string _value;

        public string Value
        {
            get => _value;
            set { _value = value; OnPropertyChanged(nameof(Value)); }
        }

        public ObservableCollection<string> RoundingOffOptions { get; } =
            new ObservableCollection<string>
            {
                "No Rounding", "Round Up", "Round Down", "Round Nearest"
            };

        private string _selectedRoundingOff;
        public string SelectedRoundingOff
        {
            get => _selectedRoundingOff;
            set { _selectedRoundingOff = value; OnPropertyChanged(nameof(SelectedRoundingOff)); }
        }

        private string _nearestRounding;
        public string NearestRounding
        {
            get => _nearestRounding;
            set { _nearestRounding = value; OnPropertyChanged(nameof(NearestRounding)); }
        }
        public ObservableCollection<string> PurchasePriceBasisOptions { get; } =
            new ObservableCollection<string>
            {
                "Last Purchase Price", "Average Purchase Price", "Standard Cost"
            };

        private string _selectedPurchasePriceBasis;
        public string SelectedPurchasePriceBasis
        {
            get => _selectedPurchasePriceBasis;
            set { _selectedPurchasePriceBasis = value; OnPropertyChanged(nameof(SelectedPurchasePriceBasis)); }
        }
        public ICommand SaveCommand { get; }
        public ICommand CloseCommand { get; }


        /// <summary>
        /// Builds one multi-line summary from the current fields; any property never set is null
        /// and shows as empty after its label, since string interpolation writes null as nothing.
        /// </summary>
        private void Save()
        {
            MessageBox.Show(
                $"Sale Price Calculation : {SelectedSalePriceCalculation}\n" +
                $"Calculation Basis      : {SelectedCalculationBasis}\n" +
                $"Value                  : {Value}\n" +
                $"Rounding Off           : {SelectedRoundingOff}\n" +
                $"Nearest Rounding       : {NearestRounding}\n" +
                $"Purchase Price Basis   : {SelectedPurchasePriceBasis}",
                "Item Sales Price Config Saved",
                MessageBoxButton.OK,
                MessageBoxImage.Information
            );
        }
    }
}
