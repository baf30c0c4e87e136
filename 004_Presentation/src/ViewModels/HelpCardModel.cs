using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One video card on the help and legal screen: its title and the command that opens its link.
    /// </summary>
    public class HelpCardModel
    {
        public string Title { get; set; }
        public ICommand ActionCommand { get; set; }
    }
}
