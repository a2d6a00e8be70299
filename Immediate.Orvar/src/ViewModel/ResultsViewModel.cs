/*
 * Lists, opens and deletes the stored result files of the current patient. The patient arrives
 * either from the main view model or through SelectedPatientChange. Every change rebuilds the list
 * from the folder that ResultDataCompilator reports for that patient. Each file name is parsed
 * into a date and a test name, and the selected entry drives the open and delete commands.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Helpers;
using Immediate.Orvar.Messages;
using Immediate.Orvar.Models;
using NLog;
using System.Diagnostics;

namespace Immediate.Orvar.ViewModel
{
    public class ResultsViewModel : ViewModelBase
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public RelayCommand OpenPdfCommand { get; set; }

        public RelayCommand DeletePdfCommand { get; set; }

        public void DotPdfPrint()
        {
        }

        private Patient _currentPatient;

        /// <summary>
        /// Every assignment, even of the same patient, rereads the folder.
        /// </summary>
        public Patient CurrentPatient
        {
            get { return _currentPatient; }
            set
            {
                _currentPatient = value;
                RaisePropertyChanged("CurrentPatient");

                updateList();
            }
        }

        public ResultDataCompilator resultCompiler;

        /// <summary>
        /// Computed from the current patient on every read; nothing caches it.
        /// </summary>
        public string RaportPath
        {
            get
            {
                
                return resultCompiler.GetFolder(CurrentPatient);
            }
        }

        private ObservableCollection<RaportDisplayHelper> _raports;

        public ObservableCollection<RaportDisplayHelper> Raports
        {
            get { return _raports; }
            set
            {
                _raports = value;
                RaisePropertyChanged("Raports");
            }
        }

        public ResultsViewModel()
        {
            OpenPdfCommand = new RelayCommand(OpenPdf, RaportSelected);

            DeletePdfCommand = new RelayCommand(DeletePdf, RaportSelected);

            resultCompiler = new ResultDataCompilator();

            Messenger.Default.Register<SelectedPatientChange>(this, (SelectedPatientChange) =>
            {
                CurrentPatient = SelectedPatientChange.patient;
            });
        }

        /// <summary>
        /// Deletes the selected file only after the user confirms with OK, then rereads the folder;
        /// errors are logged and the list is left as it was.
        /// </summary>
        public void DeletePdf() 
        {
            try
            {
            log.Trace("Delete Pdf called");

            MessageBoxResult result = MessageBox.Show
                                ("Uwaga! Usunięcie wyników jest nieodwracalne! Czy jesteś pewny?",
                                   "Uwaga!",
                                   MessageBoxButton.OKCancel
                               );
            switch (result)
            {
                case MessageBoxResult.OK:
                    {
                        File.Delete(Path.GetFullPath(CurrentResult.Path));
                        updateList();
                    }
                    break;
                case MessageBoxResult.Cancel:
                    {
                        return;
                    }
            }
            }
            catch(Exception ex)
            {
                log.Error("Deleting file failed", ex);
            }
        }

        /// <summary>
        /// Hands the full path to Process.Start, which opens the file with the program associated
        /// with its type; exceptions are not caught here.
        /// </summary>
        public void OpenPdf()
        {
            Process.Start(Path.GetFullPath(CurrentResult.Path));
        }

        /// <summary>
        /// Gate for both file commands: true only while an entry is selected.
        /// </summary>
        public bool RaportSelected()
        {
            if (CurrentResult == null)
            {
                return false;
            }
            return true;
        }

        private RaportDisplayHelper _currentResult;

        public RaportDisplayHelper CurrentResult
        {
            get { return _currentResult; }
            set {
                _currentResult = value;
                RaisePropertyChanged("CurrentResult");
            }
        }

        /// <summary>
        /// Builds a new collection from every file in the folder and assigns it only after all are
        /// parsed. Each name, without its extension, is split on spaces: the first part becomes
        /// Date, the second is skipped, and the rest, joined by single spaces, becomes Test, so "A
        /// B C D" gives Date "A" and Test "C D". A name with fewer than three parts, a missing
        /// folder or any other error is logged, and the previous list stays.
        /// </summary>
        public void updateList()
        {
            try
            {

                ObservableCollection<RaportDisplayHelper> tempRaports = new ObservableCollection<RaportDisplayHelper>();
                
                foreach (var file in Directory.GetFiles(RaportPath, "*"))
                {

                    log.Debug("Updating result list");

                    var t = Path.GetFileNameWithoutExtension(file);

                    RaportDisplayHelper r = new RaportDisplayHelper();

                    var splits = t.Split(' ');

                    r.Date = splits[0];

                    r.Test = splits[2];

                    for (int i = 3; i < splits.Length; i++)
                    {
                        r.Test += " " + splits[i];
                    }

                    r.Path = file;

                    tempRaports.Add(r);                   


                }
                Raports = tempRaports;
            }
            catch(Exception ex)
            {
                log.Error("Result list update failed", ex);
            }
        }
    }
}
