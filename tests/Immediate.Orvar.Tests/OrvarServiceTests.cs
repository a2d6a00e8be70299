/*
 * Tests of OrvarService's patient and user storage against the real database, each removing what
 * it added in a finally block. The assembly attribute turns off parallel runs for the whole test
 * assembly, so test classes that share one database and its single admin account never run at the
 * same time. NewPatient gives a patient with a random surname, which the other test classes also
 * use to find their own rows among stored ones.
 */
using System;
using System.Linq;
using Immediate.Orvar.Data;
using Immediate.Orvar.Data.DataObjects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Immediate.Orvar.Tests
{
    public class OrvarServiceTests
    {
        private readonly OrvarService service = new OrvarService();

        internal static Patient NewPatient()
        {
            // The surname is T plus the first twelve of the 32 hex digits of a new GUID, so a
            // lookup by surname finds only this patient.
            return new Patient { Name = "Jan", Surname = "T" + Guid.NewGuid().ToString("N").Substring(0, 12), Birthday = "07.03.1985", Sex = "mężczyzna" };
        }

        [Fact]
        public void NewPatientIsSavedAndReadBackThroughRefresh()
        {
            var patient = NewPatient();
            // Saving a patient with no id inserts it and returns the new id, which must be
            // positive.
            var id = service.Save(patient);
            try
            {
                Assert.True(id > 0);
                var stored = service.Refresh().Single(x => x.Id == id);
                Assert.Equal(patient.Surname, stored.Surname);
                Assert.Equal("07.03.1985", stored.Birthday);
                Assert.Equal("mężczyzna", stored.Sex);
            }
            finally { service.Delete(new Patient { Id = id }); }
        }

        [Fact]
        public void SaveOfAnExistingIdChangesThatPatientAndAddsNone()
        {
            var id = service.Save(NewPatient());
            try
            {
                var count = service.Refresh().Count;
                var changed = NewPatient();
                changed.Id = id;
                changed.Address = "Kraków";
                // Saving with an existing id returns that same id and changes the row instead of
                // adding one; the count before and after must match.
                Assert.Equal(id, service.Save(changed));
                var patients = service.Refresh();
                Assert.Equal(count, patients.Count);
                var stored = patients.Single(x => x.Id == id);
                Assert.Equal(changed.Surname, stored.Surname);
                Assert.Equal("Kraków", stored.Address);
            }
            finally { service.Delete(new Patient { Id = id }); }
        }

        [Fact]
        public void DeleteRemovesAnExistingPatientAndRefusesAnUnknownId()
        {
            var id = service.Save(NewPatient());
            Assert.True(service.Delete(new Patient { Id = id }));
            Assert.DoesNotContain(service.Refresh(), x => x.Id == id);
            // A second delete of the same id returns false, so Delete reports whether a row was
            // found.
            Assert.False(service.Delete(new Patient { Id = id }));
        }

        [Fact]
        public void SetPasswordCreatesTheUserThenChangesThePassword()
        {
            // A fresh random name ensures the user does not exist yet; the finally block removes
            // it directly through the context.
            var user = "u" + Guid.NewGuid().ToString("N");
            try
            {
                Assert.False(service.checkIfExists(user));
                Assert.False(service.Authenticate(user, "first"));
                // SetPassword both creates a missing user and changes an existing user's password,
                // returning true each time here.
                Assert.True(service.SetPassword(user, "first"));
                Assert.True(service.checkIfExists(user));
                Assert.True(service.Authenticate(user, "first"));
                Assert.False(service.Authenticate(user, "wrong"));
                Assert.True(service.SetPassword(user, "second"));
                Assert.False(service.Authenticate(user, "first"));
                Assert.True(service.Authenticate(user, "second"));
            }
            finally
            {
                using (var context = new OrvarContext())
                {
                    context.Users.RemoveRange(context.Users.Where(x => x.Username == user));
                    context.SaveChanges();
                }
            }
        }
    }
}
