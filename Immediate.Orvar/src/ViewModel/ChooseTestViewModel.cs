/*
 * Backs the test chooser: one command per test. Each creates the test's window and view model,
 * hands the view model the selected patient, closes the chooser and shows the test as a dialog.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Views;
using NLog;

namespace Immediate.Orvar.ViewModel
{
    /// <summary>
    /// View model whose commands each start one test; it holds the chooser only through
    /// IChooseTest, so it needs nothing of that window but a way to close it.
    /// </summary>
    public class ChooseTestViewModel : ViewModelBase
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        private IChooseTest chooseTestView;

        private Patient _selectedPatient;

        public Patient SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                _selectedPatient = value;
                // The name passed must match the property name exactly, or bindings on
                // SelectedPatient are not refreshed.
                RaisePropertyChanged("SelectedPatient");
            }
        }

        /// <summary>
        /// Bound from the chooser's buttons; each is set once in the constructor and built with no
        /// CanExecute delegate, so every one of them is always enabled and takes no parameter.
        /// </summary>
        public RelayCommand DotCommand { get; set; }
        public RelayCommand SquaresCommand { get; set; }
        public RelayCommand SurrealityCommand { get; set; }
        public RelayCommand ConstantMonitorCommand { get; set; }
        public RelayCommand ConstantMonitor2Command { get; set; }

        public ChooseTestViewModel(IChooseTest _chooseTestView)
        {
            chooseTestView = _chooseTestView;
            DotCommand = new RelayCommand(StartDot);
            SquaresCommand = new RelayCommand(StartSquares);
            SurrealityCommand = new RelayCommand(StartSurreality);
            // Both constant monitor commands share one starter and differ only in the level string
            // handed to the test's view model.
            ConstantMonitorCommand = new RelayCommand(() => StartConstantMonitor("1"));
            ConstantMonitor2Command = new RelayCommand(() => StartConstantMonitor("2"));
        }

        public void StartDot()
        {
            try
            {
                log.Trace("Dot test chosen");
                var dotView = new DotView();
                // The patient is set by an object initializer, which runs after the DotViewModel
                // constructor, so that constructor cannot use the chosen patient.
                var dotViewModel = new DotViewModel(dotView) { SelectedPatient = SelectedPatient };
                dotView.DataContext = dotViewModel;
                // The chooser is closed first because ShowDialog blocks until the test window
                // closes; in the other order the chooser would stay open through the whole test.
                chooseTestView.CloseWindow();
                dotView.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed; if it comes after CloseWindow, the
                // chooser is already closed and the user is left without it.
                log.Error("Dot test start failed", ex);
            }
        }

        public void StartSquares()
        {
            try
            {
                log.Trace("Squares test chosen");
                var squaresView = new SquaresView();
                var squaresViewModel = new SquaresViewModel(squaresView) { SelectedPatient = SelectedPatient };
                squaresView.DataContext = squaresViewModel;
                chooseTestView.CloseWindow();
                squaresView.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error("Squares test start failed", ex);
            }
        }

        public void StartSurreality()
        {
            try
            {
                log.Trace("Surreality test chosen");
                var surrealityView = new SurrealityMvvmView();
                // Unlike the other tests, this view model is built without its window and receives
                // it afterwards through the surrealityWindow field.
                var surrealityViewModel = new SurrealityViewModel() { SelectedPatient = SelectedPatient };
                surrealityViewModel.surrealityWindow = surrealityView;
                surrealityView.DataContext = surrealityViewModel;
                chooseTestView.CloseWindow();
                surrealityView.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error("Surreality test start failed", ex);
            }
        }

        /// <summary>
        /// The level is only passed on to ConstantMonitorViewModel and logged; the commands pass
        /// either one or two.
        /// </summary>
        public void StartConstantMonitor(string level)
        {
            try
            {
                log.Trace("Constant monitor test level {0} chosen", level);
                var constantMonitorView = new ConstantMonitorView();
                var constantMonitorViewModel = new ConstantMonitorViewModel(constantMonitorView, level) { SelectedPatient = SelectedPatient };
                constantMonitorView.DataContext = constantMonitorViewModel;
                chooseTestView.CloseWindow();
                constantMonitorView.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error("Constant monitor test start failed", ex);
            }
        }
    }
}
