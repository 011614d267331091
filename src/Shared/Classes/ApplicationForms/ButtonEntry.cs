/*
 * Form entry for a button: its caption, the command it runs and the parameter handed to that
 * command, each raising OnPropertyChanged only when its value changes.
 */
namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
    public class ButtonEntry : EntryBase
    {

        string _Text;
        public string Text
        {
            get => _Text;
            set
            {
                // Ordinal comparison is case-sensitive, so changing "Ok" to "OK" notifies, while
                // null to null does not.
                if (string.Equals(_Text, value, StringComparison.Ordinal))
                    return;
                _Text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        Command _Command;
        public Command Command
        {
            get => _Command;
            set
            {
                if (Equals(_Command, value))
                    return;
                _Command = value;
                OnPropertyChanged(nameof(Command));
            }
        }

        object _CommandParameter;
        public object CommandParameter
        {
            get => _CommandParameter;
            set
            {
                // Static Equals compares boxed values by value, so assigning an equal int again
                // raises nothing.
                if (Equals(_CommandParameter, value))
                    return;
                _CommandParameter = value;
                OnPropertyChanged(nameof(CommandParameter));
            }
        }
    }
}
