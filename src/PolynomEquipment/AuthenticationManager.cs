/*
 * Static front over the shared default PolynomConnection that opens, restores and closes it and
 * turns the outcomes into exceptions. Most open-style methods call the connection, wrap anything
 * it throws in AuthenticationException, then inspect State and StateDescription. Closed with no
 * description means the user cancelled; any other non-active state is a failure carrying the
 * description. The user and role lists come from the active session's security manager and are
 * empty while no session is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

using API = Ascon.Polynom.Api;
using Login = Ascon.Polynom.Login;

namespace PolynomEquipment
{
    public static class AuthenticationManager
    {
        #region Public Properties

        /// <summary>
        /// This is the default connection's user, which is a guest object whenever no session is
        /// open.
        /// </summary>
        public static User ActiveUser => PolynomConnection.Default.ActiveUser;

        /// <summary>
        /// Builds a new list of new role wrappers on every read.
        /// </summary>
        public static List<UserRole> Roles
        {
            get
            {
                if (PolynomConnection.Default.State != PolynomConnectionState.Active)
                    return new List<UserRole>();

                return
                    PolynomConnection.Default.ActiveSession.SecurityManager.AllRoles
                        .Select(item => (UserRole)(new RealPolynomUserRole(item)))
                        .ToList();
            }
        }

        /// <summary>
        /// Cache for Users, filled on the first read made while the connection is active. Only that
        /// getter assigns it, so later reads reuse the first list.
        /// </summary>
        static List<User> _Users = null;
        public static List<User> Users
        {
            get
            {
                if (PolynomConnection.Default.State != PolynomConnectionState.Active)
                    return new List<User>();

                if (_Users == null)
                    _Users =
                        PolynomConnection.Default.ActiveSession.SecurityManager.AllUsers
                            .Select(item => (User)(new RealPolynomUser(item)))
                            .ToList();

                // Returns a copy so callers cannot change the cached list.
                return _Users?.ToList() ?? new List<User>();
            }
        }

        #endregion Public Properties

        #region Public methods

        /// <summary>
        /// Uses the operating-system login. If the default connection already holds a session, the
        /// open returns early with State still Active, so no exception follows.
        /// </summary>
        public static void SystemAutentificate()
        {
            try { PolynomConnection.Default.OpenUsingSystemAutentification(); }
            catch (Exception ex) { throw new AuthenticationException(ex.Message); }

            // Example: an open that left State Closed with message "x" raises
            // AuthenticationException("x"), while Closed with an empty message raises
            // AuthenticationCancelledException.
            if ((PolynomConnection.Default.State == PolynomConnectionState.Closed) &&
                (string.IsNullOrEmpty(PolynomConnection.Default.StateDescription)))
                throw new AuthenticationCancelledException();

            if (PolynomConnection.Default.State != PolynomConnectionState.Active)
                throw new AuthenticationException(PolynomConnection.Default.StateDescription);
        }

        /// <summary>
        /// Opens through the connection's parameterless Open, which uses its fixed built-in client
        /// id.
        /// </summary>
        public static void Authenticate()
        {
            try { PolynomConnection.Default.Open(); }
            catch (Exception ex) { throw new AuthenticationException(ex.Message); }

            if ((PolynomConnection.Default.State == PolynomConnectionState.Closed) &&
                (string.IsNullOrEmpty(PolynomConnection.Default.StateDescription)))
                throw new AuthenticationCancelledException();

            if (PolynomConnection.Default.State != PolynomConnectionState.Active)
                throw new AuthenticationException(PolynomConnection.Default.StateDescription);
        }

        /// <summary>
        /// Applies the same checks as Authenticate(). When TryOpenSessionWithRole returns false,
        /// State is left Closed with an empty description, which surfaces as
        /// AuthenticationCancelledException.
        /// </summary>
        public static void Authenticate(Guid clientId)
        {
            try { PolynomConnection.Default.Open(clientId); }
            catch (Exception ex) { throw new AuthenticationException(ex.Message); }

            if ((PolynomConnection.Default.State == PolynomConnectionState.Closed) &&
                (string.IsNullOrEmpty(PolynomConnection.Default.StateDescription)))
                throw new AuthenticationCancelledException();

            if (PolynomConnection.Default.State != PolynomConnectionState.Active)
                throw new AuthenticationException(PolynomConnection.Default.StateDescription);
        }

        /// <summary>
        /// Unlike the other overloads, this one does not inspect State afterwards. Open catches its
        /// own failures and records them in StateDescription, so callers must check the connection
        /// state to learn whether it succeeded.
        /// </summary>
        public static void Authenticate(string role, string login, string password)
        {
            try { PolynomConnection.Default.Open(role, login, password); }
            catch (Exception ex) { throw new AuthenticationException(ex.Message); }
        }

        /// <summary>
        /// ForceClose acts even on the default connection, unlike Close, and raises StateChanged
        /// only when a session was open.
        /// </summary>
        public static void Deauthenticate()
        {
            PolynomConnection.Default.ForceClose();
        }

        public static void ForgetRememberedAuthentication(Guid clientId)
        {
            Login.LoginManager.DeleteAuthorizationInfo(clientId);
        }

        /// <summary>
        /// True when the login manager returns stored authorization info for this client id,
        /// meaning any value other than Guid.Empty.
        /// </summary>
        public static bool IsAuthenticationRemembered(Guid clientId)
        {
            var rights = Login.LoginManager.GetAuthorizationInfo(clientId);
            if (rights == Guid.Empty)
                return false;
            return true;
        }

        /// <summary>
        /// Restores a session by id with the same state checks as the open methods. A restore that
        /// yields no session ends Closed with an empty description and so reports cancellation.
        /// </summary>
        public static void RestoreAuthentication(Guid id)
        {
            try { PolynomConnection.Default.Restore(id); }
            catch (Exception ex) { throw new AuthenticationException(ex.Message); }

            if ((PolynomConnection.Default.State == PolynomConnectionState.Closed) &&
                (string.IsNullOrEmpty(PolynomConnection.Default.StateDescription)))
                throw new AuthenticationCancelledException();

            if (PolynomConnection.Default.State != PolynomConnectionState.Active)
                throw new AuthenticationException(PolynomConnection.Default.StateDescription);
        }

        #endregion Public methods
    }
}
