/*
 * Event argument types for row handling: RowNavigationEventArgs carries the row index to move to
 * and whether focus should go on to the next control, and GenerateSerialNoEventArgs bundles the
 * current row with its serial-number data and input DTOs.
 */
using Controller.DTOs;
using System;
namespace Presentation.ViewModels
{
    public class RowNavigationEventArgs : EventArgs
    {
        public int NextRow { get; set; }
        public bool MoveToNextControl { get; set; }

        public RowNavigationEventArgs(int nextRow, bool moveToNextControl)
        {
            NextRow = nextRow;
            MoveToNextControl = moveToNextControl;
        }
    }
    public class GenerateSerialNoEventArgs : EventArgs
    {
        public int CurrentRow { get; set; }
        public ItemSerialNoDataDTO SerialData { get; set; }
        public ItemSerialNoInputDTO Input { get; set; }

        public GenerateSerialNoEventArgs(int currentRow, ItemSerialNoDataDTO serialData, ItemSerialNoInputDTO input)
        {
            CurrentRow = currentRow;
            SerialData = serialData;
            Input = input;
        }
    }
}
