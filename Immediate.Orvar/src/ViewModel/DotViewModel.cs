/*
 * Runs the dot-pointing test. The constructor builds two lists of dot positions from four-digit
 * numbers, shows a modal instruction dialog and places the first practice dot. Each hit arrives
 * through ButtonPress, which walks the practice list first. Once that list is used up, ButtonPress
 * switches to the measured list and starts two DispatcherTimers. After 60 one-second ticks,
 * FinalTick stops the timers, saves hits, clicks beside the dot and the mean gap between hits for
 * SelectedPatient, and closes the window through the IDot control. Every step that can fail logs
 * the error, stops the timers and closes the window after an OK message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using Dopdf;
using System.Windows.Threading;
using Immediate.Orvar.Helpers;
using Immediate.Orvar.Models;
using Immediate.Orvar.Data.DataObjects;
using NLog;
using Immediate.Orvar.Views;

namespace Immediate.Orvar.ViewModel
{
    /// <summary>
    /// All test state lives in public fields and properties. The flag testing is true during
    /// practice, is cleared once and is never set back, so the measured phase runs only once per
    /// instance.
    /// </summary>
    public class DotViewModel : ViewModelBase
    {

        //Okno z texetm
        public InstructionsViewModel instructionsVM;
        /// <summary>
        /// These hold the most recent instruction dialog and its view model; each ShowInstructions
        /// call replaces both.
        /// </summary>
        public InstructionsView instructionsView;

        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Window-side callbacks come from the constructor. The only member used here is
        /// CloseWindow, which every error path and the normal end of the test call.
        /// </summary>
        private IDot DotViewControl
        {
            get;
            set;
        }

        public int _postionY;
        /// <summary>
        /// Vertical coordinate of the dot currently shown; setting it raises PropertyChanged so
        /// listeners see the new dot. ButtonPress always sets Y before X.
        /// </summary>
        public int PositionY
        {
            get
            {
                return _postionY;
            }
            set
            {
                _postionY = value;
                RaisePropertyChanged("PositionY");
            }
        }

        public int _postionX;
        public int PositionX
        {
            get
            {
                return _postionX;
            }
            set
            {
                _postionX = value;
                RaisePropertyChanged("PositionX");
            }
        }

        /// <summary>
        /// currentPosition indexes PositionList and rises by one per hit in the measured phase, so
        /// it is saved as the number of hits; testPosition indexes TestPositionList during
        /// practice.
        /// </summary>
        public int currentPosition;
        public int testPosition;

        //tablica z pozycjami pol do najechania Uczestnika
        public List<DotPosition> PositionList { get; set; }
        /// <summary>
        /// Practice positions are built from TestTable; ButtonPress moves through them before any
        /// timing starts.
        /// </summary>
        public List<DotPosition> TestPositionList { get; set; }

        //komendy od przyciskow i od myszki
        public RelayCommand ButtonCommand { get; set; }
        /// <summary>
        /// MouseClickCommand counts clicks beside the dot through MouseClick, while ButtonCommand
        /// handles only hits on the dot through ButtonPress.
        /// </summary>
        public RelayCommand MouseClickCommand { get; set; }

        //wycinek zliczający czas w teście
        private int duration;
        /// <summary>
        /// timeElapsed accumulates the measured run in milliseconds, one Duration per tick, and is
        /// compared with 60000 on each tick.
        /// </summary>
        private int timeElapsed;
        /// <summary>
        /// Dwa wycinki zliczający czas w milisekundach 1000 na duration, od 1 do 60000
        /// </summary>
        private int smallduration;
        private int smalltimeElapsed;
        /// <summary>
        /// Patient whose results compileResults saves; it is passed on as given, with no null check
        /// here.
        /// </summary>
        private Patient _selectedPatient;

        public int Duration
        {
            get { return duration; }
            set
            {
                duration = value;
                RaisePropertyChanged("Duration");
            }
        }
        public int TimeElapsed
        {
            get { return timeElapsed; }
            set
            {
                timeElapsed = value;
                RaisePropertyChanged("TimeElapsed");
            }
        }
        public int smallDuration
        {
            get { return smallduration; }
            set
            {
                smallduration = value;
                RaisePropertyChanged("smallDuration");
            }
        }
        public int smallTimeElapsed
        {
            get { return smalltimeElapsed; }
            set
            {
                smalltimeElapsed = value;
                RaisePropertyChanged("smallTimeElapsed");
            }
        }
        public Patient SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                _selectedPatient = value;
                RaisePropertyChanged("SelectedPatient");
            }
        }


        //tablica czasow miedzy najechaniem a najechaniem nastepnego pola
        public List<int> times;

        /// <summary>
        /// previousTE is the smallTimeElapsed value at the last hit, so each entry in times is the
        /// gap since the previous hit. For the first hit the gap is measured from timer start,
        /// since both values begin at 0.
        /// </summary>
        public int previousTE;

        //wartość, informująca o trwaniu testu właściwego
        private bool testing;
        //dwa timery do liczenia czasu
        private DispatcherTimer timer = null;
        /// <summary>
        /// Both timers are created in StartTimer and set back to null by StopTimer, so a null timer
        /// means no measured run is active.
        /// </summary>
        private DispatcherTimer smalltimer = null;

        private DotPosition _buttonPosition;

        //declaracja klas tabelowych dla testu
        public List<int> TableToConvert;
        /// <summary>
        /// TableToConvert holds the encoded positions for the measured run and TestTable those for
        /// practice; createTableToConvert fills both and createTest converts them.
        /// </summary>
        public List<int> TestTable;

        /// <summary>
        /// Counts clicks beside the dot during the measured phase; compileResults stores it in
        /// wrongAnswers.
        /// </summary>
        public int ClicksTotal;


        /// <summary>
        /// Konstruktor klasy widoku DotViewModel
        /// </summary>
        public DotViewModel(IDot _DotViewControl)
        {

            // Starts in practice mode at the first practice dot with all counters cleared.
            testing = true;
            testPosition = 0;
            times = new List<int>();
            // Assigned before createTest so that its error handler can already close the window.
            DotViewControl = _DotViewControl;
            currentPosition = 0;
            ClicksTotal = 0;
            previousTE = 0;


            //tworzenie komend do przycisków i myszki
            ButtonCommand = new RelayCommand(ButtonPress);
            MouseClickCommand = new RelayCommand(MouseClick);

            // The lists must exist before the first practice position is read from
            // TestPositionList.
            createTest();
            //wstawianie pierwszej wartości do pozycji kropki
            PositionY = TestPositionList[testPosition].Y;
            PositionX = TestPositionList[testPosition].X;

            //pokazuje instrukcje
            ShowInstructions("Na ekranie będą pojawiać się czerwone kropki w różnych miejscach. Za każdym razem będzie to tylko jedna kropka. Twoim zadaniem będzie jak najszybciej najechać myszką na tę kropkę i kliknąć. Gdy to zrobisz, kropka zniknie i pojawi się nowa w innym miejscu.");
        }

        /// <summary>
        /// Metoda startująca timer, odpowiedzialna za ustalanie parametrów timera
        /// </summary>
        public void StartTimer()
        {
            // Both counters are reset before fresh timers are created, so each run starts at zero.
            // Duration 1000 and smallDuration 100 set the intervals, so smallTimeElapsed advances
            // in 100 ms steps and every recorded gap is a multiple of 100.
            try
            {
                log.Debug("Starting Timer");
                TimeElapsed = 0;
                Duration = 1000;
                smallTimeElapsed = 0;
                smallDuration = 100;


                //czesc timera
                timer = new DispatcherTimer();
                smalltimer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(Duration);
                smalltimer.Interval = TimeSpan.FromMilliseconds(smallDuration);
                timer.Tick += new EventHandler(TimerTick);
                smalltimer.Tick += new EventHandler(smallTimerTick);
                timer.Start();
                smalltimer.Start();
            }
            catch (Exception e)
            {
                // Stops whatever timer was already started before the message box appears, so no
                // tick runs while the error is shown.
                log.Error("Starting Timer Failed", e);
                StopTimer();
                // Only an OK button is offered; CloseWindow runs when the box returns OK, and the
                // same pattern repeats in every handler below.
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        DotViewControl.CloseWindow();
                        break;
                }
            }
        }
        /// <summary>
        /// Metoda zatrzymująca oba timery
        /// </summary>
        public void StopTimer()
        {
            try
            {
                log.Debug("Stopping timer");
                // Repeated calls do nothing, because a null timer means nothing is running. Both
                // timers are created together in StartTimer, so smalltimer is stopped along with
                // timer.
                if (timer != null)
                {
                    timer.Stop();
                    timer = null;
                    smalltimer.Stop();
                    smalltimer = null;
                }
            }
            catch (Exception e)
            {
                log.Error("Stopping timer failed", e);
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        DotViewControl.CloseWindow();
                        break;
                }
            }

        }

        /// <summary>
        /// Metoda warunkująca uruchamanianie timera głównego
        /// </summary>
        /// <param name="send"></param>
        /// <param name="e"></param>
        private void TimerTick(object send, EventArgs e)
        {
            // Adds the interval on each tick. With Duration 1000, the 60th tick brings TimeElapsed
            // to 60000 and ends the run.
            TimeElapsed = TimeElapsed + Duration;
            if (TimeElapsed >= 60000)
            {
                FinalTick();
            }
        }

        /// <summary>
        /// Metoda warunkująca uruchamianie timera okresowego
        /// </summary>
        /// <param name="send"></param>
        /// <param name="e"></param>
        private void smallTimerTick(object send, EventArgs e)
        {
            // Advances by the 100 ms interval; ButtonPress reads this value to time each hit.
            smallTimeElapsed = smallTimeElapsed + smallDuration;
        }

        /// <summary>
        /// Metoda wykonująca wszystkie wewnętrzne metody do zakończenia testu
        /// </summary>
        public void FinalTick()
        {
            try
            {
                log.Debug("Final Tick Called");
                // Timers are stopped first because the modal dialog shown by compileResults keeps
                // the dispatcher running. Without this, a further one-second tick would find
                // TimeElapsed still at or above 60000 and call FinalTick again.
                StopTimer();
                compileResults();
                // Runs only after the closing dialog is dismissed, since ShowInstructions blocks
                // until then.
                DotViewControl.CloseWindow();
            }
            catch (Exception e)
            {
                log.Error("Final Tick Failed", e);
                StopTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        DotViewControl.CloseWindow();
                        break;
                }
            }
        }

        /// <summary>
        /// Metoda zbierająca wyniki badania w jeden model
        /// </summary>
        public void compileResults()
        {
            try
            {
                log.Trace("Complie Results Started");
                ResultData _dataToSave = new ResultData();
                // The escaped characters make the dot and semicolon literal separators in the
                // stored text.
                _dataToSave.date = DateTime.Now.ToString("dd\\.MM\\.yyyy HH\\;mm");
                // currentPosition equals the number of hits in the measured run, since ButtonPress
                // raises it once per hit and practice hits never touch it.
                _dataToSave.correctAnswers = currentPosition;
                // Stores the count of clicks beside the dot from MouseClick.
                _dataToSave.wrongAnswers = ClicksTotal;
                _dataToSave.averageTime = averageTime();
                ResultDataCompilator _resultComp = new ResultDataCompilator();
                // Hands the collected values and the selected patient to ResultDataCompilator,
                // then tells the user the test has ended.
                _resultComp.DotResults(_dataToSave, SelectedPatient);
                ShowInstructions("Zakończono test", "ok");
            }
            catch (Exception e)
            {
                log.Error("Compile results failed", e);
                StopTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        DotViewControl.CloseWindow();
                        break;
                }
            }
        }

        /// <summary>
        /// Metoda licząca średni czas dojścia do następnego pola
        /// </summary>
        /// <returns>średni czas dojścia do następnego pola</returns>
        public int averageTime()
        {
            try
            {
                log.Debug("Counting Average Called");
                int sum = 0;
                foreach (int i in times)
                {
                    sum = sum + i;
                }
                // Without hits the list is empty and the average is 0, avoiding a division by
                // zero. Otherwise integer division drops the remainder: gaps of 1300 and 900 give
                // 1100, while 1300 and 800 give 1050.
                if (times.Count == 0)
                    sum = 0;
                else
                    sum = sum / times.Count;
                return sum;
            }
            catch (Exception e)
            {
                log.Error("Failed Averaging times", e);
                StopTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                       DotViewControl.CloseWindow();
                        break;
                }
                // Returns 0 after the window is closed so compileResults can still finish.
                return 0;
            }
        }
        /// <summary>
        /// Metoda wykonywana po przyciśnięciu przycisku, aktualizująca pozycję celu do najechanika
        /// </summary>
        public void ButtonPress()
        {
            try
            {
                log.Debug("Button Pressed");
                // In the measured phase a hit records its gap, then shows the next dot from
                // PositionList.
                if (!testing)
                {
                    // For example, previousTE 1300 and smallTimeElapsed 2100 store 800 and make
                    // 2100 the new reference.
                    times.Add(smallTimeElapsed - previousTE);
                    previousTE = smallTimeElapsed;
                    currentPosition = currentPosition + 1;
                    PositionY = PositionList[currentPosition].Y;
                    PositionX = PositionList[currentPosition].X;
                }
                else
                {
                    // In practice each hit moves to the next practice dot; after the last one the
                    // measured phase begins.
                    testPosition = testPosition + 1;
                    if (testPosition >= TestPositionList.Count)
                    {
                        // testing is cleared before the dialog so the practice branch is not taken
                        // again. StartTimer runs only after the modal dialog closes, so the minute
                        // is measured from the moment the user dismisses it. currentPosition is
                        // still 0 here, so the first measured dot is PositionList[0].
                        testing = false;
                        ShowInstructions("Aby rozpocząć badanie właściwe przekaż myszkę badanemu i naciśnij przycisk Enter na klawiaturze. Badanie rozpocznie się automatycznie.", "Rozpocznij");
                        PositionY = PositionList[currentPosition].Y;
                        PositionX = PositionList[currentPosition].X;
                        StartTimer();
                    }
                    else
                    {
                        PositionY = TestPositionList[testPosition].Y;
                        PositionX = TestPositionList[testPosition].X;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Button Press Failed", e);
                StopTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        DotViewControl.CloseWindow();
                        break;
                }
            }
        }

        /// <summary>
        /// Warstwa konwertująca liczby z tablicy TableToConvert do postaci kropki wyświetlanej na ekranie
        /// </summary>
        public DotPosition ButtonPosition
        {
            get
            {
                return _buttonPosition;
            }
            // ConvertSingle writes each new position here before returning it, so this ends up
            // holding the last position converted.
            set
            {
                _buttonPosition = value;
                RaisePropertyChanged("ButtonPosition");
            }
        }

        /// <summary>
        /// Metoda wywołująca wewnętrznie funkcję konwertującą
        /// </summary>
        public void createTest()
        {
            try
            {
                log.Debug("Create Test called");
                // Both lists are rebuilt from scratch, so calling createTest again discards
                // earlier positions. The order of TableToConvert becomes the order of dots in the
                // measured run.
                TestPositionList = new List<DotPosition>();
                PositionList = new List<DotPosition>();
                createTableToConvert();
                foreach (var i in TableToConvert)
                {
                    PositionList.Add(ConvertSingle(i));
                }
                foreach (var i in TestTable)
                {
                    TestPositionList.Add(ConvertSingle(i));
                }
            }
            catch (Exception e)
            {
                log.Error("Create test failed", e);
                StopTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        DotViewControl.CloseWindow();
                        break;
                }
            }
        }

        /// <summary>
        /// Metoda konwertująca liczby 3-cyfrowe na punkty na ekranie
        /// </summary>
        /// <param name="input">liczba do konwersji</param>
        /// <returns>obiekt z pozycjami X i Y na ekranie</returns>
        public DotPosition ConvertSingle(int input)
        {
            try
            {
                log.Debug("Converting Single started");
                // A new DotPosition per call keeps list entries distinct objects. The hundreds
                // give X and the last two digits minus one give Y: 1207 becomes X 12, Y 6, and a
                // last pair of 01 gives Y 0.
                ButtonPosition = new DotPosition();
                ButtonPosition.X = input / 100;
                ButtonPosition.Y = (input % 100) - 1;
                return ButtonPosition;
            }
            catch (Exception e)
            {
                log.Error("Converting Single Failed", e);
                StopTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        DotViewControl.CloseWindow();
                        break;
                }
                // The fallback position (1,1) is returned so the caller's list still gets an
                // entry.
                ButtonPosition = new DotPosition();
                ButtonPosition.X = 1;
                ButtonPosition.Y = 1;
                return ButtonPosition;
            }
        }

        /// <summary>
        /// Metoda tworząca tablicę podaną używaną w algorytmie generowania nowej pozycji
        /// </summary>
        public void createTableToConvert()
        {
            try
            {
            log.Debug("Creating Tables to Convert");
            // Entries are separated by exactly one space. int.Parse drops leading zeros, so 0907
            // becomes 907 and converts to X 9, Y 6. An empty or non-numeric piece throws
            // FormatException and ends in the handler below.
            TestTable = new List<int>();

            TableToConvert = new List<int>();
            
            string TableToConvertstring = "0403 1311 0214 1106 1803 0205 0709 0110 1011 0605 0512 1408 0413 0904 0213 1813 1814 1210 1606 1414 1410 1806 0504 1308 1103 1609 0601 0707 0713 1604 1406 0705 1614 0712 1514 1407 1513 1302 0812 0202 1114 1805 1014 1801 1509 0911 1502 1513 0306 0401 0906 1010 0914 0912 0905 0511 1801 0712 1002 1506 1503 0707 0312 1601 1613 1012 0807 1414 0609 1103 1611 0905 1314 0912 1814 0514 0308 0403 1311 0214 1106 1803 0205 0709 0110 1011 0605 0512 1408 0413 0904 0213 1813 1814 1210 1606 1414 1410 1806 0504 1308 1103 1609 0601 0707 0713 1604 1406 0705 1614 0712 1514 1407 1513 1302 0812 0202 1114 1805 1014 1801 1509 0911 1502 1513 0306 0401 0906 1010 0914 0912 0905 0511 1801 0712 1002 1506 1503 0707 0312 1601 1613 1012 0807 1414 0609 1103 1611 0905 1314 0912 1814 0514 0308";
            // The practice string holds eleven entries, so practice takes eleven hits.
            string TestTablestring = "0403 1311 0214 1106 1803 0205 0709 0110 1011 0605 0512";

            string[] subs = TableToConvertstring.Split(' ');
            string[] subs2 = TestTablestring.Split(' ');
            foreach (var i in subs)
            {
                TableToConvert.Add(int.Parse(i));
            }
            foreach (var i in subs2)
            {
                TestTable.Add(int.Parse(i));
            }
            }
            catch (Exception e)
            {
                log.Error("Creating Tables to covert failed", e);
                StopTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        DotViewControl.CloseWindow();
                        break;
                }
            }
        }

        /// <summary>
        /// Pokazuje okno z instrukcjami oraz zmienia tekst w przycisku na: "Rozumiem" lub 
        /// inny podany w argumencie buttonText
        /// </summary>
        /// <param name="instruction"></param>
        /// <param name="buttonText"></param>
        public void ShowInstructions(string instruction, string buttonText = "Rozumiem")
        {
            try
            {
                log.Debug("Show Instructions called");
                // Each call creates a new window and view model. ShowDialog blocks the caller
                // until the window closes, which keeps the constructor, ButtonPress and
                // compileResults waiting for the user.
                instructionsView = new InstructionsView();
                // instructionsWindow is set so the dialog's Dismiss can close this very window.
                instructionsVM = new InstructionsViewModel()
                {InstructionText = instruction, instructionsWindow = instructionsView, ButtonText = buttonText };
                instructionsView.DataContext = instructionsVM;
                instructionsView.ShowDialog();
            }
            catch (Exception e)
            {
                log.Error("Show instructions failed", e);
                StopTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        DotViewControl.CloseWindow();
                        break;
                }
            }
        }
        /// <summary>
        /// Metoda która inkrementuje licznik kliknięć w czasie testu właściwego.
        /// </summary>
        public void MouseClick()
        {
            // Clicks during practice are not counted, so ClicksTotal covers only the measured run.
            if (!testing)
                ClicksTotal = ClicksTotal + 1;
        }

    }
}
