/*
 * Runs one session of a reverse-order square memory test: squares are darkened one at a time, then
 * the clicked squares are checked against that order reversed. NextQuestion is the single entry
 * point for advancing, whether it starts the practice round, repeats it, moves to the next of the
 * twelve fixed trials or finishes the session. A 100 ms DispatcherTimer drives the presentation
 * and hands over to the answer phase, where a 10 ms timer measures reaction times. The null or
 * non-null state of CurrentAnswerSequence, together with InTraining and currentQuestion, decides
 * which step NextQuestion takes. After the last trial, counts and average times are packed into a
 * ResultData record for the selected patient and the window is closed through the ISquares view.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using Immediate.Orvar.Models;
using Immediate.Orvar.Views;
using Immediate.Orvar.Data.DataObjects;

namespace Immediate.Orvar.ViewModel
{
    /// <summary>
    /// Every method that can fail follows the same pattern: log the exception, show a modal error
    /// box and close the test window through SquaresViewControl. The method then returns normally,
    /// or with a fallback value, so any caller keeps running after the window is asked to close.
    /// </summary>
    public class SquaresViewModel : ViewModelBase
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        public InstructionsViewModel instructionsVM;
        public InstructionsView instructionsView;
        /// <summary>
        /// Square states are changed through this view interface by button name, and the window is
        /// closed through it too; the constructor sets it before anything else that can fail.
        /// </summary>
        public ISquares SquaresViewControl
        {
            get;set;
        }
       
        private Patient _selectedPatient;
        public Patient SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                _selectedPatient = value;
                RaisePropertyChanged("SelectedPatient");
            }
        }
        /// <summary>
        /// Set to true by the constructor and cleared only when the practice answer is verified
        /// correct; while it is true, NextQuestion stays in the practice branch and VerifyAnswer
        /// leaves the score counters unchanged.
        /// </summary>
        public bool InTraining;
        /// <summary>
        /// Index into Test of the trial being shown; it stays at -1 through practice, and once it
        /// passes 11 the results are compiled.
        /// </summary>
        public int currentQuestion;
        /// <summary>
        /// Index of the next square to darken in CurrentQuestionSequence during presentation;
        /// AskQuestion resets it to 0.
        /// </summary>
        public int CurrentPosition;
        public bool _nextQuestionEnabled;
        public bool NextQuestionEnabled
        {
            get { return _nextQuestionEnabled; }
            set
            {
                _nextQuestionEnabled = value;
                RaisePropertyChanged("NextQuestionEnabled");
            }
        }
        public bool _buttonsEnabled;
        public bool ButtonsEnabled
        {
            get { return _buttonsEnabled; }
            set
            {
                _buttonsEnabled = value;
                RaisePropertyChanged("ButtonsEnabled");
            }
        }       
        /// <summary>
        /// Squares of the current round in darkening order; for a trial this is the same list
        /// object held in Test, not a copy.
        /// </summary>
        public List<int> CurrentQuestionSequence { get; set; }
        /// <summary>
        /// Working list that CreateTest fills for each trial; after CreateTest it refers to the
        /// same list as Test[11].
        /// </summary>
        public List<int> Sequence { get; set; }
        /// <summary>
        /// Squares clicked in the current round, in click order and without duplicates because
        /// clicks toggle; null means no answer phase has been set up since the last advance, which
        /// NextQuestion relies on.
        /// </summary>
        public List<int> CurrentAnswerSequence { get; set; }

        public List<List<int>> Test { get; set; }
        /// <summary>
        /// One entry per timed trial in order; a trial with no clicks is stored as a single 0.
        /// </summary>
        public List<List<int>> Answers { get; set; }

        public string _lastPressed;
        public string LastPressed
        {
            get { return _lastPressed; }
            // The assigned value is ignored; the text is always rebuilt from
            // CurrentAnswerSequence, so any assignment just refreshes the display.
            set
            {
                _lastPressed = "";
                for (int i = 0; i < CurrentAnswerSequence.Count; i++)
                {


                // Each index is followed by a space, so clicks 12, 11, 7 give "12 11 7 " with a
                // trailing space.
                _lastPressed = _lastPressed + CurrentAnswerSequence[i].ToString() + " ";


                }
                RaisePropertyChanged("LastPressed");
            }
        }

        /// <summary>
        /// Shared by StartTimer and StartTestTimer; StopTimer stops whichever one this field refers
        /// to at the time.
        /// </summary>
        private DispatcherTimer timer = null;
        private int duration;
        private int timeElapsed;

        /// <summary>
        /// Used both as the tick interval in milliseconds and as the amount each tick adds to
        /// TimeElapsed, so TimeElapsed approximates milliseconds as long as the two stay equal.
        /// </summary>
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

        /// <summary>
        /// Starts a plain counter that only adds Duration to TimeElapsed on each tick and does not
        /// darken any squares.
        /// </summary>
        public void StartTimer()
        {
            try
            {
                log.Debug("Started Timer");
                TimeElapsed = 0;
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(Duration);
                timer.Tick += TimerTick;
                timer.Start();
            }
            catch (Exception ex)
            {
                log.Error("Starting Timer failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }
        }
        /// <summary>
        /// Starts the presentation clock whose ticks darken squares and finally open the answer
        /// phase; Duration has to be set beforehand, and AskQuestion sets it to 100.
        /// </summary>
        public void StartTestTimer()
        {
            try
            {

                log.Debug("Starting Test Timer");
                TimeElapsed = 0;
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(Duration);
                timer.Tick += TimerTestTick;
                timer.Start();

            }
            catch (Exception ex)
            {
                log.Error("Starting Test Timer Failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }
        }
        public void StopTimer()
        {
            try
            {
                log.Debug("Stopping Timer");
                // The null check lets this run more than once, or before any timer was started,
                // without error.
                if (timer != null)
                {
                    timer.Stop();
                    timer = null;
                }

            }
            catch (Exception ex)
            {
                log.Error("Stopping Timer Failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }
        }
        private void TimerTick(object send, EventArgs e)
        {
            TimeElapsed = TimeElapsed + Duration;
        }
        /// <summary>
        /// Each tick adds Duration; once TimeElapsed reaches 1000 the next square is darkened and
        /// the count starts again, so squares appear about one second apart.
        /// </summary>
        private void TimerTestTick(object send, EventArgs e)
        {
            try
            {
                TimeElapsed = TimeElapsed + Duration;
                if (TimeElapsed >= 1000)
                {
                    // Darkened squares are not cleared here, so the whole pattern builds up on
                    // screen until SetupForAnswer clears it.
                    if (CurrentPosition < CurrentQuestionSequence.Count)
                    {
                        ChangeButton(CurrentQuestionSequence[CurrentPosition]);
                        CurrentPosition++;
                        TimeElapsed = 0;
                    }
                    else
                    {
                        // After the last square the count keeps running to 4000 before answering
                        // opens; for a three-square round with 100 ms ticks the squares darken
                        // near 1 s, 2 s and 3 s and the answer phase opens near 7 s.
                        if (TimeElapsed >= 4000)
                        {
                            TimeElapsed = 0;
                            // Stopping before SetupForAnswer keeps later ticks from calling it
                            // again for the same round.
                            StopTimer();
                            SetupForAnswer();
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                log.Error("Test Timer Tick failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }
            }
        }

        /// <summary>
        /// Reaction clock for the answer phase, separate from the presentation timer so the two
        /// counts don't interfere.
        /// </summary>
        private DispatcherTimer smalltimer = null;
        private int smallduration;
        private int smalltimeElapsed;

        /// <summary>
        /// Tick interval and per-tick increment of the reaction clock, in milliseconds;
        /// smallStartTimer always sets it to 10.
        /// </summary>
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

        /// <summary>
        /// Restarts the reaction clock from zero; any running instance is stopped first, so only
        /// one adds to smallTimeElapsed at a time.
        /// </summary>
        public void smallStartTimer()
        {
            try
            {
                log.Debug("Starting small Timer");
                if (smalltimer != null)
                {
                    smalltimer.Stop();
                }
                smallTimeElapsed = 0;
                // The elapsed value is the number of ticks handled times 10, so it follows the
                // dispatcher's tick delivery rather than a clock reading.
                smallDuration = 10;
                smalltimer = new DispatcherTimer();
                smalltimer.Interval = TimeSpan.FromMilliseconds(smallDuration);
                smalltimer.Tick += smallTimerTick;
                smalltimer.Start();
            }
            catch (Exception ex)
            {
                log.Error("Starting small timer failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }
        }
        public void smallStopTimer()
        {
            try
            {
                log.Debug("Stopping Small Timer");
                if (smalltimer != null)
                {
                    // Clearing the reference after stopping lets smallStartTimer and repeated
                    // calls here tell that no reaction clock is active.
                    smalltimer.Stop();
                    smalltimer = null;
                }

            }
            catch (Exception ex)
            {
                log.Error("Stopping Small Timer Failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }
        }
        private void smallTimerTick(object send, EventArgs e)
        {
            smallTimeElapsed = smallTimeElapsed + smallDuration;
        }

        public string _buttonText;
        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                RaisePropertyChanged("ButtonText");
            }
        }
        /// <summary>
        /// Trials answered in exact reverse order; only counted outside practice.
        /// </summary>
        public int correctSequences;
        /// <summary>
        /// Trials whose clicked squares match the shown ones; a fully correct trial also counts
        /// here, so this is never below correctSequences.
        /// </summary>
        public int correctLayouts;
        /// <summary>
        /// Reaction clock reading taken each time NextQuestion advances past a timed trial,
        /// averaged into averageTime.
        /// </summary>
        public List<int> reactions;
        /// <summary>
        /// Reaction clock reading at the first click of each timed round, averaged into
        /// averageFirstReactionTime.
        /// </summary>
        public List<int> firstReactions;
        /// <summary>
        /// The order of setup matters: the view is stored before CreateTest because every error
        /// path closes the window through it, and the instructions dialog comes last because it is
        /// modal and holds the constructor until it is closed.
        /// </summary>
        public SquaresViewModel(ISquares _squaresViewControl)
        {

            reactions = new List<int>();
            firstReactions = new List<int>();
            correctLayouts = 0;
            correctSequences = 0;
            InTraining = true;
            ButtonText = "Rozpocznij";
            SquaresViewControl = _squaresViewControl;
            CreateTest();
            // -1 marks that no timed trial has begun; NextQuestion only records an answer when
            // this is above -1.
            currentQuestion = -1;
            NextQuestionCommand = new RelayCommand(NextQuestion);
            NextQuestionEnabled = true;
            ButtonClickCommand = new RelayCommand<object>(OnButtonClick);
            // Shown modally, so nothing is presented until the instructions window is closed; the
            // first NextQuestion then starts practice.
            ShowInstructions("Zadanie polega na zapamiętaniu ułożenia klocków. Na ekranie zobaczysz szare kwadraty. Po chwili niektóre zaciemnią się. Gdy zaciemnienia znikną, Ty klikniesz na te kwadraty, które wcześniej były zaciemnione, ale w odwrotnej kolejności niż ta, w której się zaciemniały. Ten, który pojawił się jako ostatni, ty zaznaczysz jako pierwszy. Ten, który pojawił się jako pierwszy, u Ciebie będzie ostatnim.","Rozumiem");
            



        }

        /// <summary>
        /// Builds the twelve fixed trials in order, two each of length 3, 4, 5, 6, 7 and 8; each
        /// number is a square index from 1 to 16 as mapped by FindButtonByInt, listed in darkening
        /// order.
        /// </summary>
        public void CreateTest()
        {
            try
            {
                log.Debug("Creating Test Started");
                Test = new List<List<int>>();
                Answers = new List<List<int>>();
                for (int i = 0; i < 12; i++)
                {
                    // A new list on each pass gives every trial its own list object inside Test.
                    Sequence = new List<int>();
                    switch (i)
                    {
                        case 0:
                            Sequence.Add(7);
                            Sequence.Add(11);
                            Sequence.Add(12);
                            break;
                        case 1:
                            Sequence.Add(10);
                            Sequence.Add(5);
                            Sequence.Add(3);
                            break;
                        case 2:
                            Sequence.Add(2);
                            Sequence.Add(6);
                            Sequence.Add(7);
                            Sequence.Add(8);
                            break;
                        case 3:
                            Sequence.Add(16);
                            Sequence.Add(10);
                            Sequence.Add(12);
                            Sequence.Add(1);
                            break;
                        case 4:
                            Sequence.Add(5);
                            Sequence.Add(6);
                            Sequence.Add(2);
                            Sequence.Add(3);
                            Sequence.Add(7);
                            break;
                        case 5:
                            Sequence.Add(1);
                            Sequence.Add(11);
                            Sequence.Add(13);
                            Sequence.Add(15);
                            Sequence.Add(16);
                            break;
                        case 6:
                            Sequence.Add(14);
                            Sequence.Add(10);
                            Sequence.Add(6);
                            Sequence.Add(7);
                            Sequence.Add(8);
                            Sequence.Add(12);
                            break;
                        case 7:
                            Sequence.Add(16);
                            Sequence.Add(2);
                            Sequence.Add(9);
                            Sequence.Add(11);
                            Sequence.Add(8);
                            Sequence.Add(4);
                            break;
                        case 8:
                            Sequence.Add(13);
                            Sequence.Add(14);
                            Sequence.Add(10);
                            Sequence.Add(6);
                            Sequence.Add(7);
                            Sequence.Add(3);
                            Sequence.Add(2);
                            break;
                        case 9:
                            Sequence.Add(8);
                            Sequence.Add(1);
                            Sequence.Add(2);
                            Sequence.Add(9);
                            Sequence.Add(11);
                            Sequence.Add(15);
                            Sequence.Add(14);
                            break;
                        case 10:
                            Sequence.Add(16);
                            Sequence.Add(12);
                            Sequence.Add(8);
                            Sequence.Add(7);
                            Sequence.Add(6);
                            Sequence.Add(2);
                            Sequence.Add(3);
                            Sequence.Add(4);
                            break;
                        case 11:
                            Sequence.Add(13);
                            Sequence.Add(6);
                            Sequence.Add(1);
                            Sequence.Add(4);
                            Sequence.Add(3);
                            Sequence.Add(12);
                            Sequence.Add(15);
                            Sequence.Add(16);

                            break;
                    }
                    Test.Add(Sequence);
                }
            }
            catch (Exception ex)
            {
                log.Error("Creating test failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }
        }
        public RelayCommand NextQuestionCommand { get; set; }
        public RelayCommand<Object> ButtonClickCommand { get; set; }
        /// <summary>
        /// Handles a square click during the answer phase: the first click of a round stores its
        /// reaction time, then the square is toggled in CurrentAnswerSequence and on screen.
        /// </summary>
        public void OnButtonClick(Object buttonNumber)
        {
            try
            {
                log.Debug("On Button click command called");
                // Clicks are ignored while squares are being presented, because AskQuestion clears
                // this flag and only SetupForAnswer sets it again.
                if (ButtonsEnabled)
                {
                    // AskQuestion sets first to true, so exactly one first-click time is stored
                    // per timed round, even when that click deselects a square; practice rounds
                    // store none.
                    if (first && !InTraining)
                    {
                        firstReactions.Add(smallTimeElapsed);
                        first = false;
                    }
                    log.Trace("OnButtonClickCalled");
                    // The command parameter is parsed from its string form, so it has to be the
                    // square's number; anything else throws and ends the test through the handler
                    // below.
                    int i = int.Parse(buttonNumber.ToString());

                    // Clicking a chosen square again removes it, so CurrentAnswerSequence never
                    // holds duplicates and keeps the order of the remaining clicks.
                    if (CurrentAnswerSequence.Contains(i))
                    {
                        CurrentAnswerSequence.Remove(i);
                        ClearButton(i);
                        LastPressed = "update";

                    }
                    else
                    {
                        CurrentAnswerSequence.Add(i);
                        ChangeButton(i);
                        LastPressed = "update";
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("On button click failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }

        }
        /// <summary>
        /// Sets up the fixed practice round of squares 2, 6 and 10, which is not among the Test
        /// trials and leaves currentQuestion unchanged.
        /// </summary>
        public void TrainingSequence()
        {
            try
            {
                log.Debug("Creating test sequence");
                CurrentQuestionSequence = new List<int>();
                CurrentQuestionSequence.Add(2);
                CurrentQuestionSequence.Add(6);
                CurrentQuestionSequence.Add(10);
                AskQuestion();
            }
            catch (Exception ex)
            {
                log.Error("test sequence failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }
        }
        /// <summary>
        /// Marks that the current round has not yet had a click; AskQuestion sets it and
        /// OnButtonClick clears it.
        /// </summary>
        public bool first;
        /// <summary>
        /// Starts presenting CurrentQuestionSequence, which has to be set beforehand; the timer
        /// ticks then take over and call SetupForAnswer once the round has been shown.
        /// </summary>
        public void AskQuestion()
        {
            try
            {
                log.Debug("Ask Question called");
                first = true;
                // Clearing first removes any marks left by the previous answer before the new
                // pattern is drawn.
                ClearAllButtons();
                // Both the squares and the advance button are disabled during presentation, and
                // only SetupForAnswer enables them again.
                ButtonsEnabled = false;
                NextQuestionEnabled = false;
                // Gives 100 ms ticks, so TimerTestTick's thresholds of 1000 and 4000 mean about
                // one and four seconds.
                Duration = 100;
                CurrentPosition = 0;
                StartTestTimer();

            }
            catch (Exception ex)
            {
                log.Error("Ask Question Failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }
            }
        }
        /// <summary>
        /// Darkens one square through the view, addressed by the name FindButtonByInt builds.
        /// </summary>
        public void ChangeButton(int i)
        {
            SquaresViewControl.ChangeButton(FindButtonByInt(i));
        }
        public void ClearButton(int i)
        {
            SquaresViewControl.ClearButton(FindButtonByInt(i));
        }
        /// <summary>
        /// Maps square numbers 1 to 16 to the names Btn1 to Btn16; for example 11 becomes "Btn11".
        /// </summary>
        public string FindButtonByInt(int i)
        {
            try
            {
                log.Debug("Find Button called");
                string name = "";
                switch (i)
                {
                    case 1:
                        name = "Btn1";
                        break;
                    case 2:
                        name = "Btn2";
                        break;
                    case 3:
                        name = "Btn3";
                        break;
                    case 4:
                        name = "Btn4";
                        break;
                    case 5:
                        name = "Btn5";
                        break;
                    case 6:
                        name = "Btn6";
                        break;
                    case 7:
                        name = "Btn7";
                        break;
                    case 8:
                        name = "Btn8";
                        break;
                    case 9:
                        name = "Btn9";
                        break;
                    case 10:
                        name = "Btn10";
                        break;
                    case 11:
                        name = "Btn11";
                        break;
                    case 12:
                        name = "Btn12";
                        break;
                    case 13:
                        name = "Btn13";
                        break;
                    case 14:
                        name = "Btn14";
                        break;
                    case 15:
                        name = "Btn15";
                        break;
                    case 16:
                        name = "Btn16";
                        break;
                }

                // A number outside 1 to 16 matches no case and returns the empty string, which is
                // passed on to the view as it is.
                return name;

            }
            catch (Exception ex)
            {
                log.Error("FindButtonFailed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }
                return null;
            }
        }
        /// <summary>
        /// Opens the answer phase: starts the reaction clock, removes the shown pattern, gives the
        /// round a fresh empty answer list and allows clicks and advancing.
        /// </summary>
        public void SetupForAnswer()
        {
            try
            {
                log.Debug("Setting Up answer started");
                smallStartTimer();
                ClearAllButtons();
                // A non-null list here is what tells NextQuestion that an answer phase has taken
                // place for this round.
                CurrentAnswerSequence = new List<int>();
                ButtonsEnabled = true;
                NextQuestionEnabled = true;

            }
            catch (Exception ex)
            {
                log.Error("Setting up answer failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }
            }
        }
        /// <summary>
        /// Covers every square index from 1 to 16, the same range FindButtonByInt maps.
        /// </summary>
        public void ClearAllButtons()
        {
            for (int i = 1; i < 17; i++)
            {

                ClearButton(i);

            }
        }
        /// <summary>
        /// Returns true only when the answer is the question in reverse; outside practice it also
        /// updates correctSequences and correctLayouts.
        /// </summary>
        public bool VerifyAnswer()
        {
            try
            {
                log.Debug("Answer Verification Started");
                bool correct = true;
                // A length mismatch already makes the result false; when no squares were clicked
                // the loop below doesn't run at all.
                if (CurrentAnswerSequence.Count != CurrentQuestionSequence.Count)
                {
                    correct = false;
                }
                for (int i = 0; i < CurrentAnswerSequence.Count; i++)
                {
                    // With a length mismatch the loop stops at its first step, before any
                    // CheckLayout call, so no layout credit can be given for a wrong number of
                    // squares.
                    if (CurrentAnswerSequence.Count != CurrentQuestionSequence.Count)
                    {
                        correct = false;
                        break;
                    }
                    // Question position i is compared with answer position Count-1-i; for question
                    // 7, 11, 12 the correct clicks are 12, 11, 7, so i = 0 compares 7 with the
                    // third click.
                    if (CurrentQuestionSequence[i] != CurrentAnswerSequence[CurrentAnswerSequence.Count - 1 - i])
                    {
                        correct = false;
                        // CheckLayout runs only at the first mismatched position, so a wrong order
                        // with the right squares still earns layout credit.
                        if (!InTraining)
                        {
                            CheckLayout();
                        }
                        break;
                    }
                }
                if (!InTraining)
                {
                    // A fully reversed answer gives both credits here, since CheckLayout is
                    // reached only on a mismatch.
                    if (correct == true)
                    {
                        correctSequences++;
                        correctLayouts++;

                    }

                }
                return correct;

            }
            catch (Exception ex)
            {
                log.Error("Answer Verification failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }
                return false;
            }
        }
        /// <summary>
        /// Gives layout credit when the answer has the same number of squares as the question and
        /// contains each of them; because answers hold no duplicates, this means the same squares
        /// in any order.
        /// </summary>
        public void CheckLayout()
        {
            try
            {
                log.Debug("Checking Layout called");
                bool correct = true;
                if (CurrentQuestionSequence.Count == CurrentAnswerSequence.Count)
                {
                    foreach (int i in CurrentQuestionSequence)
                    {
                        if (!CurrentAnswerSequence.Contains(i))
                        {
                            correct = false;
                        }
                    }
                }
                else
                {
                    correct = false;
                }
                if (correct)
                {
                    correctLayouts++;
                }
            }
            catch (Exception ex)
            {
                log.Error("Checking Layout failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }
            }
        }
        /// <summary>
        /// Advances the session; the branch taken depends on InTraining, currentQuestion and
        /// whether CurrentAnswerSequence is null.
        /// </summary>
        public void NextQuestion()
        {
            try
            {
                log.Debug("Next Question Called");
                if (InTraining)
                {
                    // A null answer list means practice hasn't been shown yet or is about to be
                    // repeated, so the practice round starts.
                    if (CurrentAnswerSequence == null)
                    {
                        ButtonText = "Potwierdź";
                        TrainingSequence();
                    }
                    else
                    {

                        // A wrong practice answer leaves InTraining set, so the recursive call
                        // below shows practice again; a right one ends practice after a modal
                        // prompt.
                        if (VerifyAnswer())
                        {
                            log.Trace("Finishing test sequence");
                            InTraining = false;
                            ShowInstructions("Aby rozpocząć badanie właściwe przekaż myszkę badanemu i naciśnij przycisk Enter na klawiaturze. Badanie rozpocznie się automatycznie.", "Rozpocznij");


                        }
                        // Clearing the list and calling again sends control back through this
                        // method: either a new practice round or, after practice, the first timed
                        // trial.
                        CurrentAnswerSequence = null;
                        NextQuestion();
                    }
                }
                else
                {
                    // At -1 no trial has been shown yet, so there is no answer to record.
                    if (currentQuestion > -1)
                    {
                        if (CurrentAnswerSequence != null)
                        {
                            // An empty answer, or no answer phase at all, is stored as a new list
                            // holding just 0, and that list also becomes CurrentAnswerSequence, so
                            // VerifyAnswer marks it wrong.
                            if (CurrentAnswerSequence.Count == 0)
                            {
                                CurrentAnswerSequence = new List<int>();
                                CurrentAnswerSequence.Add(0);
                                Answers.Add(CurrentAnswerSequence);
                            }
                            else
                            {
                                log.Trace("Registering answer");
                                Answers.Add(CurrentAnswerSequence);
                            }

                        }
                        else
                        {
                            CurrentAnswerSequence = new List<int>();
                            CurrentAnswerSequence.Add(0);
                            Answers.Add(CurrentAnswerSequence);
                        }
                        // The return value isn't needed here; the call matters for updating the
                        // score counters.
                        VerifyAnswer();
                        // Stores the reaction clock reading at the moment of advancing, which is
                        // how long the trial's answer phase ran; practice is never stored.
                        reactions.Add(smallTimeElapsed);

                    }
                    CurrentAnswerSequence = null;
                    currentQuestion++;
                    // currentQuestion goes from 0 to 11, so the twelfth advance after practice
                    // ends the test.
                    if (currentQuestion > 11)
                    {
                        smallStopTimer();
                        compileResults();
                        log.Trace("Compile Result Success, closing test");
                        SquaresViewControl.CloseWindow();
                    }
                    else
                    {
                        // The trial's list is used directly, and AskQuestion needs it in place
                        // before presentation starts.
                        CurrentQuestionSequence = Test[currentQuestion];
                        AskQuestion();


                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Next Question Failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }
        }

        /// <summary>
        /// Packs the counters and averaged times into a ResultData record, passes it with
        /// SelectedPatient to ResultDataCompilator.SquaresResults, and then shows a modal
        /// completion notice before NextQuestion closes the window.
        /// </summary>
        public void compileResults()
        {
            try
            {
                log.Debug("Compile Results called");
                ResultData result = new ResultData();
                
                result.correctAnswers = correctSequences;
                result.correctLayouts = correctLayouts;
                // The escaped characters give dots in the date and a semicolon between hour and
                // minute; HH is the 24-hour clock, so 14:05 is written 14;05.
                result.date = DateTime.Now.ToString("dd\\.MM\\.yyyy HH\\;mm");
                result.averageTime = getAverage(reactions);
                result.averageFirstReactionTime = getAverage(firstReactions);
                result.testType = "squares";
                ResultDataCompilator c = new ResultDataCompilator();
                c.SquaresResults(result, SelectedPatient);
                ShowInstructions("Test zakończony", "ok");
            }
            catch (Exception ex)
            {
                log.Error("Compile results failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }

        }
        /// <summary>
        /// Returns the integer mean, truncated toward zero, or 0 for an empty list; for example
        /// 250, 300 and 301 sum to 851, and 851 / 3 gives 283.
        /// </summary>
        public int getAverage(List<int> list)
        {
            try
            {
                log.Debug("Get Average called");
                int result = 0;
                foreach (int a in list)
                {
                    result = result + a;
                }
                // Checking the count before dividing keeps an empty list from causing a division
                // by zero.
                if (list.Count == 0)
                {
                    result = 0;
                }
                else
                {
                    result = result / list.Count;
                }
                return result;
            }
            catch (Exception ex)
            {
                log.Error("Get Average failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }
                return 0;
            }
        }
        /// <summary>
        /// Shows the given text in a new modal InstructionsView with the given button caption; the
        /// caller is held until the window closes.
        /// </summary>
        public void ShowInstructions(string instruction, string buttonText="Rozumiem")
        {
            try
            {
                log.Debug("Show instructions called");
                instructionsView = new InstructionsView();
                // The view model gets a reference to its own window, so InstructionsViewModel can
                // close it.
                instructionsVM = new InstructionsViewModel { InstructionText = instruction, instructionsWindow = instructionsView, ButtonText=buttonText };
                instructionsView.DataContext = instructionsVM;
                instructionsView.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error("Show instructions failed", ex);
                var x = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);
                switch (x)
                {
                    case MessageBoxResult.OK:
                        SquaresViewControl.CloseWindow();
                        break;
                    default:
                        break;

                }

            }

        }
    }
}
