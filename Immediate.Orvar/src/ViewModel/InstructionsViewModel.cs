/*
 * Backs the instruction dialog: it displays InstructionText and ButtonText, and DismissCommand
 * closes the window passed in as instructionsWindow. When Closing is true, dismissal first
 * broadcasts a CloseInstructionsMessage through the default Messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Messages;
using Immediate.Orvar.Views;
using NLog;

namespace Immediate.Orvar.ViewModel
{
    public class InstructionsViewModel : ViewModelBase
    {

        private static Logger log = LogManager.GetCurrentClassLogger();

        public string _instructionText;
        public string InstructionText
        {
            get
            {
                return _instructionText;
            }
            set
            {
                _instructionText = value;
                RaisePropertyChanged("InstructionText");
            }
        }

        public string _buttonText ;
        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                _buttonText = value;
                RaisePropertyChanged("ButtonText");
            }
        }

        /// <summary>
        /// Starts at 0 and becomes 1 once Dismiss runs, so it marks whether the dialog was
        /// dismissed through the command.
        /// </summary>
        public int DismissedByCommand { get; private set; }

        public RelayCommand DismissCommand { get; set; }

        public string _closingToken;
        public string ClosingToken
        {
            get
            {
                return _closingToken;
            }
            set
            {
                _closingToken = value;
                RaisePropertyChanged("ClosingToken");
            }
        }

        public bool _closing;
        public bool Closing
        {
            get
            {
                return _closing;
            }
            set
            {
                _closing = value;
                RaisePropertyChanged("Closing");
            }
        }

        /// <summary>
        /// Must be set before Dismiss runs, because Dismiss calls Close on it directly.
        /// </summary>
        public InstructionsView instructionsWindow;

        //konstruktor klasy InstructionsViewModel
        public InstructionsViewModel()
        {
            DismissedByCommand = 0;
            DismissCommand = new RelayCommand(Dismiss);
        }

        /// <summary>
        /// Metoda wykonywana po przyciśnięciu dolnego przycisku na oknie z instrukcjami
        /// </summary>
        public void Dismiss()
        {
            log.Debug("Dismiss Command Activated");
            // The message is sent before the window closes, so any recipient handles it while the
            // dialog is still open.
            DismissedByCommand = 1;
            closeWindow();
            instructionsWindow.Close();
        }
        /// <summary>
        /// Modyfikator produkujący wiadomość zamykającą
        /// </summary>
        public void closeWindow()
        {
            // Nothing is sent unless Closing is true, so the Close value carried by the message is
            // always true.
            if (Closing)
            {
                Messenger.Default.Send(new CloseInstructionsMessage() { Close = Closing });
            }
        }

    }
}
