/*
 * Tests of LicensingService.ValidateLicense on the shared database: with no licence row it reports
 * LicenseMissing, and a row holding another machine's value gives InvalidLicense.
 */
using System.Linq;
using Immediate.Orvar.Data;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Data.Interfaces;
using Xunit;

namespace Immediate.Orvar.Tests
{
    public class LicensingServiceTests
    {
        private readonly LicensingService service = new LicensingService();

        [Fact]
        public void ValidateLicenseWithoutALicenceRowReportsItMissing()
        {
            Assert.Null(service.GetLicense());
            Assert.Equal(ValidateLicenseResult.LicenseMissing, service.ValidateLicense());
        }

        [Fact]
        public void ValidateLicenseWithAnotherMachinesIdReportsItInvalid()
        {
            Assert.NotEqual(service.GetMachineID(), service.GetOldMachineID());
            using (var context = new OrvarContext())
            {
                context.Licenses.Add(new License { Series = "PU1", Value = "0000-OTHER-MACHINE" });
                context.SaveChanges();
            }
            try
            {
                Assert.Equal(ValidateLicenseResult.InvalidLicense, service.ValidateLicense());
            }
            finally
            {
                using (var context = new OrvarContext())
                {
                    // Rows are removed by their value, so every row this test added goes, whatever
                    // else is stored.
                    context.Licenses.RemoveRange(context.Licenses.Where(x => x.Value == "0000-OTHER-MACHINE"));
                    context.SaveChanges();
                }
            }
        }
    }
}
