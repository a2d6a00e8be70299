/*
 * Tests of the administrator account through the title screen and password change view models, run
 * against the real database through OrvarContext. Each test first removes any stored admin row
 * with TakeAdmin, so the title screen meets a database with no admin. RestoreAdmin clears the
 * account again at the end and, if one was taken, writes it back through SetPassword. Screen
 * serves both view interfaces, handing back whatever password fields the test has set.
 */
using System.Linq;
using Immediate.Orvar.Data;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.ViewModel;
using Immediate.Orvar.Views;
using Xunit;

namespace Immediate.Orvar.Tests
{
    // Both view models work on the one account "admin": each test puts it back as it found it.
    public class AdminPasswordTests
    {
        /// <summary>
        /// Each getter returns the matching public field, so a test can change the entries between
        /// two runs of the same command.
        /// </summary>
        private class Screen : ITitleScreen, IPasswordChange
        {
            public string Password, NewPassword, NewPassword2;
            public string getPassword() { return Password; }
            public string getNewPassword() { return NewPassword; }
            public string getNewPassword2() { return NewPassword2; }
        }

        private readonly OrvarService service = new OrvarService();

        /// <summary>
        /// Returns the removed entity, or null when there was no admin; the entity outlives its
        /// disposed context, so only its values are read later.
        /// </summary>
        private static User TakeAdmin()
        {
            using (var context = new OrvarContext())
            {
                var admin = context.Users.SingleOrDefault(x => x.Username == "admin");
                if (admin != null)
                {
                    context.Users.Remove(admin);
                    context.SaveChanges();
                }
                return admin;
            }
        }

        private static void RestoreAdmin(User admin)
        {
            TakeAdmin();
            if (admin != null)
                new OrvarService().SetPassword("admin", admin.PasswordHash);
        }

        [Fact]
        public void TheFirstStartCreatesAdminAndALaterOneKeepsAChangedPassword()
        {
            // With no admin row, building the title screen must create the account with the
            // default password; the second build checks that an existing account is left
            // unchanged.
            var admin = TakeAdmin();
            try
            {
                var titleScreen = new TitleScreenViewModel(service, new Screen());
                Assert.True(service.Authenticate("admin", "admin"));
                Assert.Equal("Immediate Orvar 1.0.0", titleScreen.Version);

                service.SetPassword("admin", "changed");
                new TitleScreenViewModel(service, new Screen());
                Assert.True(service.Authenticate("admin", "changed"));
                Assert.False(service.Authenticate("admin", "admin"));
            }
            finally { RestoreAdmin(admin); }
        }

        [Fact]
        public void PasswordChangeChecksTheCurrentPasswordAndBothNewEntries()
        {
            var admin = TakeAdmin();
            try
            {
                service.SetPassword("admin", "old");
                var screen = new Screen { Password = "wrong", NewPassword = "new", NewPassword2 = "new" };
                var change = new PasswordChangeViewModel(service, screen);

                // A wrong current password sets only WrongPassword and leaves the stored password
                // as it was.
                change.ChangePasswordCommand.Execute(null);
                Assert.Equal("Błędne hasło", change.WrongPassword);
                Assert.True(service.Authenticate("admin", "old"));

                screen.Password = "old";
                screen.NewPassword2 = "other";
                change.ChangePasswordCommand.Execute(null);
                // A correct current password clears WrongPassword to an empty string even when the
                // two new entries then fail to match.
                Assert.Equal("", change.WrongPassword);
                Assert.Equal("Podano różne hasła", change.PassMatch);
                Assert.True(service.Authenticate("admin", "old"));

                screen.NewPassword2 = "new";
                change.ChangePasswordCommand.Execute(null);
                Assert.Equal("Zmieniono Hasło", change.Confirmed);
                Assert.True(service.Authenticate("admin", "new"));
                Assert.False(service.Authenticate("admin", "old"));
            }
            finally { RestoreAdmin(admin); }
        }
    }
}
