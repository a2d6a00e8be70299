/*
 * Runs one sitting of a picture-judging test: three untimed practice images, then forty scored
 * images, each answered through AnswerCommand while a DispatcherTimer counts elapsed time in fixed
 * steps. The constructor builds both image lists, shows the first practice image and blocks on a
 * modal instruction dialog. Each answer then advances either the practice index or the scored
 * index, and NextQuestion swaps SourceUri and restarts the timer. After the fortieth scored
 * answer, compileResults derives counts and averages through compileTimes, packs per-item
 * correctness through createSurrealityTable and passes it all, with SelectedPatient, to
 * ResultDataCompilator. Every method catches its own exceptions, logs them, shows the same error
 * box and closes surrealityWindow.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Immediate.Orvar.Models;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Helpers;
using Immediate.Orvar.Messages;
using Immediate.Orvar.Data;
using Immediate.Orvar.Views;

namespace Immediate.Orvar.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    /// 

    public class SurrealityViewModel : ViewModelBase
    {
        /// <summary>
        /// One logger shared by all instances; every step and every caught exception is written
        /// through it.
        /// </summary>
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Replaced by each ShowInstructions call, so it only ever refers to the most recent
        /// instruction dialog.
        /// </summary>
        public InstructionsViewModel instructionsVM;
        public InstructionsView instructionsView;
        /// <summary>
        /// Closed when the test ends and by every error path; no code in this class assigns it, so
        /// it is set from outside after construction.
        /// </summary>
        public SurrealityMvvmView surrealityWindow;
        /// <summary>
        /// Bound to answer in the constructor; the parameter's string form decides whether the
        /// click counts as Yes.
        /// </summary>
        public RelayCommand<object> AnswerCommand { get; set; }
        /// <summary>
        /// The forty scored items, read by currentQuestion; answer treats 40 as the end, so the
        /// count built in createQuestionSequence and that limit must match.
        /// </summary>
        public List<SurrealityQuestion> questions;
     
        /// <summary>
        /// One entry per scored answer in the order given, true when the response matched the
        /// item's correctAnswer; practice answers are never added.
        /// </summary>
        public List<Boolean> answers;
        /// <summary>
        /// Index of the scored item on screen; it starts at 0 and is advanced only after the
        /// current answer has been scored.
        /// </summary>
        public int currentQuestion;
        
        private int duration;
        /// <summary>
        /// Used both as the timer interval in milliseconds and as the amount added per tick, so it
        /// sets the resolution of every recorded time (100 gives 100 ms steps).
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
        /// <summary>
        /// Reset to 0 by StartTimer and raised by Duration on each tick, so it measures time since
        /// the current scored image appeared.
        /// </summary>
        private int timeElapsed;
        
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
        /// The counters and time lists are updated together in answer, so correctTimes.Count always
        /// equals correctAnswers and wrongTimes.Count equals wrongAnswers.
        /// </summary>
        public int correctAnswers;
        public int wrongAnswers;
        public List<int> correctTimes;
        public List<int> wrongTimes;
        /// <summary>
        /// Null whenever no timer runs; StartTimer creates a new instance each time instead of
        /// reusing one.
        /// </summary>
        private DispatcherTimer timer = null;
        /// <summary>
        /// True during the three practice items; answer switches it to false once and never back.
        /// </summary>
        public bool testing;     

        private Patient _selectedPatient;
        /// <summary>
        /// Filled by compileTimes in milliseconds, truncated by integer division; totalTime is the
        /// sum of all recorded times, not an average.
        /// </summary>
        public int averageTime;
        public int averageCorrectTime;
        public int averageWrongTime;
        public int totalTime;
        /// <summary>
        /// Order matters: createQuestionSequence must run before testQuestions[0] is read, and
        /// ShowInstructions comes last and is modal, so the constructor does not return until the
        /// subject closes the dialog. No timer starts here, so practice items are never timed.
        /// </summary>
        public SurrealityViewModel()
        {
            testing = true;
            answers = new List<Boolean>();
            correctAnswers = 0;
            wrongAnswers = 0;
            correctTimes = new List<int>();
            wrongTimes = new List<int>();
            Duration = 100;
            currentQuestion = 0;
            testQuestion = 0;
            createQuestionSequence();
            SourceUri = testQuestions[testQuestion].Uri;
            AnswerCommand = new RelayCommand<object>(answer);
         
            ShowInstructions("Na ekranie będą pojawiać się pojedynczo różne rysunki. Niektóre są narysowane poprawnie, w innych jest coś dziwnego. Czasem zobaczysz też proste równanie matematyczne. Kliknij myszką na zielony guzik z plusem jeśli obrazek jest dobry, prawdziwy, jeśli jest w nim wszystko w porządku, albo czerwony guzik z minusem jeśli uważasz, że jest w nim jakiś błąd.");
        }

        /// <summary>
        /// Each call starts timing from zero on a fresh DispatcherTimer; NextQuestion stops any
        /// earlier timer first so that only one instance adds to TimeElapsed.
        /// </summary>
        public void StartTimer()
        {
            try
            {
                log.Debug("Starting Timer");
                TimeElapsed = 0;
                timer = new DispatcherTimer();
                // With Duration at 100, an answer given after twelve ticks records 1200, whatever
                // the exact wall-clock time between the ticks.
                timer.Interval = TimeSpan.FromMilliseconds(Duration);
                timer.Tick += TimerTick;
                timer.Start();
            }
            catch (Exception e)
            {
                log.Error("Starting Timer Failed", e);
                MessageBoxResult result = System.Windows.MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", System.Windows.MessageBoxButton.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    surrealityWindow.Close();
                }
            }

        }
        /// <summary>
        /// Stops and drops the timer; the null check means a second call in a row does nothing.
        /// </summary>
        public void StopTimer()
        {
            try
            {
                log.Debug("Stoping Timer");
                if (timer != null)
                {
                    timer.Stop();
                    timer = null;
                }
            }
            catch (Exception e)
            {
                log.Error("Stoping Timer Failed", e);
                MessageBoxResult result = System.Windows.MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", System.Windows.MessageBoxButton.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    surrealityWindow.Close();
                }
            }
       }

        /// <summary>
        /// Adds the configured step instead of reading a clock, so TimeElapsed is always a whole
        /// multiple of Duration.
        /// </summary>
        private void TimerTick(object send, EventArgs e)
        {
            TimeElapsed += Duration;

        }

        /// <summary>
        /// Handles both phases: in practice it only steps through the three practice images; in the
        /// scored phase it grades the response, records its time and either shows the next image or
        /// finishes the test.
        /// </summary>
        public void answer(object obj)
        {
            try
            {
                log.Debug("answer button click registered");
                if (!testing)
                {
                    // The comparison is exact and case-sensitive; any parameter whose string form
                    // is not "Yes" is treated as a No answer.
                    if (obj.ToString().Equals("Yes"))
                    {
                        // A Yes is correct when the item's correctAnswer is true; for example Yes
                        // on an item whose correctAnswer is false adds to wrongAnswers and records
                        // false.
                        if (questions[currentQuestion].correctAnswer)
                        {
                            log.Debug("Correct answer registered");
                            correctAnswers++;
                            // TimeElapsed here is the time since StartTimer reset it for this
                            // image, so each entry is the response time for one item.
                            correctTimes.Add(TimeElapsed);
                            answers.Add(true);
                        }
                        else
                        {
                            log.Debug("Wrong Answer Registered");
                            wrongAnswers++;
                            wrongTimes.Add(TimeElapsed);
                            answers.Add(false);
                        }
                    }
                    else
                    {
                        // The No branch mirrors the Yes branch: a No is correct exactly when
                        // correctAnswer is false.
                        if (!questions[currentQuestion].correctAnswer)
                        {
                            log.Debug("Correct answer registered");
                            correctAnswers++;
                            correctTimes.Add(TimeElapsed);
                            answers.Add(true);
                        }
                        else
                        {
                            log.Debug("Wrong Answer Registered");
                            wrongAnswers++;
                            wrongTimes.Add(TimeElapsed);
                            answers.Add(false);
                        }
                    }
                    // Answering the item at index 39 makes currentQuestion 40, which fails the
                    // check below and ends the test instead of reading past the list.
                    currentQuestion++;
                    if (currentQuestion < 40)
                    {
                        NextQuestion();
                    }
                    else
                    {
                        StopTimer();
                        // compileResults shows its own final dialog and returns before the window
                        // is closed on the next line.
                        compileResults();
                        log.Trace("Result compilation finished, closing test");
                        //finish and go back
                        surrealityWindow.Close();
                    }
                }
                else
                {

                    // Practice image 0 is shown by the constructor, so the first answer moves to
                    // image 1; the third practice answer brings testQuestion to 3 and starts the
                    // scored phase.
                    testQuestion++;
                    if (testQuestion < 3)
                    {
                        NextQuestion();
                    }
                    else
                    {
                        log.Debug("Finishing testing sequence");
                        // Cleared before the dialog so that the next click is scored rather than
                        // treated as practice.
                        testing = false;
                        // The dialog is modal, so StartTimer below runs only after it closes and
                        // the time spent reading it is not counted.
                        ShowInstructions("Aby rozpocząć badanie właściwe przekaż myszkę badanemu i naciśnij przycisk Enter na klawiaturze. Badanie rozpocznie się automatycznie.", "Rozpocznij");
                        log.Trace("Loading image");
                        // currentQuestion is still 0 here, so this shows the first scored image
                        // directly without going through NextQuestion.
                        SourceUri = questions[currentQuestion].Uri;
                        log.Trace("set image {0} ", SourceUri);
                        StartTimer();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure during an answer, including an index outside a list, ends the test
                // through this error box.
                log.Error("Answer Button Click Failed", e);
                MessageBoxResult result = System.Windows.MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", System.Windows.MessageBoxButton.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    surrealityWindow.Close();
                }
            }
          
        }

        /// <summary>
        /// Handed unchanged to ResultDataCompilator when results are compiled; nothing in this
        /// class checks it for null.
        /// </summary>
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
        /// Runs once, after the last scored answer; it gathers counts, timing figures and per-item
        /// correctness into ResultData and SurrealityTable and passes both to the compilator.
        /// </summary>
        public void compileResults()
        {
         
            try
            {
                log.Debug("Result Compilation Started");
                ResultData resultData = new ResultData();
                // The backslashes make the dots and the semicolon literal; HH is the 24-hour
                // clock, so a time of 14:05 is written as 14;05.
                resultData.date = DateTime.Now.ToString(@"dd\.MM\.yyyy HH\;mm");
                resultData.correctAnswers = correctAnswers;
                resultData.wrongAnswers = wrongAnswers;
                resultData.testType = "surreality";
                // Must run before the four fields below are copied, because it is what fills
                // averageTime, averageWrongTime, averageCorrectTime and totalTime.
                compileTimes();
                resultData.averageTime = averageTime;
                resultData.averageWrongTime = averageWrongTime;
                resultData.averageCorrectTime = averageCorrectTime;
                // reactionTime receives the sum of all recorded times, not an average.
                resultData.reactionTime = totalTime;
                SurrealityTable surrealityTable = this.createSurrealityTable();
                ResultDataCompilator resultCompilator = new ResultDataCompilator();
                log.Trace("Calling result compilator");
                resultCompilator.SurrealityResults(resultData, surrealityTable, this.SelectedPatient);
                // A modal dialog, so the caller's close of the test window waits until it is
                // dismissed.
                ShowInstructions("Test zakończony", "ok");
            }
            catch (Exception e)
            {
                log.Error("Result Compilation Failed", e);
                MessageBoxResult result = System.Windows.MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", System.Windows.MessageBoxButton.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    surrealityWindow.Close();
                }
            }
           
        }
        /// <summary>
        /// Copies answers[i] into answer(i+1) for i from 0 to 39, so answers must hold at least 40
        /// entries; with fewer, the indexer throws, the error box is shown and null is returned.
        /// </summary>
        public SurrealityTable createSurrealityTable()
        {
            try
            {
                log.Debug("Creating Surreality Table");
                SurrealityTable surrealityTable = new SurrealityTable();
                surrealityTable.answer1 = answers[0];
                surrealityTable.answer2 = answers[1];
                surrealityTable.answer3 = answers[2];
                surrealityTable.answer4 = answers[3];
                surrealityTable.answer5 = answers[4];
                surrealityTable.answer6 = answers[5];
                surrealityTable.answer7 = answers[6];
                surrealityTable.answer8 = answers[7];
                surrealityTable.answer9 = answers[8];
                surrealityTable.answer10 = answers[9];
                surrealityTable.answer11 = answers[10];
                surrealityTable.answer12 = answers[11];
                surrealityTable.answer13 = answers[12];
                surrealityTable.answer14 = answers[13];
                surrealityTable.answer15 = answers[14];
                surrealityTable.answer16 = answers[15];
                surrealityTable.answer17 = answers[16];
                surrealityTable.answer18 = answers[17];
                surrealityTable.answer19 = answers[18];
                surrealityTable.answer20 = answers[19];
                surrealityTable.answer21 = answers[20];
                surrealityTable.answer22 = answers[21];
                surrealityTable.answer23 = answers[22];
                surrealityTable.answer24 = answers[23];
                surrealityTable.answer25 = answers[24];
                surrealityTable.answer26 = answers[25];
                surrealityTable.answer27 = answers[26];
                surrealityTable.answer28 = answers[27];
                surrealityTable.answer29 = answers[28];
                surrealityTable.answer30 = answers[29];
                surrealityTable.answer31 = answers[30];
                surrealityTable.answer32 = answers[31];
                surrealityTable.answer33 = answers[32];
                surrealityTable.answer34 = answers[33];
                surrealityTable.answer35 = answers[34];
                surrealityTable.answer36 = answers[35];
                surrealityTable.answer37 = answers[36];
                surrealityTable.answer38 = answers[37];
                surrealityTable.answer39 = answers[38];
                surrealityTable.answer40 = answers[39];
                return surrealityTable;
            }
            catch (Exception e)
            {
                log.Error("Creating Surreality Table failed", e);
                MessageBoxResult result = System.Windows.MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", System.Windows.MessageBoxButton.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    surrealityWindow.Close();
                }
                return null;
            }
        }
        /// <summary>
        /// Derives the three averages and the total from the two time lists without a separate sum
        /// for the wrong answers. Example: correctTimes {300, 500} and wrongTimes {700} give
        /// totalTime 800 and then 1500, averageWrongTime 1500 − 800 = 700, averageCorrectTime 800 /
        /// 2 = 400 and averageTime 1500 / 3 = 500.
        /// </summary>
        public void compileTimes()
        {
            try
            {
                log.Debug("Compile Times called");
                // Resetting first means a second call recomputes from the lists instead of adding
                // to earlier results.
                averageTime = 0;
                averageCorrectTime = 0;
                averageWrongTime = 0;
                totalTime = 0;
                foreach (int time in correctTimes)
                {
                    totalTime = totalTime + time;
                }
                // For now averageCorrectTime holds the sum of the correct times; it becomes an
                // average only after the division below.
                averageCorrectTime = totalTime;
                foreach (int time in wrongTimes)
                {
                    totalTime = totalTime + time;
                }
                // Subtracting the correct sum from the running total leaves exactly the sum of the
                // wrong times.
                averageWrongTime = totalTime - averageCorrectTime;
                // These zero-count checks avoid a DivideByZeroException when there were no correct
                // answers, no wrong answers, or no answers at all.
                if (correctTimes.Count == 0)
                {
                    averageCorrectTime = 0;
                }
                else
                {
                    averageCorrectTime = averageCorrectTime / (correctTimes.Count);
                }
                if (wrongTimes.Count == 0)
                {
                    averageWrongTime = 0;
                }
                else
                {
                    averageWrongTime = averageWrongTime / (wrongTimes.Count);
                }
                if ((wrongTimes.Count + correctTimes.Count) == 0)
                {
                    averageTime = 0;
                }
                else
                {
                    // Integer division truncates, so times of 300 and 401 give 350, not 350.5.
                    averageTime = (totalTime / (correctTimes.Count + wrongTimes.Count));
                }

            }
            catch (Exception e)
            {
                log.Error("Compile Times Failed", e);
                // The averages are zeroed on failure, but totalTime keeps whatever partial sum it
                // had reached.
                averageTime = 0;
                averageCorrectTime = 0;
                averageWrongTime = 0;
                MessageBoxResult result = System.Windows.MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", System.Windows.MessageBoxButton.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    surrealityWindow.Close();
                }
            }
            
        }
        
        /// <summary>
        /// In the scored phase it stops the old timer before starting a new one, so the next
        /// response is timed from zero; in practice it only changes the image and leaves timing
        /// untouched.
        /// </summary>
        public void NextQuestion()
        {
            try
            {
                log.Debug("Next Question Called");
                if (!testing)
                {
                    StopTimer();
                    // currentQuestion has already been advanced by answer, so this shows the next
                    // unanswered item.
                    SourceUri = questions[currentQuestion].Uri;
                    log.Trace("Set Image {0} ", SourceUri);
                    StartTimer();
                }
                else
                {
                    SourceUri = testQuestions[testQuestion].Uri;
                    log.Trace("Set Image {0} ", SourceUri);
                }
            }
            catch (Exception e)
            {
                log.Error("Next Question Failed", e);
                MessageBoxResult result = System.Windows.MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", System.Windows.MessageBoxButton.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    surrealityWindow.Close();
                }
            }
          
        }
        /// <summary>
        /// A pack URI string; the setter raises change notification through the expression overload
        /// so bindings to SourceUri refresh when the image changes.
        /// </summary>
        public string _sourceUri;
        public string SourceUri
        {
            get
            {
                return _sourceUri;
            }
            set
            {
                _sourceUri = value;
                RaisePropertyChanged(() => SourceUri);
            }
        }
        /// <summary>
        /// The three practice items, read through testQuestion, which answer advances during the
        /// practice phase.
        /// </summary>
        public List<SurrealityQuestion> testQuestions;
        public int testQuestion;
        /// <summary>
        /// Fills the practice list with three items and the scored list with forty, each pairing an
        /// embedded image's pack URI with the answer counted as correct; the loop index picks the
        /// case, so position in the list equals the case number.
        /// </summary>
        public void createQuestionSequence()
        {
            try
            {
                log.Debug("Create Question Sequence Called");
                testQuestions = new List<SurrealityQuestion>();
                log.Debug("Creating Test Sequence");
                for (int i = 0; i < 3; i++)
                {
                    SurrealityQuestion surrealityQuestion = new SurrealityQuestion();
                    switch (i)
                    {
                        case 0:
                            // Throughout both lists, names ending in t are paired with true and
                            // names ending in n with false.
                            surrealityQuestion.Uri = "pack://application:,,,/Images/test00n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 1:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/test01t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 2:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/test02n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;

                    }
                    testQuestions.Add(surrealityQuestion);
                }
                questions = new List<SurrealityQuestion>();
                log.Debug("Creating main sequence");
                // Every index from 0 to 39 has its own case, so no item is left with an unset Uri.
                for (int i = 0; i < 40; i++)
                {
                    SurrealityQuestion surrealityQuestion = new SurrealityQuestion();
                     switch (i)
                     {
                        case 0:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/00n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 1:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/01t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 2:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/02t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 3:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/03n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 4:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/04t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 5:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/05n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 6:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/06n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;

                         case 7:
                             surrealityQuestion.Uri = "pack://application:,,,/Images/07n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 8:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/08n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 9:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/09n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 10:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/10t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 11:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/11n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 12:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/12t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 13:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/13n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 14:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/14n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 15:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/15t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 16:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/16t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 17:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/17n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 18:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/18n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 19:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/19n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 20:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/20t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 21:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/21t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 22:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/22n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 23:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/23t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 24:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/24n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 25:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/25t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 26:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/26n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 27:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/27n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 28:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/28t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 29:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/29n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 30:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/30n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 31:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/31n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 32:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/32n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 33:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/33n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 34:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/34n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;
                        case 35:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/35t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 36:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/36t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 37:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/37t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 38:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/38t.jpg";
                            surrealityQuestion.correctAnswer = true;
                            break;
                        case 39:
                            surrealityQuestion.Uri = "pack://application:,,,/Images/39n.jpg";
                            surrealityQuestion.correctAnswer = false;
                            break;


                    }
                    questions.Add(surrealityQuestion);
                }
               
            }
            catch (Exception e)
            {
                log.Error("Creating Test Sequence failed", e);
                MessageBoxResult result = System.Windows.MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", System.Windows.MessageBoxButton.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    surrealityWindow.Close();
                }
            }
        }

        /// <summary>
        /// Builds a new view and view model on every call, fills in the text and button label, and
        /// blocks in ShowDialog until the subject closes it; callers rely on that blocking to order
        /// the test's steps. The button reads "Rozumiem" unless the caller passes another label.
        /// </summary>
        public void ShowInstructions(string instruction, string buttonText = "Rozumiem")
        {
            try
            {
                log.Debug("Creating Instruction Window");
               
                instructionsView = new InstructionsView();
                instructionsVM = new InstructionsViewModel();
                instructionsVM.InstructionText = instruction;
                instructionsVM.instructionsWindow = instructionsView;
                instructionsVM.ButtonText = buttonText;
                // The DataContext is set before ShowDialog so that the text and the button label
                // are bound when the window first appears.
                instructionsView.DataContext = instructionsVM;
                instructionsView.ShowDialog();
            }
            catch (Exception e)
            {
                log.Error("Instruction Window Failed", e);
                MessageBoxResult result = System.Windows.MessageBox.Show("Wystąpił błąd w teście! Zostanie on zamknięty.", "Uwaga!", System.Windows.MessageBoxButton.OK);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    surrealityWindow.Close();
                }
            }
        }

    }
}
