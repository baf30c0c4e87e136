/*
 * Holds one editable row of a structure definition: component, width, pad character, alignment and
 * custom string, all kept as text. Each setter raises PropertyChanged only when the new value
 * differs from the stored one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class StructureItemViewModel : INotifyPropertyChanged
    {
        private string _component;
        private string _width;
        private string _padChar;
        private string _alignment;
        private string _customString;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name when the argument is omitted; the setters
        /// here pass nameof explicitly.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string Component
        {
            get => _component;
            // String != compares by value, ordinally, so assigning an equal string raises nothing.
            // No setter validates its input; for example, Width accepts any text.
            set { if (_component != value) { _component = value; onPropertyChanged(nameof(Component)); } }
        }
        public string Width
        {
            get => _width;
            set { if (_width != value) { _width = value; onPropertyChanged(nameof(Width)); } }
        }
        public string PadChar
        {
            get => _padChar;
            set { if (_padChar != value) { _padChar = value; onPropertyChanged(nameof(PadChar)); } }
        }
        public string Alignment
        {
            get => _alignment;
            set { if (_alignment != value) { _alignment = value; onPropertyChanged(nameof(Alignment)); } }
        }
        public string CustomString
        {
            get => _customString;
            set { if (_customString != value) { _customString = value; onPropertyChanged(nameof(CustomString)); } }
        }
    }
}
