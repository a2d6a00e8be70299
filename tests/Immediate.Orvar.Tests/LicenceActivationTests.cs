/*
 * Tests of the licence activation view model and of LicensingService, run against the secure
 * config, the database key store and the licensing web service at the configured URL. Activate
 * builds a view model on a fake window that only counts CloseWindow calls, enters a code and runs
 * the search command. Each test then inspects the label text, the code as kept, the close count or
 * the activation flag.
 */
using System.Linq;
using Immediate.Orvar.Data;
using Immediate.Orvar.ViewModel;
using Immediate.Orvar.Views;
using Xunit;

namespace Immediate.Orvar.Tests
{
    public class LicenceActivationTests
    {
        private class LicenceWindow : ILicence
        {
            public int Closed;
            public void CloseWindow(bool closeApp) { Closed++; }
        }

        private readonly LicenceWindow window = new LicenceWindow();

        private LicenceViewModel Activate(string code)
        {
            var viewModel = new LicenceViewModel(window) { ActivationCode = code };
            // The tests expect the command enabled for every code they use, even one of the wrong
            // length, so the length check happens only when it runs.
            Assert.True(viewModel.SearchFileButtonCommand.CanExecute(null));
            viewModel.SearchFileButtonCommand.Execute(null);
            return viewModel;
        }

        [Fact]
        public void ACodeOfTheWrongLengthIsRefusedBeforeAnyRequest()
        {
            // Surrounding spaces are trimmed first; the remaining nine characters fall short of
            // the required 36.
            var viewModel = Activate("  1234-abcd  ");
            Assert.Equal("1234-abcd", viewModel.ActivationCode);
            Assert.StartsWith("Prawidłowy klucz powinien zawierać 36 znaków", viewModel.LicenceLabelText);
        }

        [Fact]
        public void ThirtySixCharactersThatAreNoGuidAreNotFound()
        {
            // Thirty-six characters pass the length check, but a string that does not parse as a
            // GUID is reported as not found.
            var viewModel = Activate(new string('x', 36));
            Assert.StartsWith("Nie znaleźliśmy podanej licencji", viewModel.LicenceLabelText);
        }

        [Fact]
        public void AValidCodeIsRefusedByTheServerForBothMachineIds()
        {
            var viewModel = Activate("6f1c2a9e-3b4d-4e5f-8a7b-1c2d3e4f5a6b");
            // The stand-in names the machine id it was last asked about: the old one, asked after
            // the first answer FAIL for the current one.
            Assert.NotEqual(viewModel.MachineIdDisplay, viewModel.OldMachineId);
            Assert.Equal("Licencja nie została aktywowana dla komputera " + viewModel.OldMachineId + ".", viewModel.LicenceLabelText);
            // A refusal must neither close the window, mark the view model activated nor store a
            // licence row.
            Assert.Equal(0, window.Closed);
            Assert.False(viewModel.Activated);
            Assert.Null(new LicensingService().GetLicense());
        }

        [Fact]
        public void VersionAndServiceUrlComeFromTheSecureConfigAndNeedThePublicKey()
        {
            var service = new LicensingService();
            Assert.Equal("Immediate Orvar 1.0.0", service.GetVersion());
            Assert.Equal("http://localhost:5080/licencja/", service.GetLicensingSerivceURL());
            using (var context = new OrvarContext())
            {
                // Removing the key row of series PU1 makes both reads return null; the finally
                // block adds the same entity back, so later tests still find the key.
                var key = context.KeyStore.Single(x => x.Series == "PU1");
                context.KeyStore.Remove(key);
                context.SaveChanges();
                try
                {
                    Assert.Null(service.GetVersion());
                    Assert.Null(service.GetLicensingSerivceURL());
                }
                finally
                {
                    context.KeyStore.Add(key);
                    context.SaveChanges();
                }
            }
        }
    }
}
