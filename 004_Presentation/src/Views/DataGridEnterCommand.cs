/*
 * Lets a DataGrid run a bound ICommand when the Return key is pressed, passing it the row item the
 * user is on. Setting the attached property hooks a PreviewKeyDown handler on the grid, and
 * setting it to null unhooks it. The handler ignores keys coming from inside a Popup and ignores
 * the new-row placeholder. Otherwise it makes sure the item is selected, swallows the key, and
 * runs the command when CanExecute allows it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views
{
    public static class DataGridEnterCommand
    {
        public static readonly DependencyProperty EnterCommandProperty =
            DependencyProperty.RegisterAttached(
                "EnterCommand",
                typeof(ICommand),
                typeof(DataGridEnterCommand),
                new PropertyMetadata(null, OnCommandChanged));

        public static ICommand GetEnterCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(EnterCommandProperty);
        }

        public static void SetEnterCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(EnterCommandProperty, value);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DataGrid dataGrid)
            {
                // Removing the handler before adding it keeps it attached at most once when one
                // command replaces another, and a null value leaves it detached.
                dataGrid.PreviewKeyDown -= OnPreviewKeyDown; // sécurité anti double
                if (e.NewValue != null)
                {
                    dataGrid.PreviewKeyDown += OnPreviewKeyDown;
                }
            }
        }

        // 🔧 On gère la touche Enter au niveau du DataGrid, en mode "preview"
        // pour agir avant le DataGridRow.
        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            // 🔎 Vérifier si l'événement vient d'un popup
            if (e.OriginalSource is DependencyObject originalSource && isInsidePopup(originalSource))
            {
                // Le popup gère Enter : on ne fait rien ici.
                return;
            }

            var grid = sender as DataGrid;
            if (grid == null) return;

            // ✅ Récupère l'item cible (SelectedItem sinon CurrentItem)
            object item = grid.SelectedItem ?? grid.CurrentItem;

            // NewItemPlaceholder is the blank row offered for adding items, so the command never
            // receives it.
            if (item == null || item == CollectionView.NewItemPlaceholder)
                return;

            // ✅ Forcer la sélection (important sous Manual / mode Edit)
            if (grid.SelectedItem == null)
                grid.SelectedItem = item;

            // The key is marked handled before the command is checked, so Return is swallowed even
            // when the command is null or refuses the item.
            e.Handled = true;

            var cmd = GetEnterCommand(grid);
            if (cmd != null && cmd.CanExecute(item))
            {
                cmd.Execute(item);
            }
        }

        private static bool isInsidePopup(DependencyObject child)
        {
            while (child != null)
            {
                if (child is Popup)
                    return true;

                // The logical parent is tried first because content placed in a Popup is linked to
                // it logically. The walk ends when neither tree gives a parent.
                var parent = LogicalTreeHelper.GetParent(child) ?? VisualTreeHelper.GetParent(child);
                child = parent;
            }
            return false;
        }
    }
}
