// What a screen's view model offers the main window's keyboard handling (see
// MainWindowViewModel's globalKeyDownHandler/formKeyDownHandler and the 77 view models implementing it).
namespace Presentation.Services
{
    public interface IKeyHandler
    {
        string FormTag { get; }
        int FormState { get; }
        /// <summary>1 = add, 2 = modify.</summary>
        int InputMode { get; }
        bool KeyPressed { get; set; }
        bool AllowCopyRec { get; }
        bool AllowPrevRec { get; }
        bool AllowNextRec { get; }
        bool AllowPrintRec { get; }

        void saveRec();
        void deleteRec();
        void copyRec();
        void prevRec();
        void nextRec();
        void printRec();
    }
}
