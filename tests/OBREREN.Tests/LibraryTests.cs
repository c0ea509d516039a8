/*
 * Exercises the shared library's sign-in and business-unit query directly against the seeded
 * server, with no app screen involved; each sign-in goes through Server.SignIn, which logs out
 * first, so no test depends on a session left by another.
 */
using System.Linq;
using System.Threading.Tasks;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using Xunit;

namespace OBREREN.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Touching Server runs its static constructor, which points ParseClient at the configured
        /// server before the test body runs.
        /// </summary>
        public LibraryTests() => Server.Use();

        [Fact]
        public async Task SignInAcceptsTheManagerAndRefusesDisabledProfilesAndWrongPasswords()
        {
            Assert.True(await Server.SignIn(Server.Manager, Server.ManagerPassword));
            Assert.True(UserAccess.Instance.LoggedIn);

            Assert.False(await Server.SignIn(Server.Disabled, Server.DisabledPassword));
            Assert.True(UserAccess.Instance.AccountLocked);

            Assert.False(await Server.SignIn(Server.Manager, "wrong"));
            Assert.False(UserAccess.Instance.LoggedIn);
        }

        [Fact]
        public async Task BusinessUnitsAreScopedByTheUsersPermissions()
        {
            Assert.True(await Server.SignIn(Server.Manager, Server.ManagerPassword));

            var units = await new BusinessUnitsDataService().GetAllBusinessUnits(new ViewQuerySelectionObject());

            Assert.Equal(new[] { "North Farm", "South Farm" }, units.Select(b => b.BUName).ToArray());
        }
    }
}
