/*
 * Runs a two-phase shape-sequence test inside one view model: a practice pass over EntrySequence,
 * then a scored pass over TestSequence. CreateTest turns the hard-coded digit tables into the two
 * item lists, and the constructor shows the instructions and starts the practice on a 10 ms timer.
 * Each small tick calls ImageChange, which uses the item stopwatch to reveal the asterisk, hide
 * and score the item, and call ChangePicture to advance. Clicks go through MouseClick, which reads
 * the flags that ChangePicture and ImageChange share. The scored pass ends at the last item or
 * after 23 minutes, whichever comes first, and LastTick then saves the totals.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;
using System.Windows.Input;
using Immediate.Orvar.Helpers;
using Immediate.Orvar.Messages;
using Immediate.Orvar.Models;
using Immediate.Orvar.Views;
using NLog;
using Immediate.Orvar.Data.DataObjects;

namespace Immediate.Orvar.ViewModel
{
    public class ConstantMonitorViewModel : ViewModelBase
    {
        #region Logger

        private static Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Propertis and Methods

        #region Vars

        /// <summary>
        /// One-second timer whose only job is to end the scored pass once its stopwatch reaches the
        /// time cap; it is started only for the scored pass.
        /// </summary>
        private DispatcherTimer timer = null;
        /// <summary>
        /// Polling timer with a 10 ms interval, running in both passes. Every show, hide and
        /// asterisk decision reads the smallWatch stopwatch rather than counting ticks, because
        /// DispatcherTimer ticks can arrive late.
        /// </summary>
        private DispatcherTimer smallTimer = null;

        /// <summary>
        /// Both stopwatches are set to null by the Stop methods, so any use after a stop throws and
        /// lands in that method's error handler.
        /// </summary>
        private Stopwatch watch = null;
        private Stopwatch smallWatch = null;

        public InstructionsViewModel instructionsVM;
        public InstructionsView instructionsView;
        /// <summary>
        /// Window handle, used to close the window at the end of the test and in every error
        /// handler.
        /// </summary>
        public IConstantMonitor ConstantMonitorViewControl;

        /// <summary>
        /// True while the item on screen carries the asterisk. It is set in ChangePicture and
        /// cleared once the item is hidden at 1065 ms.
        /// </summary>
        public bool asterisked;
        /// <summary>
        /// True from the moment an item is shown until it is hidden at 1065 ms. A click is timed
        /// and can count as a hit only while this is true.
        /// </summary>
        public bool question;
        /// <summary>
        /// Expected to be "1" or "2". It chooses the digit tables, the instruction text and the
        /// saved test type.
        /// </summary>
        public string level;

        #endregion

        #region Variables

        private Patient _selectedPatient;
        private Visibility _asteriskVisible;
        private Visibility _pictureVisible;
        /// <summary>
        /// The fields from here down back the notifying properties below. TimeElapsed and
        /// SmallTimeElapsed add up nominal tick intervals, while the stopwatch fields hold measured
        /// milliseconds.
        /// </summary>
        private Int32 duration;
        private Int32 smallDuration;
        private Int32 timeElapsed;
        private Int64 stopwatchTime;
        private Int64 smallStopwatchTime;
        private Int64 totalSmallStopwatchTime;
        private Int32 smallTimeElapsed;

        #endregion

        #region Images
        /// <summary>
        /// ChangePicture decides what the next item is by comparing these pack URIs with item urls
        /// as strings. Items must therefore carry exactly these constants.
        /// </summary>
        private const string square = "pack://application:,,,/Images/Square.png";
        private const string plus = "pack://application:,,,/Images/plus.png";
        private const string triangle = "pack://application:,,,/Images/triangle.png";
        private const string Circle = "pack://application:,,,/Images/Circle.png";
        private const string asterisk = "pack://application:,,,/Images/gwiazdka.png";
        #endregion

        #region Results
        /// <summary>
        /// Running totals that LastTick copies into ResultData. Hits are added in both MouseClick
        /// and ImageChange.
        /// </summary>
        public int ClicksTotal;
        public int overreactions;
        public int correctAnswers;
        public int noReactions;
        #endregion

        /// <summary>
        /// Set by ChangePicture before an item is shown. It is true only when the item about to
        /// appear is a plain plus that follows a square, which makes a click on it a hit.
        /// </summary>
        public bool currentAnswerResult;
        /// <summary>
        /// False means the shown item still awaits a verdict. ChangePicture clears it only for a
        /// plus without an asterisk that follows a square, or for an asterisk item that follows a
        /// square. It is set back to true by a click or by the scoring at 1065 ms, so every other
        /// item can never add to the no-reaction count.
        /// </summary>
        public bool reacted;
        /// <summary>
        /// Stops a second click on the same target from scoring again. Once it is set, further
        /// clicks fall into MouseClick's overreaction branch.
        /// </summary>
        public bool clickedOnce;

        /// <summary>
        /// Index of the item on screen in whichever sequence is active. It is -1 between the
        /// practice and the scored pass, so that the first ChangePicture call of the scored pass
        /// skips scoring and shows index 0.
        /// </summary>
        public int testPosition;

        /// <summary>
        /// Reaction times in milliseconds, measured from the moment the clicked item appeared. Both
        /// hits and wrong clicks made while question is true are added.
        /// </summary>
        public List<int> times;

        /// <summary>
        /// True during the practice pass. ChangePicture then walks EntrySequence, and MouseClick
        /// ignores clicks.
        /// </summary>
        public bool testing;

        #endregion

        #region Properties

        public string _sourceUri;
        /// <summary>
        /// Image URI for the picture on screen. The setter raises a change notification so that
        /// bound views reload the image.
        /// </summary>
        public string SourceUri
        {
            get
            {
                return _sourceUri;
            }
            set
            {
                _sourceUri = value;
                RaisePropertyChanged("SourceUri");
            }
        }

        public Patient SelectedPatient
        {
            get
            {
                return _selectedPatient;
            }
            set
            {
                _selectedPatient = value;
                RaisePropertyChanged("SelectedPatient");
            }
        }

        /// <summary>
        /// Scored-pass items built from TableToConvert. ChangePicture reads the element after the
        /// current one to decide whether the next item is a target.
        /// </summary>
        public List<ConstantMonitorItem> TestSequence
        {
            get;
            set;
        }

        /// <summary>
        /// Practice items built from testTableConvert. They are only displayed and never scored.
        /// </summary>
        public List<ConstantMonitorItem> EntrySequence
        {
            get;
            set;
        }

        public Visibility AsteriskVisible
        {
            get
            {
                return _asteriskVisible;
            }
            set
            {
                _asteriskVisible = value;
                RaisePropertyChanged("AsteriskVisible");
            }
        }

        public Visibility PictureVisible
        {
            get
            {
                return _pictureVisible;
            }
            set
            {
                _pictureVisible = value;
                RaisePropertyChanged("PictureVisible");
            }
        }

        public Int32 Duration
        {
            get
            {
                return duration;
            }
            set
            {
                duration = value;
                RaisePropertyChanged("Duration");
            }
        }

        public Int32 SmallDuration
        {
            get
            {
                return smallDuration;
            }
            set
            {
                smallDuration = value;
                RaisePropertyChanged("SmallDuration");
            }
        }

        public Int32 TimeElapsed
        {
            get
            {
                return timeElapsed;
            }
            set
            {
                timeElapsed = value;
                RaisePropertyChanged("TimeElapsed");
            }
        }

        public Int64 StopwatchTime
        {
            get
            {
                return stopwatchTime;
            }
            set
            {
                stopwatchTime = value;
                RaisePropertyChanged("StopwatchTime");
            }
        }

        public Int64 SmallStopwatchTime
        {
            get
            {
                return smallStopwatchTime;
            }
            set
            {
                smallStopwatchTime = value;
                RaisePropertyChanged("SmallStopwatchTime");
            }
        }

        public Int64 TotalSmallStopwatchTime
        {
            get
            {
                return totalSmallStopwatchTime;
            }
            set
            {
                totalSmallStopwatchTime = value;
                RaisePropertyChanged("TotalSmallStopwatchTime");
            }
        }

        public Int32 SmallTimeElapsed
        {
            get
            {
                return smallTimeElapsed;
            }
            set
            {
                smallTimeElapsed = value;
                RaisePropertyChanged("SmallTimeElapsed");
            }
        }

        #endregion

        #region Timer Methods

        /// <summary>
        /// Resets the elapsed counters and starts a new one-second timer and stopwatch. It is
        /// called only from the CloseInstructionsMessage handler, together with StartSmallTimer.
        /// </summary>
        public void StartTimer()
        {
            try
            {
                log.Debug("Timer Started");
                TimeElapsed = 0;
                Duration = 1000;

                watch = new Stopwatch();

                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(Duration);
                timer.Tick += new EventHandler(TimerTick);
                timer.Start();

                // The stopwatch, not the timer, measures the 23-minute cap, so TimerTick compares
                // against watch.ElapsedMilliseconds.
                watch.Start();
            }
            catch(Exception e)
            {
                // Every method here handles failure the same way: it logs, stops both timers so no
                // further ticks run, shows a modal error box and then closes the window when the
                // box returns OK.
                log.Error("Timer Start Failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Starts the per-item clock. Because smallWatch starts from zero, the first picture change
        /// comes about 2130 ms after this call, once ImageChange sees the threshold.
        /// </summary>
        public void StartSmallTimer()
        {
            try
            {
                log.Debug("Small Timer Started");
                SmallTimeElapsed = 0;
                // A 10 ms interval means the 300, 1065 and 2130 ms thresholds are noticed within
                // roughly one tick, or later if the dispatcher is busy.
                SmallDuration = 10;
                TotalSmallStopwatchTime = 0;

                smallWatch = new Stopwatch();

                smallTimer = new DispatcherTimer();
                smallTimer.Interval = TimeSpan.FromMilliseconds(SmallDuration);
                smallTimer.Tick += new EventHandler(SmallTimerTick);
                smallTimer.Start();

                smallWatch.Start();
            }
            catch(Exception e)
            {
                log.Error("Starting Small Timer Failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Stops the timer and sets both the timer and the watch fields to null. The null checks
        /// make repeated calls harmless, and the error paths and end paths do call it repeatedly.
        /// </summary>
        public void StopTimer()
        {
            try
            {
                log.Debug("Stopped Timer");
                if (timer != null)
                {
                    timer.Stop();
                    timer = null;
                }

                if (watch != null)
                {
                    watch.Stop();
                    watch = null;
                }
            }
            catch(Exception e)
            {
                log.Error("Stopping Timer Failed", e);
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
            
        }

        /// <summary>
        /// Same pattern as StopTimer, for the per-item timer and stopwatch.
        /// </summary>
        public void StopSmallTimer()
        {
            try
            {
                log.Debug("Small Timer Stopping");
                if (smallTimer != null)
                {
                    smallTimer.Stop();
                    smallTimer = null;
                }

                if (smallWatch != null)
                {
                    smallWatch.Stop();
                    smallWatch = null;
                }
            }
            catch(Exception e)
            {
                log.Error("Small Timer Stopping Failed", e);
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
            
        }

        /// <summary>
        /// Adds the nominal interval to TimeElapsed and publishes the measured stopwatch time. Once
        /// the cap is reached it stops both timers and saves the results through LastTick.
        /// </summary>
        private void TimerTick(object send, EventArgs args)
        {
            try
            {

                TimeElapsed += Duration;
                StopwatchTime = watch.ElapsedMilliseconds;

                // The cap is 1000 * 60 * 23 = 1,380,000 ms. With one-second ticks, the end comes
                // on the first tick at or after that value.
                if (watch.ElapsedMilliseconds >= (1000 * 60) * 23)
                {
                    StopTimer();
                    StopSmallTimer();
                    LastTick();
                }
            }
            catch(Exception e)
            {
                log.Error("Timer tick failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
            
        }

        /// <summary>
        /// Publishes the item stopwatch time on each 10 ms tick and hands over to ImageChange,
        /// where the timing decisions are made.
        /// </summary>
        private void SmallTimerTick(object send, EventArgs args)
        {
            try
            {
                SmallTimeElapsed += SmallDuration;
                SmallStopwatchTime = smallWatch.ElapsedMilliseconds;
                ImageChange();
            }
            catch(Exception e)
            {
                log.Error("Small timer tick failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
            
        }
        #endregion

        #region Last Tick
        /// <summary>
        /// Packs the totals and the average time into ResultData and stores them for
        /// SelectedPatient through ResultDataCompilator. It then restores the cursor, shows a final
        /// modal dialog and closes the window. Its callers stop both timers first.
        /// </summary>
        public void LastTick()
        {
            try
            {
                log.Trace("Last Tick Called");
                var resultData = new ResultData();

                resultData.correctAnswers = this.correctAnswers;
                resultData.noReaction = this.noReactions;
                resultData.wrongAnswers = this.overreactions;
                resultData.averageTime = this.calculateAverageTime();
                // The backslashes escape the dots and the semicolon so they appear literally,
                // giving day.month.year followed by hour;minute.
                resultData.date = DateTime.Now.ToString("dd\\.MM\\.yyyy HH\\;mm");

                // Any level other than "1" is saved as type "CM2".
                if(level.Equals("1"))
                {
                    resultData.testType = "CM";
                }
                else
                {
                    resultData.testType = "CM2";
                }                

                var resultadd = new ResultDataCompilator();
                resultadd.CMResults(resultData, SelectedPatient);

                // The cursor was hidden for the test, so it is restored before the dialog, which
                // needs the mouse.
                Mouse.OverrideCursor = null;

                ShowInstructions("Test zakończony", "ok");

                ConstantMonitorViewControl.CloseWindow();
            }
            catch(Exception e)
            {
                log.Error("Last Tick Failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Adds up all recorded reaction times and divides by their count with integer division. An
        /// empty list gives 0 instead of dividing by zero.
        /// </summary>
        public Int32 calculateAverageTime()
        {
            try
            {
                log.Debug("Calculating Average Time");
                var averageTime = 0;

                foreach (var i in times)
                {
                    averageTime += i;
                }

                if (times.Count == 0)
                {
                    averageTime = 0;
                }
                else
                {
                    // Example: times 400, 550 and 612 add up to 1562, and 1562 / 3 = 520, because
                    // the fraction is dropped.
                    averageTime = averageTime / times.Count;
                }

                return averageTime;
            }
            catch(Exception e)
            {
                log.Error("Average Time Calculation Failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }

                // On failure the caller gets 0, but the window is already closing by then.
                return 0;
            }
        }
        #endregion

        #region Image Treatment

        /// <summary>
        /// Runs on every small tick and measures everything from the item's start on smallWatch.
        /// From 300 ms an asterisk item shows the asterisk image, and from 1065 ms the picture is
        /// hidden and an open verdict is settled. At 2130 ms the clock is reset and the next item
        /// is shown. The checks run in that order, so a late tick past 2130 ms still scores the
        /// item before moving on.
        /// </summary>
        public void ImageChange()
        {
            try
            {
                log.Debug("Image Change Called");
                // Assigned on every tick from 300 ms until 1065 ms, when asterisked is cleared.
                // The plus image shows during the first 300 ms.
                if (asterisked && !(smallWatch.ElapsedMilliseconds < 300))
                {
                    SourceUri = asterisk;
                }

                // This block runs on every tick after 1065 ms, but the scoring inside runs only
                // once per item, because it sets reacted to true.
                if (!(smallWatch.ElapsedMilliseconds < 1065))
                {
                    PictureVisible = Visibility.Hidden;

                    // Reached only if the item was armed by ChangePicture and nobody clicked.
                    if (!reacted)
                    {
                        // Leaving an asterisk item alone counts as a hit, and clickedOnce is set.
                        // Leaving a plain target alone counts as a miss.
                        if (asterisked)
                        {
                            correctAnswers++;
                            clickedOnce = true;
                        }
                        else
                        {
                            noReactions++;
                        }

                        reacted = true;
                    }

                    asterisked = false;
                    question = false;
                }

                // A full item cycle is 2130 ms: 1065 ms visible and 1065 ms blank.
                if (!(smallWatch.ElapsedMilliseconds < 2130))
                {
                    SmallTimeElapsed = 0;
                    // The time is added before Restart, so TotalSmallStopwatchTime adds up each
                    // item's actual measured length.
                    TotalSmallStopwatchTime += smallWatch.ElapsedMilliseconds;
                    smallWatch.Restart();
                    ChangePicture();
                }
            }
            catch(Exception e)
            {
                log.Error("Image Change Failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
            
        }

        /// <summary>
        /// Advances to the next item of the active sequence and shows it. In the scored pass, it
        /// first looks at the item still current and the one about to appear, to set
        /// currentAnswerResult and reacted for the coming item. When the sequence runs out, it
        /// either ends the test or switches from the practice to the scored pass.
        /// </summary>
        public void ChangePicture()
        {
            try
            {
                log.Debug("Changing Picture");
                if (!testing)
                {
                    // With testPosition at -1, just after the practice pass, there is no previous
                    // item, so scoring is skipped and the increment below lands on index 0.
                    if (testPosition > -1)
                    {
                        // Example: at the square at index 10, with a plus without an asterisk at
                        // index 11, the plus is marked as a hit target and armed. A circle at
                        // index 11 leaves both flags as they were, apart from currentAnswerResult.
                        if (TestSequence[testPosition].url == square)
                        {
                            // Reads testPosition + 1. When the square is the last item there is no
                            // next element, the indexer throws, and the catch path closes the
                            // test.
                            if (TestSequence[testPosition + 1].url == plus && !TestSequence[testPosition + 1].asterisk)
                            {
                                currentAnswerResult = true;
                                reacted = false;
                            }
                            else
                            {
                                // A square followed by an asterisk item is armed, though clicking
                                // it is wrong: ImageChange then counts a withheld click as a hit.
                                if(TestSequence[testPosition + 1].asterisk)
                                {
                                    reacted = false;
                                }
                                currentAnswerResult = false;
                            }
                        }
                        else
                        {
                            currentAnswerResult = false;
                        }
                    }

                    // The increment comes before the end check, so reaching Count means the last
                    // item has already been shown for a full cycle.
                    testPosition++;

                    if (testPosition == TestSequence.Count)
                    {
                        StopTimer();
                        StopSmallTimer();
                        LastTick();
                    }
                    else
                    {
                        // clickedOnce is cleared only in the scored pass, because practice clicks
                        // are ignored anyway.
                        clickedOnce = false;
                        AsteriskVisible = Visibility.Hidden;
                        asterisked = false;
                        // asterisked is re-derived from the item on every change, so no asterisk
                        // state carries over between items.
                        if (TestSequence[testPosition].asterisk)
                        {
                            asterisked = true;
                        }
                        question = true;
                        PictureVisible = Visibility.Visible;
                        SourceUri = TestSequence[testPosition].url;
                    }
                }
                else
                {
                    // testPosition starts at 0 from the constructor and is incremented before use,
                    // so the first practice change shows EntrySequence[1]. Until then, the circle
                    // set in the constructor is shown.
                    testPosition++;

                    // End of the practice pass. Both timers are stopped before the modal dialog,
                    // because the dialog's message loop would otherwise keep delivering ticks.
                    if (testPosition == EntrySequence.Count)
                    {
                        StopTimer();
                        StopSmallTimer();
                        // Setting -1 makes the next call skip scoring and start the scored pass at
                        // index 0. The next call comes from the CloseInstructionsMessage handler
                        // registered in the constructor.
                        testPosition = -1;
                        testing = false;
                        // The cursor is shown for the examiner while the dialog is open and hidden
                        // again afterwards for the patient.
                        Mouse.OverrideCursor = null;
                        ShowInstructions("Aby rozpocząć badanie właściwe przekaż myszkę badanemu i naciśnij przycisk Enter na klawiaturze. Badanie rozpocznie się automatycznie.", "Rozpocznij", true);
                        Mouse.OverrideCursor = Cursors.None;
                    }
                    else
                    {
                        AsteriskVisible = Visibility.Hidden;
                        asterisked = false;
                        if (EntrySequence[testPosition].asterisk)
                        {
                            asterisked = true;
                        }
                        question = true;
                        PictureVisible = Visibility.Visible;
                        SourceUri = EntrySequence[testPosition].url;
                    }
                }
            }
            catch(Exception e)
            {
                log.Error("Changing Picture failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
            
        }

        /// <summary>
        /// Shape codes for the scored pass, parsed from TesterTable.
        /// </summary>
        public List<int> TableToConvert
        {
            get;
            set;
        }

        /// <summary>
        /// Shape codes for the practice pass, parsed from EntryTable.
        /// </summary>
        public List<int> testTableConvert
        {
            get;
            set;
        }

        #region Table To Convert
        /// <summary>
        /// Fills both code lists from space-separated digit strings picked by level. Level "1" uses
        /// codes 0–3, and level "2" also uses 4. It must run before CreateTest builds the item
        /// lists.
        /// </summary>
        public void createTableToConvert()
        {
            try
            {
                log.Debug("Creating conversion table");
                TableToConvert = new List<int>();
                testTableConvert = new List<int>();

                string TesterTable = "";
                string EntryTable = "";

                // For any level other than "1" or "2", both strings stay empty. Split then yields
                // one empty entry, int.Parse throws on it, and the error path closes the test.
                if (level.Equals("1"))
                {
                    EntryTable = "2 1 0 2 3 0 3 1 0 2";

                    TesterTable = "3 2 3 2 1 0 3 1 2 3 1 0 1 3 3 1 0 2 1 0 2 1 0 3 1 3 1 2 1 0" +
                        " 2 2 2 2 3 1 0 2 3 1 0 1 1 3 2 2 2 3 2 1 0 1 1 0 1 0 3 1 0 3 1 3 2 3 1" +
                        " 0 3 1 2 3 2 2 2 3 2 3 2 1 1 0 1 3 2 3 1 0 3 2 3 2 1 2 3 2 1 0 2 3 3 2" +
                        " 3 1 2 3 3 1 0 1 3 2 1 2 1 2 2 1 0 3 1 0 1 0 2 1 0 3 2 1 0 1 0 2 3 2 2" +
                        " 2 3 3 2 1 2 3 2 3 2 1 0 1 0 3 1 3 2 2 1 0 3 2 3 2 3 1 0 3 1 2 3 3 1 3" +
                        " 1 0 2 1 3 3 2 2 3 3 1 0 2 1 0 2 3 1 0 3 1 0 2 1 0 3 2 2 2 1 3 2 3 2 2" +
                        " 3 3 2 2 1 0 1 0 3 2 1 0 2 2 3 1 0 3 2 2 1 0 2 3 3 2 2 1 0 1 0 2 1 0 3" +
                        " 2 2 3 2 2 3 2 1 3 1 0 3 2 3 1 3 1 0 3 2 2 2 1 0 1 0 3 1 0 2 2 1 0 2 3" +
                        " 1 0 3 2 3 3 1 0 1 0 2 2 3 2 3 3 3 1 0 2 1 0 3 1 1 2 1 0 1 0 1 0 3 1 2" +
                        " 1 0 1 2 2 3 1 3 1 0 1 1 3 3 3 1 3 3 1 0 3 1 0 2 3 3 1 0 1 0 3 1 0 3 2" +
                        " 3 2 3 1 0 3 1 0 2 3 2 3 1 3 3 1 3 3 2 1 2 1 2 2 1 0 1 1 0 2 1 2 2 3 1" +
                        " 2 1 2 2 3 3 3 2 3 1 0 3 1 0 1 0 2 2 3 2 1 0 3 2 3 3 1 0 2 3 3 2 3 2 2" +
                        " 2 2 2 1 0 2 3 1 1 0 3 1 0 2 3 3 1 0 1 0 3 2 1 3 3 3 1 0 2 3 3 1 0 3 1" +
                        " 0 1 2 2 1 0 3 1 0 2 2 3 1 3 1 0 2 3 2 3 2 2 1 0 2 3 2 3 2 2 3 2 2 2 1" +
                        " 2 2 3 1 2 1 2 2 1 3 2 3 1 0 3 1 0 2 3 1 0 2 2 1 0 2 1 0 3 1 1 2 3 2 2" +
                        " 3 1 0 2 2 3 2 3 3 2 2 2 2 2 2 2 1 3 1 0 2 2 3 1 0 2 1 2 2 1 0 3 3 1 0" +
                        " 3 1 2 1 0 1 0 1 1 0 3 3 1 0 3 2 3 1 0 2 3 1 0 1 0 3 3 2 3 2 2 3 2 2 2 3";
                }
                else if (level.Equals("2"))
                {
                    EntryTable = "2 1 4 2 3 0 3 1 0 2 3 1 4";

                    TesterTable = "3 2 3 2 1 0 3 1 2 3 1 4 1 3 3 1 0 2 1 4 2 1 0 3 1 3 1 2 1" +
                        " 4 2 2 2 2 3 1 0 2 3 1 4 1 1 3 2 2 2 3 2 1 4 1 1 0 1 0 3 1 0 3 1 3 2 3" +
                        " 1 0 3 1 2 3 2 2 2 3 2 3 2 1 1 0 1 3 2 3 1 0 3 2 3 2 1 2 3 2 1 0 2 3 3" +
                        " 2 3 1 2 3 3 1 4 1 3 2 1 2 1 2 2 1 0 3 1 4 1 0 2 1 4 3 2 1 4 1 4 2 3 2" +
                        " 2 2 3 3 2 1 2 3 2 3 2 1 4 1 0 3 1 3 2 2 1 4 3 2 3 2 3 1 0 3 1 2 3 3 1" +
                        " 3 1 4 2 1 3 3 2 2 3 3 1 0 2 1 0 2 3 1 0 3 1 4 2 1 0 3 2 2 2 1 3 2 3 2" +
                        " 2 3 3 2 2 1 0 1 0 3 2 1 4 2 2 3 1 4 3 2 2 1 4 2 3 3 2 2 1 0 1 4 2 1 4" +
                        " 3 2 2 3 2 2 3 2 1 3 1 4 3 2 3 1 3 1 0 3 2 2 2 1 0 1 4 3 1 0 2 2 1 4 2" +
                        " 3 1 4 3 2 3 3 1 0 1 4 2 2 3 2 3 3 3 1 0 2 1 0 3 1 1 2 1 4 1 0 1 4 3 1" +
                        " 2 1 4 1 2 2 3 1 3 1 4 1 1 3 3 3 1 3 3 1 0 3 1 4 2 3 3 1 0 1 4 3 1 0 3" +
                        " 2 3 2 3 1 4 3 1 4 2 3 2 3 1 3 3 1 3 3 2 1 2 1 2 2 1 0 1 1 4 2 1 2 2 3" +
                        " 1 2 1 2 2 3 3 3 2 3 1 4 3 1 0 1 0 2 2 3 2 1 4 3 2 3 3 1 0 2 3 3 2 3 2" +
                        " 2 2 2 2 1 0 2 3 1 1 0 3 1 0 2 3 3 1 4 1 0 3 2 1 3 3 3 1 4 2 3 3 1 4 3" +
                        " 1 4 1 2 2 1 4 3 1 0 2 2 3 1 3 1 0 2 3 2 3 2 2 1 0 2 3 2 3 2 2 3 2 2 2" +
                        " 1 2 2 3 1 2 1 2 2 1 3 2 3 1 4 3 1 0 2 3 1 4 2 2 1 4 2 1 4 3 1 1 2 3 2" +
                        " 2 3 1 4 2 2 3 2 3 3 2 2 2 2 2 2 2 1 3 1 0 2 2 3 1 0 2 1 2 2 1 4 3 3 1" +
                        " 4 3 1 2 1 4 1 4 1 1 0 3 3 1 0 3 2 3 1 4 2 3 1 4 1 0 3 3 2 3 2 2 3 2 2 2 3";
                }

                // Splitting on single spaces requires exactly one space between digits. A double
                // space would give an empty entry, and int.Parse would throw on it.
                string[] entryArr = EntryTable.Split(' ');
                string[] arr = TesterTable.Split(' ');

                // Every value becomes one item, in order, so the string order is the display
                // order.
                foreach (string value in arr)
                {
                    TableToConvert.Add(int.Parse(value));
                }

                foreach (string value in entryArr)
                {
                    testTableConvert.Add(int.Parse(value));
                }
            }
            catch(Exception e)
            {
                log.Error("Table to Convert failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
            
        }
        #endregion

        #region Create Test
        /// <summary>
        /// Builds TestSequence and EntrySequence from the code lists. The codes map as follows: 0
        /// is a plus, 1 a square, 2 a circle, 3 a triangle, and 4 a plus with the asterisk flag. A
        /// code outside 0–4 still adds an item, with neither field set.
        /// </summary>
        public void CreateTest()
        {
            try
            {
                log.Debug("Creating Test");
                createTableToConvert();

                TestSequence = new List<ConstantMonitorItem>();
               
                for(int i = 0; i < TableToConvert.Count; i++)
                {
                    var item = new ConstantMonitorItem();

                    // Codes 0 and 4 share the plus image, so ChangePicture tells them apart only
                    // by the asterisk flag.
                    switch(TableToConvert[i])
                    {
                        case 0:
                            {
                                item.url = plus;
                                item.asterisk = false;
                            }
                            break;
                        case 1:
                            {
                                item.url = square;
                                item.asterisk = false;
                            }
                            break;
                        case 2:
                            {
                                item.url = Circle;
                                item.asterisk = false;
                            }
                            break;
                        case 3:
                            {
                                item.url = triangle;
                                item.asterisk = false;
                            }
                            break;
                        case 4:
                            {
                                item.url = plus;
                                item.asterisk = true;
                            }
                            break;
                    }
                    TestSequence.Add(item);
                }

                // The practice list uses the same mapping as the scored list.
                EntrySequence = new List<ConstantMonitorItem>();

                for (int i = 0; i < testTableConvert.Count; i++)
                {
                    var item = new ConstantMonitorItem();

                    switch (testTableConvert[i])
                    {
                        case 0:
                            {
                                item.url = plus;
                                item.asterisk = false;
                            }
                            break;
                        case 1:
                            {
                                item.url = square;
                                item.asterisk = false;
                            }
                            break;
                        case 2:
                            {
                                item.url = Circle;
                                item.asterisk = false;
                            }
                            break;
                        case 3:
                            {
                                item.url = triangle;
                                item.asterisk = false;
                            }
                            break;
                        case 4:
                            {
                                item.url = plus;
                                item.asterisk = true;
                            }
                            break;
                    }
                    EntrySequence.Add(item);
                }
            }
            catch(Exception e)
            {
                log.Error("Creating Test Failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }            
        }
        #endregion

        #region Comands

        /// <summary>
        /// Bound command that routes clicks to MouseClick. It is assigned at the end of the
        /// constructor.
        /// </summary>
        public RelayCommand MouseClickCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Scores one click in the scored pass. A click on an armed target while it is visible is a
        /// hit and records its reaction time. A click on any other visible item is an overreaction
        /// and also records a time. A click after the item is hidden, or a repeat click after a
        /// hit, is an overreaction without a time.
        /// </summary>
        public void MouseClick()
        {
            try
            {
                // Practice clicks change nothing.
                if (!testing)
                {
                    // question is false once the item is hidden at 1065 ms, and clickedOnce is
                    // true after a hit. Both cases send the click to the overreaction branch.
                    if (question && !clickedOnce)
                    {
                        // Setting reacted to true here stops ImageChange from also counting this
                        // item as a miss or as a withheld asterisk.
                        if (currentAnswerResult)
                        {
                            correctAnswers++;
                            reacted = true;
                            clickedOnce = true;
                            // The time is taken from smallWatch, which restarts when each item
                            // appears, so it is the latency from that item's appearance.
                            times.Add((int)smallWatch.ElapsedMilliseconds);
                        }
                        else
                        {
                            reacted = true;
                            overreactions++;
                            times.Add((int)smallWatch.ElapsedMilliseconds);
                        }
                    }
                    else
                    {
                        // A click in a blank gap or a repeat click also sets reacted to true, so
                        // an armed target clicked only after it is hidden gets no miss.
                        reacted = true;
                        overreactions++;
                    }
                }
            }
            catch(Exception e)
            {
                log.Error("Mouse Click Failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
            
        }

        /// <summary>
        /// Enters practice mode and starts only the small timer. ChangePicture later walks
        /// EntrySequence, and the main timer is not started for practice.
        /// </summary>
        public void StartEntryTest()
        {
            testing = true;
            StartSmallTimer();
        }

        /// <summary>
        /// Creates a new instructions window and view model each time and shows the window modally.
        /// The caller waits until the window is closed. The closing flag is passed on to
        /// InstructionsViewModel.
        /// </summary>
        public void ShowInstructions(string instruction, string buttonText = "Rozumiem", bool closing = false)
        {
            try
            {
                log.Debug("Show Instructions Called");
                instructionsView = new InstructionsView();
                instructionsVM = new InstructionsViewModel()
                {
                    InstructionText = instruction,
                    instructionsWindow = instructionsView,
                    ButtonText = buttonText,
                    Closing = closing
                };
                instructionsView.DataContext = instructionsVM;
                // ShowDialog blocks the caller until the window closes, so code after a
                // ShowInstructions call runs only after the examiner dismisses it.
                instructionsView.ShowDialog();
            }
            catch(Exception e)
            {
                log.Error("Show instructions failed", e);
                StopTimer();
                StopSmallTimer();
                MessageBoxResult result = MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", MessageBoxButton.OK);

                switch (result)
                {
                    case MessageBoxResult.OK:
                        {
                            ConstantMonitorViewControl.CloseWindow();
                        }
                        break;
                }
            }
            
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Sets the counters, builds both sequences, then blocks on the first instruction dialog
        /// before hiding the cursor and starting the practice pass. CreateTest needs level, so
        /// level is set first. The message handler is registered before any dialog is shown.
        /// </summary>
        public ConstantMonitorViewModel(IConstantMonitor _constantMonitorViewControl, string _level)
        {
            level = _level;
            times = new List<int>();

            ConstantMonitorViewControl = _constantMonitorViewControl;
            AsteriskVisible = Visibility.Hidden;
            PictureVisible = Visibility.Visible;

            asterisked = false;
            question = true;

            overreactions = 0;
            correctAnswers = 0;
            noReactions = 0;
            testPosition = 0;
            reacted = true;

            currentAnswerResult = false;

            // The sequences must exist before any timer tick, because ChangePicture indexes them.
            CreateTest();
            // The circle is the image on screen during the first 2130 ms of practice, until the
            // first ChangePicture call.
            SourceUri = Circle;

            var Instruction = "";

            // Starts the scored pass: both timers are started fresh and the first scored item is
            // shown at once. It relies on testPosition having been set to -1 when the practice
            // ended.
            Messenger.Default.Register<CloseInstructionsMessage>(this, (closeInstructionsMessage) =>
            {
                log.Trace("Registered Closing Program Message Recieved");
                StartTimer();
                StartSmallTimer();
                ChangePicture();
            });

            if (level.Equals("1"))
            {
                Instruction = "Na ekranie będą pojawiać się wzory: kwadrat, koło, trójkąt lub krzyż. Twoim zadaniem będzie naciskanie na przycisk myszy wówczas, gdy zobaczysz krzyż następujący po kwadracie. Czyli gdy zobaczysz kwadrat, musisz uważać, bo jeśli następny będzie krzyż, musisz nacisnąć na przycisk myszy. W żadnym innym przypadku nie naciskasz.";
            }
            else
            {
                Instruction = "Teraz, od czasu do czasu razem z krzyżem pojawi się gwiazdka. Jeśli zobaczysz krzyż po kwadracie i będziesz chciał nacisnąć przycisk, ale przy krzyżu zobaczysz gwiazdkę, nie naciskaj.";
            }

            // This call blocks, so practice timing starts only after the examiner closes the
            // dialog.
            ShowInstructions(Instruction, "Rozumiem");

            Mouse.OverrideCursor = Cursors.None;
            // The small timer starts here, so the first practice change comes about 2130 ms after
            // the dialog closes.
            StartEntryTest();
            // The command is assigned last, and the property does not raise a change notification.
            MouseClickCommand = new RelayCommand(MouseClick);
        }
        #endregion

        /// <summary>
        /// Restores the cursor and stops both timers when the window closes, so that no tick can
        /// touch the stopwatches after the window is gone.
        /// </summary>
        public void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Mouse.OverrideCursor = null;
            StopTimer();
            StopSmallTimer();
            Messenger.Default.Unregister(this);
        }
        #endregion
    }
}
