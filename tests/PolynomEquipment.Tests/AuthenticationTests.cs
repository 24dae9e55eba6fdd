/*
 * Checks how AuthenticationManager signs in and out against the shared PolynomConnection.Default,
 * whose State, ActiveUser and StateDescription each test reads afterwards. Sign-in goes through
 * either the login-and-password overload, which records a failure in the connection state, or the
 * console prompt, whose answers the Console helper supplies and whose failures come out as
 * exceptions. Users, roles and passwords come from the database that LoginManager reads: admin in
 * Администраторы and designer in Конструкторы. The last test follows one client id through
 * remembering, restoring and forgetting a sign-in.
 */
using System;
using System.Linq;
using Xunit;

namespace PolynomEquipment.Tests
{
    public class AuthenticationTests : TestBase
    {
        /// <summary>
        /// AuthenticationManager changes this one shared connection, so state is checked here
        /// rather than on a returned value.
        /// </summary>
        static PolynomConnection Connection => PolynomConnection.Default;

        [Fact]
        public void SignInByLoginTakesTheRoleAskedForOrTheSelectedOne()
        {
            // The role is asked for in lower case yet Администраторы is taken, so the role name is
            // matched without regard to case; Deauthenticate then returns the connection to Closed
            // before the next sign-in.
            AuthenticationManager.Authenticate("администраторы", "admin", "admin");
            Assert.Equal(PolynomConnectionState.Active, Connection.State);
            Assert.Equal(("admin", "Администраторы", true), (Connection.ActiveUser.Login, Connection.ActiveUser.ActiveRole.Name, Connection.ActiveUser.IsAdministrator));
            AuthenticationManager.Deauthenticate();

            // No role has this name, so the sign-in does not fail but keeps the role LoginManager
            // selected, the first of designer's roles.
            AuthenticationManager.Authenticate("Нет такой", "designer", "designer");
            Assert.Equal(("designer", "Конструкторы", false), (AuthenticationManager.ActiveUser.Login, AuthenticationManager.ActiveUser.ActiveRole.Name, AuthenticationManager.ActiveUser.IsAdministrator));
        }

        [Fact]
        public void AWrongPasswordLeavesTheConnectionClosedWithTheError()
        {
            // OpenDefaultSession throws UnauthorizedAccessException for this password; this
            // overload does not let it escape, since the call has no Assert.Throws, and instead
            // leaves the connection Closed with the message in StateDescription.
            AuthenticationManager.Authenticate("", "admin", "wrong");

            Assert.Equal(PolynomConnectionState.Closed, Connection.State);
            Assert.Contains("Неверный пароль", Connection.StateDescription);
        }

        [Fact]
        public void ADismissedDialogIsACancelAndAFailedOneAnError()
        {
            // An empty login makes TryOpenSessionWithRole return false, which becomes
            // AuthenticationCancelledException; a wrong password at the prompt throws inside
            // OpenDefaultSession and becomes AuthenticationException, unlike the three-argument
            // overload above.
            Assert.Throws<AuthenticationCancelledException>(() => Console("", () => AuthenticationManager.Authenticate()));
            Assert.Throws<AuthenticationException>(() => Console("admin\nwrong\n", () => AuthenticationManager.Authenticate()));
            Assert.Equal(PolynomConnectionState.Closed, Connection.State);
        }

        [Fact]
        public void ASystemSignInOfAnOSUserMissingFromTheDatabaseIsAnErrorAndNotACancel()
        {
            // A system sign-in passes an empty login, which OpenDefaultSession replaces with
            // Environment.UserName; the test relies on that OS name being neither admin nor
            // designer, so the lookup fails with "не найден".
            var error = Assert.Throws<AuthenticationException>(() => AuthenticationManager.SystemAutentificate());
            Assert.Contains(Environment.UserName + " не найден", error.Message);
        }

        [Fact]
        public void UsersAndRolesListTheDatabaseWhileSignedInOnly()
        {
            // Before any sign-in both lists are empty rather than listing the database.
            Assert.Empty(AuthenticationManager.Users);
            Assert.Empty(AuthenticationManager.Roles);

            Console("designer\ndesigner\n", () => AuthenticationManager.Authenticate());

            // Assert.Equal on sequences compares order too, so users and roles must come out in
            // exactly this order.
            Assert.Equal(new[] { "admin", "designer" }, AuthenticationManager.Users.Select(u => u.Login));
            Assert.Equal(new[] { "Администраторы", "Конструкторы" }, AuthenticationManager.Roles.Select(r => r.Name));
        }

        [Fact]
        public void DeauthenticateReturnsToTheGuestAndRaisesStateChanged()
        {
            AuthenticationManager.Authenticate("", "admin", "admin");
            var raised = 0;
            EventHandler handler = (s, e) => raised++;
            // The handler is removed in finally so a throwing Deauthenticate cannot leave it
            // attached to the shared connection.
            Connection.StateChanged += handler;
            try { AuthenticationManager.Deauthenticate(); }
            finally { Connection.StateChanged -= handler; }

            Assert.Equal(1, raised);
            // After sign-out ActiveUser is a guest with an empty Id, not null.
            Assert.Equal((PolynomConnectionState.Closed, Guid.Empty, "Guest"), (Connection.State, AuthenticationManager.ActiveUser.Id, AuthenticationManager.ActiveUser.FullName));
        }

        [Fact]
        public void ARememberedSignInIsRestoredUntilItIsForgotten()
        {
            var clientId = Guid.NewGuid();
            // A fresh Guid has never signed in, so nothing is remembered for it.
            Assert.False(AuthenticationManager.IsAuthenticationRemembered(clientId));

            // The console sign-in is stored under clientId, which IsAuthenticationRemembered then
            // finds.
            Console("admin\nadmin\n", () => AuthenticationManager.Authenticate(clientId));
            Assert.True(AuthenticationManager.IsAuthenticationRemembered(clientId));
            Assert.True(Connection.IsAuthenticationRemembered);
            // This clears the connection's own flag, yet the restore below still succeeds, so the
            // record kept for clientId survives it.
            Connection.ForgetRememberedAuthentication();
            Assert.False(Connection.IsAuthenticationRemembered);
            AuthenticationManager.Deauthenticate();

            // The console input is empty, so a prompt would be dismissed; Active state proves the
            // session came from the stored sign-in, and ClientId is the id it was restored from.
            Console("", () => AuthenticationManager.RestoreAuthentication(clientId));
            Assert.Equal((PolynomConnectionState.Active, clientId, "admin"), (Connection.State, Connection.ClientId, Connection.ActiveUser.Login));

            // Only this call removes the record kept for the client id.
            AuthenticationManager.ForgetRememberedAuthentication(clientId);
            Assert.False(AuthenticationManager.IsAuthenticationRemembered(clientId));
        }
    }
}
