/*
 * Edits the titles of item description lines in one of two layouts chosen by the constructor's
 * mode. Mode 2 shows up to 20 titles in a left and a right grid of 10 rows each; other modes show
 * one grid of 10 rows with a title and a width per line. Cell edits go straight into the view
 * model through text-changed handlers. The count fields decide which rows can be edited. Saving,
 * by command or F2, first copies every grid cell into the view model's 1-based title and width
 * arrays, then validates, fills a VchConfigDTO and raises the view model's result, save and close
 * events in that order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using Common = Controller.Helpers.CommonFnc;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class Config_ItemDesc : Page
    {
        /// <summary>
        /// Chooses the layout and the save path: value 2 builds the two title grids, any other
        /// value builds the serial grid, and F2 runs the serial save only when the value is 1.
        /// </summary>
        public int configMode;
        private Config_ItemDescViewModel _viewModel;
        private const int LinesPerGrid = 10;
        /// <summary>
        /// Column 0 of every grid holds the fixed "L n" label. Column 1 is the title, and column 2
        /// is the width in the serial grid.
        /// </summary>
        private const int TitleCol = 1;
        /// <summary>
        /// ContextIdle lets the grid finish its own cursor movement and pending input before the
        /// queued focus changes run.
        /// </summary>
        private const System.Windows.Threading.DispatcherPriority AfterGridMove = System.Windows.Threading.DispatcherPriority.ContextIdle;

        /// <summary>
        /// Count fields accept two characters, so up to 99 can be typed. Their real bounds are left
        /// to the view model validators wired in the constructor.
        /// </summary>
        private void initializeControls()
        {
            TxtItemDescCount.BoxType = 1;
            TxtItemDescCount.MaxChar = 2;
            TxtSerialDescCount.BoxType = 1;
            TxtSerialDescCount.MaxChar = 2;
            TxtSizingFromLine.BoxType = 1;
            TxtSizingFromLine.MaxChar = 2;
            TxtSizingToLine.BoxType = 1;
            TxtSizingToLine.MaxChar = 2;
            TxtFormula.BoxType = 0;
            TxtFormula.MaxChar = 80;

            // Only mode 2 gets the split title grids; every other mode gets the single serial
            // grid.
            if (configMode == 2)
            {
                initializeItemDescLeftGrid();
                initializeItemDescRightGrid();
            }
            else
            {
                initializeSerialDescGrid();
            }
        }

        private void initializeItemDescLeftGrid()
        {
            GridItemDescLeft.FixedCols = 1;
            GridItemDescLeft.GridWidth = 350;
            GridItemDescLeft.GridHeight = 300;

            // The "#" definition is skipped by GetRange(1, …), so only the title column is loaded
            // here. Column 0 is set up by the header and width calls after it.
            var colDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 60 },
                new GridColDef { Name = "Titles", Width = 250, EditorType = "QuaraNex", Hint = "Enter Title", HasList = false, BoxType = 0, MaxChar = 30 }
            };
            GridItemDescLeft.AddRows(LinesPerGrid);
            GridItemDescLeft.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));
            GridItemDescLeft.SetColumnHeader(0, "#");
            GridItemDescLeft.SetColumnWidth(0, 60);

            // Labels rows "L 1" to "L 10" and copies titles only where DescriptionLines already
            // has an entry, leaving the other title cells as the grid made them.
            for (int i = 0; i < LinesPerGrid; i++)
            {
                GridItemDescLeft.SetGridText(i, 0, $"L {i + 1}");
                if (_viewModel != null && i < _viewModel.DescriptionLines.Count)
                    GridItemDescLeft.SetGridText(i, TitleCol, _viewModel.DescriptionLines[i].Title);
            }

            // One editor per loaded column, matched to the single title column.
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Title", BorderThickness = new Thickness(0), Padding = new Thickness(2) }
            };
            GridItemDescLeft.AssignEditors(editors);
            GridItemDescLeft.MyGridTextChanged += GridItemDescLeft_MyGridTextChanged;
            GridItemDescLeft.MyCanEditCol += GridItemDescLeft_MyCanEditCol;
            GridItemDescLeft.MyColEntryDone += (s, e) => advanceAfterDescLine(e.p_Row + 1);
        }

        private void advanceAfterDescLine(int lineNo)
        {
            int count = 0;
            if (_viewModel != null)
                int.TryParse(_viewModel.ItemDescCount, out count);
            if (count <= 0)
                return;

            Action nextStep;
            if (lineNo == LinesPerGrid && count > LinesPerGrid)
                nextStep = () => GridItemDescRight.PositionCursorOnCell(0, TitleCol);
            else if (lineNo == count)
                nextStep = () => finishOnSaveButton(lineNo);
            else
                return;

            // Queued instead of run at once, so it acts after the grid's own handling of the
            // finished entry.
            Dispatcher.BeginInvoke(nextStep, AfterGridMove);
        }

        private void finishOnSaveButton(int lineNo)
        {
            BusyGrid grid = lineNo <= LinesPerGrid ? GridItemDescLeft : GridItemDescRight;
            int row = lineNo <= LinesPerGrid ? lineNo - 1 : lineNo - LinesPerGrid - 1;
            grid.PositionCursorOnCell(row, TitleCol);
            Dispatcher.BeginInvoke(new Action(() => BtnSaveItemDesc.Focus()), AfterGridMove);
        }

        /// <summary>
        /// Locks rows at or past the count. A count of 7 leaves rows 0 to 6 editable. An
        /// unparseable count reads as 0 and locks every row.
        /// </summary>
        private void GridItemDescLeft_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            int count = 0;
            if (_viewModel != null)
                int.TryParse(_viewModel.ItemDescCount, out count);
            if (e.RowNo >= count)
                e.Cancel = true;
        }

        /// <summary>
        /// Only the title column is stored. It goes both to DescriptionLines[row] and to the
        /// 1-based ItemDescTitles[row + 1], and a null cell becomes an empty string.
        /// </summary>
        private void GridItemDescLeft_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (_viewModel != null && e.p_Row < _viewModel.DescriptionLines.Count && e.p_Col == TitleCol)
            {
                _viewModel.DescriptionLines[e.p_Row].Title = e.p_Contents ?? string.Empty;
                _viewModel.ItemDescTitles[e.p_Row + 1] = e.p_Contents ?? string.Empty;
            }
        }

        /// <summary>
        /// Mirrors the left grid with every line index shifted by LinesPerGrid.
        /// </summary>
        private void initializeItemDescRightGrid()
        {
            GridItemDescRight.FixedCols = 1;
            GridItemDescRight.GridWidth = 350;
            GridItemDescRight.GridHeight = 300;

            var colDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 60 },
                new GridColDef { Name = "Titles", Width = 250, EditorType = "QuaraNex", Hint = "Enter Title", HasList = false, BoxType = 0, MaxChar = 30 }
            };
            GridItemDescRight.AddRows(LinesPerGrid);
            GridItemDescRight.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));
            GridItemDescRight.SetColumnHeader(0, "#");
            GridItemDescRight.SetColumnWidth(0, 60);

            for (int i = 0; i < LinesPerGrid; i++)
            {
                // Labels run from "L 11" to "L 20".
                GridItemDescRight.SetGridText(i, 0, $"L {i + LinesPerGrid + 1}");
                if (_viewModel != null && i + LinesPerGrid < _viewModel.DescriptionLines.Count)
                    GridItemDescRight.SetGridText(i, TitleCol, _viewModel.DescriptionLines[i + LinesPerGrid].Title);
            }

            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Title", BorderThickness = new Thickness(0), Padding = new Thickness(2) }
            };
            GridItemDescRight.AssignEditors(editors);
            GridItemDescRight.MyGridTextChanged += GridItemDescRight_MyGridTextChanged;
            GridItemDescRight.MyCanEditCol += GridItemDescRight_MyCanEditCol;
            // Right row r reports line r + 11, so advanceAfterDescLine can recognise the last line
            // of a count above 10.
            GridItemDescRight.MyColEntryDone += (s, e) => advanceAfterDescLine(e.p_Row + LinesPerGrid + 1);
        }

        private void GridItemDescRight_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            int count = 0;
            if (_viewModel != null)
                int.TryParse(_viewModel.ItemDescCount, out count);
            if (e.RowNo + LinesPerGrid + 1 > count)
                e.Cancel = true;
        }

        /// <summary>
        /// Writes DescriptionLines[row + 10] and ItemDescTitles[row + 11]. The guard uses the
        /// shifted index so rows past the list are ignored.
        /// </summary>
        private void GridItemDescRight_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (_viewModel != null && e.p_Row + LinesPerGrid < _viewModel.DescriptionLines.Count && e.p_Col == TitleCol)
            {
                _viewModel.DescriptionLines[e.p_Row + LinesPerGrid].Title = e.p_Contents ?? string.Empty;
                _viewModel.ItemDescTitles[e.p_Row + LinesPerGrid + 1] = e.p_Contents ?? string.Empty;
            }
        }

        /// <summary>
        /// Ten rows, each with a title of at most 20 characters and a width of at most 4
        /// characters, with 2 decimals and no negatives.
        /// </summary>
        private void initializeSerialDescGrid()
        {
            GridSerialDesc.FixedCols = 1;
            GridSerialDesc.GridWidth = 720;
            GridSerialDesc.GridHeight = 300;

            var colDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 60 },
                new GridColDef { Name = "Titles", Width = 520, EditorType = "QuaraNex", Hint = "Enter Title", HasList = false, BoxType = 0, MaxChar = 20 },
                new GridColDef { Name = "Width", Width = 100, EditorType = "QuaraNex", Hint = "Width (inches)", HasList = false, BoxType = 1, AllowNegative = false, MaxDecimal = 2, MaxChar = 4 }
            };
            GridSerialDesc.AddRows(LinesPerGrid);
            GridSerialDesc.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));
            GridSerialDesc.SetColumnHeader(0, "#");
            GridSerialDesc.SetColumnWidth(0, 60);

            // The serial count is read once here. Rows at or past it are blanked even when
            // DescriptionLines holds data for them.
            int count = 0;
            if (_viewModel != null)
                int.TryParse(_viewModel.SerialDescCount, out count);

            for (int i = 0; i < LinesPerGrid; i++)
            {
                GridSerialDesc.SetGridText(i, 0, $"L {i + 1}");
                if (_viewModel != null && i < _viewModel.DescriptionLines.Count && i < count)
                {
                    var item = _viewModel.DescriptionLines[i];
                    GridSerialDesc.SetGridText(i, TitleCol, item.Title);
                    // F2 formatting shows 1.5 as "1.50".
                    GridSerialDesc.SetGridText(i, 2, item.Width.ToString("F2"));
                }
                else
                {
                    GridSerialDesc.SetGridText(i, TitleCol, string.Empty);
                    GridSerialDesc.SetGridText(i, 2, string.Empty);
                }
            }

            // Two editors, in the same order as the title and width columns loaded above.
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Title", BorderThickness = new Thickness(0), Padding = new Thickness(2) },
                new QuaraNex { Hint = "Width (inches)", BorderThickness = new Thickness(0), Padding = new Thickness(2) }
            };
            GridSerialDesc.AssignEditors(editors);
            GridSerialDesc.MyGridTextChanged += GridSerialDesc_MyGridTextChanged;
            GridSerialDesc.MyCanEditCol += GridSerialDesc_MyCanEditCol;
        }

        /// <summary>
        /// Same locking rule as the item grids, driven by SerialDescCount instead.
        /// </summary>
        private void GridSerialDesc_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            int count = 0;
            if (_viewModel != null)
                int.TryParse(_viewModel.SerialDescCount, out count);
            if (e.RowNo >= count)
                e.Cancel = true;
        }

        /// <summary>
        /// A title edit updates the line and SerialDescTitles[row + 1], then returns. A width edit
        /// is stored only if it parses, so text like "1." that fails parsing keeps the previous
        /// width.
        /// </summary>
        private void GridSerialDesc_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (_viewModel == null || e.p_Row >= _viewModel.DescriptionLines.Count)
                return;

            var line = _viewModel.DescriptionLines[e.p_Row];
            if (e.p_Col == TitleCol)
            {
                line.Title = e.p_Contents ?? string.Empty;
                _viewModel.SerialDescTitles[e.p_Row + 1] = e.p_Contents ?? string.Empty;
                return;
            }

            if (e.p_Col == 2 && double.TryParse(e.p_Contents, out double width))
            {
                line.Width = width;
                _viewModel.SerialDescWidths[e.p_Row + 1] = width;
            }
        }

        /// <summary>
        /// Order matters here. Named controls exist only after InitializeComponent. The view model
        /// must exist before initializeControls, because grid filling reads DescriptionLines. The
        /// save commands are assigned afterwards.
        /// </summary>
        public Config_ItemDesc(int mode, bool isPopupMode = false)
        {
            configMode = mode;
            InitializeComponent();
            ThemeManager.Attach(this);
            Title = mode == 1 ? "Item Serial No.-wise Description Configuration" : "Item-wise Description Configuration";

            _viewModel = new Config_ItemDescViewModel(mode, isPopupMode);
            DataContext = _viewModel;

            // F2 is marked handled only when the mode's save command exists and can run; otherwise
            // the key passes on.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key != Key.F2)
                    return;
                var cmd = configMode == 1 ? _viewModel?.SaveSerialDescCommand : _viewModel?.SaveItemDescCommand;
                if (cmd != null && cmd.CanExecute(null))
                {
                    cmd.Execute(null);
                    e.Handled = true;
                }
            };

            initializeControls();

            TxtItemDescCount.ValidateEntry += txtItemDescCount_ValidateEntry;
            TxtSerialDescCount.ValidateEntry += txtSerialDescCount_ValidateEntry;
            TxtSizingFromLine.ValidateEntry += txtSizingFromLine_ValidateEntry;
            TxtSizingToLine.ValidateEntry += txtSizingToLine_ValidateEntry;
            TxtFormula.ValidateEntry += txtFormula_ValidateEntry;

            TxtItemDescCount.LostFocus += txtCountField_LostFocus;
            TxtSerialDescCount.LostFocus += txtCountField_LostFocus;

            // Both commands call page methods, because saving first reads grid cells that only
            // this page can reach.
            _viewModel.SaveItemDescCommand = new RelayCommand(_ => collectAndSaveItemDesc());
            _viewModel.SaveSerialDescCommand = new RelayCommand(_ => collectAndSaveSerialDesc());

            // Focus is set through a one-shot 50 ms timer. The timer stops on its first tick, then
            // focuses and selects the first TextBox inside the count field for the current mode.
            Loaded += (s, e) =>
            {
                UserControl countField = configMode == 1 ? TxtSerialDescCount : TxtItemDescCount;
                var focusTimer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(50)
                };
                focusTimer.Tick += (ts, te) =>
                {
                    focusTimer.Stop();
                    var textBox = findFirstChild<TextBox>(countField);
                    if (textBox != null)
                    {
                        textBox.Focus();
                        Keyboard.Focus(textBox);
                        textBox.SelectAll();
                    }
                };
                focusTimer.Start();
            };
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree. It returns the first T found, or null
        /// when the parent is null or nothing matches. Visual children exist only once a control's
        /// template is applied.
        /// </summary>
        private static T findFirstChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                var result = findFirstChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// Leaving either count field lets the view model rebuild its lines for the new count
        /// before the grids are repainted from them.
        /// </summary>
        private void txtCountField_LostFocus(object sender, RoutedEventArgs e)
        {
            _viewModel.refreshGridOnCountChange();
            refreshGridData();
        }

        /// <summary>
        /// Rewrites the title and width cells from DescriptionLines up to the current count and
        /// blanks the rest. With an item count of 12, all 10 left rows and right rows 0 and 1 are
        /// filled.
        /// </summary>
        private void refreshGridData()
        {
            if (configMode == 2)
            {
                int count = 0;
                if (_viewModel != null)
                    int.TryParse(_viewModel.ItemDescCount, out count);

                for (int i = 0; i < LinesPerGrid; i++)
                {
                    if (i < count && i < _viewModel.DescriptionLines.Count)
                        GridItemDescLeft.SetGridText(i, TitleCol, _viewModel.DescriptionLines[i].Title);
                    else
                        GridItemDescLeft.SetGridText(i, TitleCol, string.Empty);
                }
                for (int i = 0; i < LinesPerGrid; i++)
                {
                    int lineIdx = i + LinesPerGrid;
                    if (lineIdx < count && lineIdx < _viewModel.DescriptionLines.Count)
                        GridItemDescRight.SetGridText(i, TitleCol, _viewModel.DescriptionLines[lineIdx].Title);
                    else
                        GridItemDescRight.SetGridText(i, TitleCol, string.Empty);
                }
            }
            else
            {
                int count = 0;
                int.TryParse(_viewModel.SerialDescCount, out count);
                
                for (int i = 0; i < LinesPerGrid; i++)
                {
                    if (i < _viewModel.DescriptionLines.Count && i < count)
                    {
                        var item = _viewModel.DescriptionLines[i];
                        GridSerialDesc.SetGridText(i, TitleCol, item.Title);
                        GridSerialDesc.SetGridText(i, 2, item.Width.ToString("F2"));
                    }
                    else
                    {
                        GridSerialDesc.SetGridText(i, TitleCol, string.Empty);
                        GridSerialDesc.SetGridText(i, 2, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the DTO into the view model, then repaints the grids from its 1-based arrays.
        /// </summary>
        public void SetData(Controller.DTOs.VchConfigDTO vchConfig)
        {
            _viewModel.SetData(vchConfig);
            loadGridsFromViewModel();
        }

        public Controller.DTOs.VchConfigDTO GetData()
        {
            return _viewModel.GetData();
        }

        /// <summary>
        /// Reads ItemDescTitles[1..20] in mode 2, or SerialDescTitles and SerialDescWidths[1..10]
        /// in mode 1. Widths use "0.##", so 1.5 shows as "1.5" and 0 as "0".
        /// </summary>
        private void loadGridsFromViewModel()
        {
            if (configMode == 2)
            {
                for (int i = 0; i < 10; i++)
                {
                    GridItemDescLeft.SetGridText(i, 1, _viewModel.ItemDescTitles[i + 1] ?? "");
                }
                for (int i = 0; i < 10; i++)
                {
                    GridItemDescRight.SetGridText(i, 1, _viewModel.ItemDescTitles[i + 11] ?? "");
                }
            }
            else if (configMode == 1)
            {
                for (int i = 0; i < 10; i++)
                {
                    GridSerialDesc.SetGridText(i, 1, _viewModel.SerialDescTitles[i + 1] ?? "");
                    GridSerialDesc.SetGridText(i, 2, _viewModel.SerialDescWidths[i + 1].ToString("0.##"));
                }
            }
        }

        /// <summary>
        /// Copies all 10 or 20 rows whatever the count, so cells beyond the count are also written
        /// into the arrays. A width that fails to parse is stored as 0, because TryParse sets its
        /// out value to 0 on failure.
        /// </summary>
        private void collectGridsToViewModel()
        {
            if (configMode == 2)
            {
                for (int i = 0; i < 10; i++)
                {
                    _viewModel.ItemDescTitles[i + 1] = GridItemDescLeft.GetGridText(i, 1) ?? "";
                    if (i < _viewModel.DescriptionLines.Count)
                        _viewModel.DescriptionLines[i].Title = _viewModel.ItemDescTitles[i + 1];
                }
                for (int i = 0; i < 10; i++)
                {
                    _viewModel.ItemDescTitles[i + 11] = GridItemDescRight.GetGridText(i, 1) ?? "";
                    int lineIdx = i + LinesPerGrid;
                    if (lineIdx < _viewModel.DescriptionLines.Count)
                        _viewModel.DescriptionLines[lineIdx].Title = _viewModel.ItemDescTitles[lineIdx + 1];
                }
            }
            else if (configMode == 1)
            {
                for (int i = 0; i < 10; i++)
                {
                    _viewModel.SerialDescTitles[i + 1] = GridSerialDesc.GetGridText(i, TitleCol) ?? "";
                    string widthText = GridSerialDesc.GetGridText(i, 2) ?? "";
                    double.TryParse(widthText, out double w);
                    _viewModel.SerialDescWidths[i + 1] = w;
                    if (i < _viewModel.DescriptionLines.Count)
                    {
                        _viewModel.DescriptionLines[i].Title = _viewModel.SerialDescTitles[i + 1];
                        _viewModel.DescriptionLines[i].Width = w;
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in order, and the first failure shows a popup and stops the save: count, then
        /// blank titles, then reserved titles, sizing lines and formula. A title may not equal "L1"
        /// through "L&lt;count&gt;", ignoring case and surrounding spaces. With a count of 5, " l3
        /// " is rejected but "L6" is allowed.
        /// </summary>
        private void collectAndSaveItemDesc()
        {
            collectGridsToViewModel();
            if (!_viewModel.validateItemDescCount())
                return;

            int.TryParse(_viewModel.ItemDescCount, out int count);

            for (int i = 1; i <= count; i++)
            {
                if (string.IsNullOrWhiteSpace(_viewModel.ItemDescTitles[i]))
                {
                    Services.PopupService.Instance.FieldInvalidMsg(
                        $"Title for Line No. {i} is Blank.", "Invalid Data");
                    return;
                }

                for (int j = 1; j <= count; j++)
                {
                    if (string.Equals(_viewModel.ItemDescTitles[i]?.Trim(), $"L{j}", StringComparison.OrdinalIgnoreCase))
                    {
                        Services.PopupService.Instance.FieldInvalidMsg(
                            $"You can not specify 'L{j}' as Title for Line No. {i}", "Invalid Data");
                        return;
                    }
                }
            }

            if (!_viewModel.validateSizingLines())
                return;

            if (_viewModel.SpecifyFormula && string.IsNullOrWhiteSpace(_viewModel.FormulaText))
            {
                Services.PopupService.Instance.FieldInvalidMsg(
                    "You have not specified the Formula.", "Formula Not Specified!");
                return;
            }

            // Starts from the view model's own DTO when it has one, so fields this page does not
            // set are kept.
            var saveData = _viewModel.GetData() ?? new Controller.DTOs.VchConfigDTO();
            if (saveData.ItemDescConfig == null)
                saveData.ItemDescConfig = new Controller.DTOs.ItemDescConfigDTO();

            var idc = saveData.ItemDescConfig;
            idc.NoOfLines = count;
            idc.PickItemDesc = _viewModel.PickItemDescThroughF4;

            // Sizing line fields that do not parse are saved as 0.
            if (!int.TryParse(_viewModel.SizingFromLine, out int sl))
                sl = 0;
            if (!int.TryParse(_viewModel.SizingToLine, out int el))
                el = 0;

            idc.StartLineForItemSizingInfo = sl;
            idc.EndLineForItemSizingInfo = el;
            idc.SpecifyFormulaForItemSizingInfo = _viewModel.SpecifyFormula;
            idc.FormulaStrForItemSizingInfo = _viewModel.FormulaText;

            // Sized 21 so indices 1 to 20 hold lines. Index 0 and entries past the count stay
            // null.
            idc.Titles = new string[21];
            for (int i = 1; i <= count; i++)
                idc.Titles[i] = _viewModel.ItemDescTitles[i] ?? "";

            // The result arguments carry the count and the 1-based titles. The three raises follow
            // in a fixed order: result, then saved DTO, then close.
            var evtArgs = new ItemDescConfigResultEventArgs(true)
            {
                NoOfLines = count
            };
            for (int i = 1; i <= count; i++)
                evtArgs.Titles[i] = _viewModel.ItemDescTitles[i] ?? "";
            _viewModel.RaiseRequestClose(evtArgs);

            _viewModel.RaiseSaveCompleted(saveData);
            _viewModel.RaiseCloseRequested();
        }

        /// <summary>
        /// Uses the same title checks as the item save, then checks each width. Zero is rejected
        /// and anything above 2.5 is rejected, so 2.5 passes and 2.51 fails.
        /// </summary>
        private void collectAndSaveSerialDesc()
        {
            collectGridsToViewModel();
            if (!_viewModel.validateSerialDescCount())
                return;

            int.TryParse(_viewModel.SerialDescCount, out int count);
            for (int i = 1; i <= count; i++)
            {
                if (string.IsNullOrWhiteSpace(_viewModel.SerialDescTitles[i]))
                {
                    Services.PopupService.Instance.FieldInvalidMsg(
                        $"Title for Line No. {i} is Blank.", "Invalid Data");
                    return;
                }

                for (int j = 1; j <= count; j++)
                {
                    if (string.Equals(_viewModel.SerialDescTitles[i]?.Trim(), $"L{j}", StringComparison.OrdinalIgnoreCase))
                    {
                        Services.PopupService.Instance.FieldInvalidMsg(
                            $"You can not specify 'L{j}' as Title for Line No. {i}", "Invalid Data");
                        return;
                    }
                }

                if (_viewModel.SerialDescWidths[i] == 0)
                {
                    Services.PopupService.Instance.FieldInvalidMsg(
                        $"Width for Line No. {i} is Zero.", "Invalid Data");
                    return;
                }
                if (_viewModel.SerialDescWidths[i] > 2.5)
                {
                    Services.PopupService.Instance.FieldInvalidMsg(
                        $"Width for Line No. {i} is Greater than 2.5.", "Invalid Data");
                    return;
                }
            }

            var saveData = _viewModel.GetData() ?? new Controller.DTOs.VchConfigDTO();
            if (saveData.ItemDescConfig == null)
                saveData.ItemDescConfig = new Controller.DTOs.ItemDescConfigDTO();

            var idc = saveData.ItemDescConfig;
            idc.NoOfLines = count;
            idc.Titles = new string[11];
            idc.DescWidth = new float[11];
            for (int i = 1; i <= count; i++)
            {
                idc.Titles[i] = _viewModel.SerialDescTitles[i] ?? "";
                idc.DescWidth[i] = (float)Common.inches2Twips(_viewModel.SerialDescWidths[i]);
            }

            var evtArgs = new ItemDescConfigResultEventArgs(true)
            {
                NoOfLines = count
            };
            for (int i = 1; i <= count; i++)
            {
                evtArgs.Titles[i] = _viewModel.SerialDescTitles[i] ?? "";
                evtArgs.Widths[i] = (float)Common.inches2Twips(_viewModel.SerialDescWidths[i]);
            }
            _viewModel.RaiseRequestClose(evtArgs);

            _viewModel.RaiseSaveCompleted(saveData);
            _viewModel.RaiseCloseRequested();
        }

        /// <summary>
        /// Accepts or rejects the count entry from the view model's count validator.
        /// </summary>
        private void txtItemDescCount_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            bool ok = _viewModel.validateItemDescCount();
            e.IsValid = ok;
        }

        private void txtSerialDescCount_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            bool ok = _viewModel.validateSerialDescCount();
            e.IsValid = ok;
        }

        /// <summary>
        /// When the to-line is empty, unparseable or not positive, the from-line is accepted
        /// without a range check, so it can be typed first.
        /// </summary>
        private void txtSizingFromLine_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            int.TryParse(_viewModel?.SizingToLine, out int toVal);
            if (toVal <= 0)
            {
                e.IsValid = true;
                return;
            }

            e.IsValid = _viewModel.validateSizingLines();
        }

        /// <summary>
        /// The to-line always runs the full sizing-line check.
        /// </summary>
        private void txtSizingToLine_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            e.IsValid = _viewModel.validateSizingLines();
        }

        /// <summary>
        /// Passes when there is no view model or no formula is requested. A blank formula while one
        /// is requested shows a message, clears SpecifyFormula and rejects the entry.
        /// </summary>
        private void txtFormula_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (_viewModel == null)
            {
                e.IsValid = true;
                return;
            }

            if (!_viewModel.SpecifyFormula)
            {
                e.IsValid = true;
                return;
            }

            if (string.IsNullOrWhiteSpace(_viewModel.FormulaText))
            {
                Services.PopupService.Instance.FieldInvalidMsg(
                    "You have not specified the Formula.", "Formula Not Specified!");
                _viewModel.SpecifyFormula = false;
                e.IsValid = false;
                return;
            }

            e.IsValid = true;
        }

        /// <summary>
        /// Unlike collectGridsToViewModel, this copies only rows that have a DescriptionLines
        /// entry. A width that fails to parse keeps its old value instead of becoming 0.
        /// </summary>
        public void syncGridDataToViewModel()
        {
            if (configMode == 2)
            {
                for (int i = 0; i < LinesPerGrid && i < _viewModel.DescriptionLines.Count; i++)
                {
                    string val = GridItemDescLeft.GetGridText(i, TitleCol);
                    _viewModel.DescriptionLines[i].Title = val ?? string.Empty;
                    _viewModel.ItemDescTitles[i + 1] = val ?? string.Empty;
                }
                for (int i = 0; i < LinesPerGrid && i + LinesPerGrid < _viewModel.DescriptionLines.Count; i++)
                {
                    string val = GridItemDescRight.GetGridText(i, TitleCol);
                    _viewModel.DescriptionLines[i + LinesPerGrid].Title = val ?? string.Empty;
                    _viewModel.ItemDescTitles[i + LinesPerGrid + 1] = val ?? string.Empty;
                }
            }
            else
            {
                for (int i = 0; i < LinesPerGrid && i < _viewModel.DescriptionLines.Count; i++)
                {
                    string title = GridSerialDesc.GetGridText(i, TitleCol);
                    string widthStr = GridSerialDesc.GetGridText(i, 2);
                    _viewModel.DescriptionLines[i].Title = title ?? string.Empty;
                    _viewModel.SerialDescTitles[i + 1] = title ?? string.Empty;
                    if (double.TryParse(widthStr, out double w))
                    {
                        _viewModel.DescriptionLines[i].Width = w;
                        _viewModel.SerialDescWidths[i + 1] = w;
                    }
                }
            }
        }
        /// <summary>
        /// The same instance used as DataContext, so callers can subscribe to its result and close
        /// events.
        /// </summary>
        public Config_ItemDescViewModel ViewModel => _viewModel;
    }
}
