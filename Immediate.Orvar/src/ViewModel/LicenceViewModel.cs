/*
 * Drives a licence-activation window. The user enters an activation key, which is checked locally
 * for shape and then sent, with the machine ID and program version as query parameters, to a
 * licensing web service. The service's JSON reply decides whether the licence is stored and the
 * window closed, and a FAIL status makes it retry the same key with the older machine ID. A second
 * command stores a licence through the licensing service while a file is flagged as loaded. The
 * remaining command and the closing handler end the program when the window closes without
 * activation.
 */
using GalaSoft.MvvmLight;
using Immediate.Orvar.Messages;

using NLog;

using System;
using System.ComponentModel;
using System.Net;

namespace Immediate.Orvar.ViewModel
{
    using Immediate.Orvar.Data;
    using Immediate.Orvar.Data.Interfaces;

    using Immediate.Orvar.Views;

    using GalaSoft.MvvmLight.CommandWpf;

    using Newtonsoft.Json;

    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Threading;

    using Microsoft.Win32;
    using System.Security.Cryptography;

    public class LicenceViewModel : ViewModelBase
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// View used only to close the window: CloseWindow(false) follows a successful activation
        /// and CloseWindow(true) an explicit exit request.
        /// </summary>
        ILicence LicenceView;
        public bool _activated;
        private string _activationCode;
        private string _explanationText;
        private string _licenceLabelText;
        private bool _fileLoaded;
        private string _licenceInfo;


        public RelayCommand ActivateLicenceCommand { get; set; }
        public RelayCommand CloseProgramCommand { get; set; }

        public RelayCommand SearchFileButtonCommand { get; set; }

        /// <summary>
        /// Set to true only after a licence is stored; OnWindowClosing reads it to decide whether
        /// closing the window ends the program.
        /// </summary>
        public bool Activated
        {
            get
            {
                return _activated;
            }
            set
            {
                _activated = value;
                RaisePropertyChanged("Activated");
            }
        }

        private ILicensingService licenceservice { get; set; }

        /// <summary>
        /// Queried from the licensing service on every read, including when the request URL is
        /// built. A null ID puts an error into ExplanationText and yields a single space, so the
        /// request still goes out with that space as machine_id.
        /// </summary>
        public string MachineIdDisplay
        {
            get
            {
                var id = licenceservice.GetMachineID();
                if (id != null)
                    return id;
                else
                {
                    machineIdNullHandle();
                    return " ";
                }
            }
        }

        /// <summary>
        /// Same null handling as MachineIdDisplay; read only for the retry that follows a FAIL
        /// status.
        /// </summary>
        public string OldMachineId
        {
            get
            {
                var id = licenceservice.GetOldMachineID();
                if (id != null)
                    return id;
                else
                {
                    machineIdNullHandle();
                    return " ";
                }
            }
        }
        public string ActivationCode
        {
            get
            {
                return _activationCode;
            }
            set
            {
                _activationCode = value;
                RaisePropertyChanged("ActivationCode");
            }
        }

        public string ExplanationText
        {
            get
            {
                return _explanationText;
            }
            set
            {
                _explanationText = value;
                RaisePropertyChanged("ExplanationText");
            }
        }

        /// <summary>
        /// Shared by both machine ID getters, so a failure in either shows the same message.
        /// </summary>
        public void machineIdNullHandle()
        {
            ExplanationText = "Wystąpił błąd przy pobraniu numeru identyfikacyjnego maszyny";
        }

        public string LicenceLabelText
        {
            get
            {
                return _licenceLabelText;
            }
            set
            {
                _licenceLabelText = value;
                RaisePropertyChanged("LicenceLabelText");
            }
        }


        /// <summary>
        /// Initializes a new instance of the LicenceViewModel class.
        /// </summary>
        public LicenceViewModel(ILicence _licenceView)
        {
            log.Trace("Licence View Detected");
            LicenceView = _licenceView;

            licenceservice = new LicensingService();
            FileLoaded = false;
            // Activation from a stored licence is enabled only while FileLoaded is true, through
            // LicenceLoaded as the can-execute check.
            ActivateLicenceCommand = new RelayCommand(ActivateLicence, LicenceLoaded);
            CloseProgramCommand = new RelayCommand(CloseProgram);
            // The online check is enabled only for a non-empty code, which also keeps SearchFile
            // from calling Trim on null.
            SearchFileButtonCommand = new RelayCommand(SearchFile, () =>
            {
                if (ActivationCode == "" || ActivationCode == null)
                {
                    return false;
                }
                return true;
            });
            ExplanationText = "";
        }

        public bool FileLoaded
        {
            get
            {
                return _fileLoaded;
            }
            set
            {
                _fileLoaded = value;
                RaisePropertyChanged("FileLoaded");
            }
        }

        public bool LicenceLoaded()
        {
            return FileLoaded;
        }

        public string LicenceInfo
        {
            get
            {
                return _licenceInfo;
            }
            set
            {
                _licenceInfo = value;
                RaisePropertyChanged("LicenceInfo");
            }
        }

        private string filename;

        /// <summary>
        /// Logs the code with every middle hyphen-separated group replaced by as many X characters,
        /// keeping the first and last groups. For example, "abcd1234-ab12-cd34-ef56-0123456789ab"
        /// is logged as "abcd1234-XXXX-XXXX-XXXX-0123456789ab". A code with no hyphen is logged
        /// whole, and with one hyphen both parts stay visible.
        /// </summary>
        public void logObfuskKey(string code)
        {
            var arr = code.Split(new[] { '-' });
            var temp = "";
            for (int i = 0; i < arr.Length; i++)
            {
                if (i == 0)
                {
                    temp += arr[i];
                }
                else if (i == arr.Length -1)
                {
                    temp += "-" + arr[i];
                }
                else
                {
                    var wordTemp = "";
                    for (int j = 0; j<arr[i].Length;j++)
                    {
                        wordTemp += "X";
                    }
                    temp += "-" + wordTemp;
                }
            }
            log.Trace("using ActivationCode: " + temp);
        }
        public void SearchFile()
        {
            log.Trace("Licence Call Started");
            string url = licenceservice.GetLicensingSerivceURL();
            string version = licenceservice.GetVersion();
            // The trimmed value is written back, so the view shows it and the length check ignores
            // surrounding spaces.
            ActivationCode = ActivationCode.Trim();
            logObfuskKey(ActivationCode);
            Guid testResult;
            // Parsed up front but consulted only after the length check passes; at exactly 36
            // characters only the hyphenated 8-4-4-4-12 GUID form parses.
            var testBool =  Guid.TryParse(ActivationCode, out testResult);
            if (ActivationCode.Length != 36)
            {
                LicenceLabelText = "Prawidłowy klucz powinien zawierać 36 znaków. Sprawdź swój klucz ponownie";
            }
            else if(!testBool)
            {
                LicenceLabelText = "Nie znaleźliśmy podanej licencji. Sprawdź jej poprawność i spróbuj ponownie";
            }
            else
            {
                // Values are concatenated into the query string as they are. MachineIdDisplay is
                // read here and may trigger its null handling.
                var requestUrl = url + "?code=" + ActivationCode + "&machine_id=" + MachineIdDisplay + "&version=" + version;
            try
            {
                    var request = (HttpWebRequest)WebRequest.Create(requestUrl);
                    var sendOldKey = false;
                // GetResponse throws WebException both for failed connections and for HTTP error
                // statuses, so both land in the first catch below.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var result = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    dynamic deserialized = JsonConvert.DeserializeObject(result);

                    // The server message is shown first and stays visible unless a later branch
                    // overwrites it, so INVALID_VERSION and FAIL show the service's own text.
                    LicenceLabelText = deserialized.licensing_message;
                    // FAIL only sets a flag; the second request with the old machine ID is made
                    // after this response is disposed.
                    if (deserialized.licensing_status == "FAIL")
                    {
                        sendOldKey = true;
                    }
                    else
                    {
                            if (deserialized.licensing_status == "INVALID_VERSION")
                            {
                                return;
                            }
                            // OK and NEW both count as success: the licence is stored, and
                            // Activated is set before closing so OnWindowClosing sees it and does
                            // not broadcast the close-program message. Any other status replaces
                            // the server message with a generic error.
                            var keyStatus = deserialized.licensing_status == "OK";
                            if (keyStatus || deserialized.licensing_status == "NEW")
                            {
                                licenceservice.StoreLicense();
                                Activated = true;
                                LicenceView.CloseWindow(false);
                            }
                            else
                            {
                                LicenceLabelText = "Wystąpił błąd";
                            }
                        }

                    }
                    // Repeats the request with OldMachineId and the same code and version. The
                    // reply is handled as above, except that a second FAIL makes no further
                    // request and leaves the server message shown.
                    if (sendOldKey)
                    {
                        requestUrl = url + "?code=" + ActivationCode + "&machine_id=" + OldMachineId + "&version=" + version;
                        request = (HttpWebRequest)WebRequest.Create(requestUrl);

                        using (var response = (HttpWebResponse)request.GetResponse())
                        {
                            var result = new StreamReader(response.GetResponseStream()).ReadToEnd();
                            dynamic deserialized = JsonConvert.DeserializeObject(result);

                            LicenceLabelText = deserialized.licensing_message;
                            if (deserialized.licensing_status == "FAIL")
                            {
                                sendOldKey = true;
                            }
                            else
                            {
                                if (deserialized.licensing_status == "INVALID_VERSION")
                                {
                                    return;
                                }
                                var keyStatus = deserialized.licensing_status == "OK";
                                if (keyStatus || deserialized.licensing_status == "NEW")
                                {
                                    licenceservice.StoreLicense();
                                    Activated = true;
                                    LicenceView.CloseWindow(false);
                                }
                                else
                                {
                                    LicenceLabelText = "Wystąpił błąd";
                                }
                            }

                        }
                    }


                }
            catch (WebException wex)
            {
                // Connection failures are logged only at trace level, while URL and other errors
                // go to the error log.
                LicenceLabelText = "Wystąpił problem z połączeniem internetowym!";
                log.Trace(wex);
            }
            catch (UriFormatException uriex)
            {
                LicenceLabelText = "Wystąpił problem z pobraniem adresu internetowego";
                log.Error(uriex);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a reply that is not valid JSON, is logged but leaves
                // the label as it was.
                log.Error(ex);
            }

            }



        }

        /// <summary>
        /// Stores the licence through the service and maps the result to the view: success
        /// activates and closes the window, while an invalid licence or an internal error shows a
        /// message asking the user to act.
        /// </summary>
        public void ActivateLicence()
        {
            var isActivated = licenceservice.StoreLicense();

            switch (isActivated)
            {
                case ValidateLicenseResult.LicenseOK:
                    Activated = true;
                    LicenceView.CloseWindow(false);
                    break;


                case ValidateLicenseResult.InvalidLicense:
                    LicenceLabelText = "Podana licencja jest nieprawidłowa, wybierz poprawny plik. W przypadku dalszych problemów skontaktuj się z FenraTia";
                    break;
                case ValidateLicenseResult.InternalError:
                    LicenceLabelText = "Program uległ uszkodzeniu, skontaktuj się z FenraTia";
                    break;
            }
            


        }

        /// <summary>
        /// Any exception from closing the view is logged and swallowed, so it does not propagate
        /// out of the command.
        /// </summary>
        public void CloseProgram()
        {
            try
            {
                log.Trace("Closing Program From Licence Window");
                LicenceView.CloseWindow(true);
            }
            catch (Exception ex)
            {
                log.Error("Licence Aplication Exit Failed", ex);
            }
        }

        /// <summary>
        /// Handler for the window's Closing event. When no licence was activated, it broadcasts
        /// CloseProgramMessage through the default messenger so recipients can shut the program
        /// down; the close itself is not cancelled here.
        /// </summary>
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (!Activated)
            {
                var messenger = GalaSoft.MvvmLight.Messaging.Messenger.Default;
                var closeProgramMessage = new CloseProgramMessage();
                messenger.Send(closeProgramMessage);
            }
        }
    }
}
