/*
 * Holds one API session together with the user and state derived from it, plus a shared Default
 * instance used by the rest of the program. The open and restore methods close any previous
 * session, try to get a new one, then set ActiveSession, State, StateDescription, ClientId and
 * ActiveUser together and raise StateChanged; failures are caught and stored as the description
 * rather than thrown. On success they subscribe to the session's Faulted event, which runs
 * ForceClose on the UI dispatcher so a broken session returns the connection to the guest state.
 * Default is guarded: Close ignores it, and every open-style method returns early while it holds a
 * session.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO;

using API = Ascon.Polynom.Api;
using Login = Ascon.Polynom.Login;

namespace PolynomEquipment
{
    [ComVisible(false)]
    public class PolynomConnection
    {
        #region Constructors

        /// <summary>
        /// Starts closed with an empty description and a guest user; every later assignment is a
        /// guest or a wrapped API user, so ActiveUser is never null.
        /// </summary>
        public PolynomConnection()
        {
            this.State = PolynomConnectionState.Closed;
            this.StateDescription = string.Empty;
            this.ActiveSession = null;
            this.ActiveUser = new GuestPolynomUser();
        }

        #endregion Constructors

        #region Public fields

        /// <summary>
        /// Shared instance; IsDefault compares against it by reference.
        /// </summary>
        public static readonly PolynomConnection Default = new PolynomConnection();

        #endregion Public fields

        #region Public events

        /// <summary>
        /// Raised after every open or restore attempt that gets past the early return, and by
        /// ForceClose when it actually closes a session.
        /// </summary>
        public event EventHandler StateChanged;

        #endregion Public events

        #region Public properties

        public API.ISession ActiveSession { get; private set; }

        public User ActiveUser { get; private set;}

        /// <summary>
        /// Guid.Empty while no session is open.
        /// </summary>
        public Guid SessionId => this.ActiveSession?.SessionHash ?? Guid.Empty;

        /// <summary>
        /// Client id used for the last open or restore; ForceClose resets it to Guid.Empty.
        /// </summary>
        public Guid ClientId { get; private set; }

        public bool IsDefault => this == Default;

        public PolynomConnectionState State { get; private set; }

        public string StateDescription { get; private set; }

        /// <summary>
        /// False without a session; otherwise asks the session factory whether the session's hash
        /// is remembered.
        /// </summary>
        public bool IsAuthenticationRemembered =>
            ActiveSession != null
            ? API.SessionFactory.IsSessionRemembered(ActiveSession.SessionHash)
            : false;

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Does nothing for Default, so the shared session survives calls that close before
        /// reopening; other instances are force-closed.
        /// </summary>
        public void Close()
        {
            if (IsDefault)
                return;
            ForceClose();
        }

        /// <summary>
        /// Opens with a fixed built-in client id, the same one used by the credential overload and
        /// as Restore's fallback.
        /// </summary>
        public void Open()
        {
            var client_id = new Guid(@"802E702F-9B93-4D1B-9CFB-CC20E20CD84B");
            this.Open(client_id);
        }

        /// <summary>
        /// Only State, StateDescription and ActiveSession change here: ActiveUser stays the guest,
        /// no event is raised, an error is kept as the description, and Default returns early if a
        /// session already exists.
        /// </summary>
        public void OpenUsingSystemAutentification()
        {
            if (IsDefault && (ActiveSession != null)) 
                return;
            try
            {
                API.ConnectionInfo connection_info = null;
                this.ActiveSession =
                    Login.LoginManager.OpenDefaultSession(
                        true,
                        string.Empty,
                        string.Empty,
                        out connection_info,
                        API.SessionOptions.None);
                this.State = PolynomConnectionState.Active;
            }
            catch (Exception ex)
            {
                this.State = PolynomConnectionState.Closed;
                this.StateDescription = ex.Message;
            }
        }

        /// <summary>
        /// Opens through TryOpenSessionWithRole for the given client id. A false result resets to
        /// the guest state with an empty description, which AuthenticationManager reports as
        /// cancellation.
        /// </summary>
        public void Open(Guid clientId)
        {
            if (IsDefault && (ActiveSession != null))
                return;
            // For other instances this drops any previous session first. For Default it is a
            // no-op, and the early return above has already ruled out an open session.
            Close();
            try
            {
                API.ISession session = null;
                API.ConnectionInfo connectionInfo = null;
                var result = Login.LoginManager.TryOpenSessionWithRole(clientId, out session, out connectionInfo);
                if (result)
                {
                    this.ActiveSession = session;
                    this.State = PolynomConnectionState.Active;
                    // The description is the session's display name, a space, then the
                    // connection's user name.
                    this.StateDescription = FormatSessionDescription(this.ActiveSession, connectionInfo);
                    this.ClientId = clientId;
                    this.ActiveUser = new RealPolynomUser(ActiveSession.SecurityManager.CurrentUser);
                    // SetActiveRole throws if no wrapped role matches the selected role's id; the
                    // catch below closes the session and turns that into a closed state.
                    this.ActiveUser.SetActiveRole(
                        ActiveUser.Roles.FirstOrDefault(item => item.Id == ActiveSession.SecurityManager.SelectedRole.Id));
                    // Subscribing last means the handler is attached only after every earlier step
                    // has succeeded.
                    this.ActiveSession.Faulted += OnActiveSessionFaulted;
                }
                else
                {
                    this.ActiveSession = null;
                    this.State = PolynomConnectionState.Closed;
                    this.StateDescription = string.Empty;
                    this.ClientId = Guid.Empty;
                    this.ActiveUser = new GuestPolynomUser();
                }
            }
            catch (Exception ex)
            {
                // The session may already be assigned when a later step throws, so it is closed
                // before being dropped.
                this.ActiveSession?.Close();
                this.ActiveSession = null;
                this.State = PolynomConnectionState.Closed;
                this.StateDescription = ex.Message;
                this.ClientId = Guid.Empty;
                this.ActiveUser = new GuestPolynomUser();
            }
            // Raised on success, on a false result and on failure alike.
            RaiseStateChangedEvent();
        }

        /// <summary>
        /// Uses the same fixed client id as Open().
        /// </summary>
        public void Open(string role, string user, string password)
        {
            var client_id = new Guid(@"802E702F-9B93-4D1B-9CFB-CC20E20CD84B");
            this.Open(client_id, role, user, password);
        }

        /// <summary>
        /// Credential login. After the session opens, the active role is the user's role whose name
        /// matches role ignoring case under the current culture; failing that, the role the session
        /// selected; failing both, none is set and ActiveRole stays null.
        /// </summary>
        public void Open(Guid clientId, string role, string user, string password)
        {
            if (IsDefault && (ActiveSession != null))
                return;
            Close();
            try
            {
                API.ConnectionInfo connection_info = null;
                // A null or empty password takes the first call, passing true and a null password;
                // any other password is passed with false.
                if (string.IsNullOrEmpty(password))
                    this.ActiveSession =
                        Login.LoginManager.OpenDefaultSession(
                            true,
                            user,
                            null,
                            out connection_info,
                            API.SessionOptions.None);
                else
                    this.ActiveSession =
                        Login.LoginManager.OpenDefaultSession(
                            false,
                            user,
                            password,
                            out connection_info,
                            API.SessionOptions.None);
                this.ActiveUser = new RealPolynomUser(ActiveSession.SecurityManager.CurrentUser);
                this.State = PolynomConnectionState.Active;
                this.StateDescription = FormatSessionDescription(this.ActiveSession, connection_info);
                this.ClientId = clientId;
                
                // Example: with role "admin" and user roles named "Admin" and "Viewer", "Admin" is
                // chosen; with role "other", the session's selected role is looked up instead.
                var target_role = ActiveUser.Roles
                                    .FirstOrDefault(item =>
                                        string.Compare(item.Name, role, StringComparison.CurrentCultureIgnoreCase) == 0);
                if (target_role == null)
                    target_role = ActiveUser.Roles
                                    .FirstOrDefault(item =>
                                        item.Id == ActiveSession.SecurityManager.SelectedRole.Id);
                if (target_role != null)
                    ActiveUser.SetActiveRole(target_role);

                this.ActiveSession.Faulted += OnActiveSessionFaulted;
            }
            catch (Exception ex)
            {
                // Here ClientId keeps the requested id, and ActiveUser is left as it stood when
                // the exception occurred.
                this.ActiveSession?.Close();
                this.ActiveSession = null;
                this.State = PolynomConnectionState.Closed;
                this.StateDescription = ex.Message;
                this.ClientId = clientId;
            }
            RaiseStateChangedEvent();
        }

        /// <summary>
        /// Restores a remembered session by id. If the direct restore returns no session, or one
        /// with no selected role, it falls back to TryRestoreSessionWithRole. ClientId becomes id
        /// only when that fallback succeeds; otherwise, including when the direct restore already
        /// had a role, it becomes the fixed client id.
        /// </summary>
        public void Restore(Guid id)
        {
            if (IsDefault && (ActiveSession != null))
                return;
            Close();
            try
            {
                API.ConnectionInfo connection_info;
                var session = API.SessionFactory.RestoreSession(id, out connection_info, API.SessionOptions.None);

                if (session == null)
                {
                    if (Login.LoginManager.TryRestoreSessionWithRole(id, ref session, ref connection_info))
                        this.ClientId = id;
                    else
                        this.ClientId = new Guid(@"802E702F-9B93-4D1B-9CFB-CC20E20CD84B");
                }
                else if (session.SecurityManager.SelectedRole == null)
                {
                    // The roleless session is closed before the fallback replaces it through the
                    // ref argument.
                    session.Close();
                    if (Login.LoginManager.TryRestoreSessionWithRole(id, ref session, ref connection_info))
                        this.ClientId = id;
                    else
                        this.ClientId = new Guid(@"802E702F-9B93-4D1B-9CFB-CC20E20CD84B");
                }
                else
                {
                    this.ClientId = new Guid(@"802E702F-9B93-4D1B-9CFB-CC20E20CD84B");
                }

                // A null session here resets to the guest state with an empty description, which
                // AuthenticationManager reports as cancellation.
                if (session != null)
                {
                    this.ActiveSession = session;
                    this.State = PolynomConnectionState.Active;
                    this.StateDescription = FormatSessionDescription(this.ActiveSession, connection_info);
                    this.ActiveUser = new RealPolynomUser(ActiveSession.SecurityManager.CurrentUser);
                    this.ActiveUser.SetActiveRole(
                        ActiveUser.Roles.FirstOrDefault(item => item.Id == ActiveSession.SecurityManager.SelectedRole.Id));
                    this.ActiveSession.Faulted += OnActiveSessionFaulted;
                }
                else
                {
                    this.ActiveSession = null;
                    this.State = PolynomConnectionState.Closed;
                    this.StateDescription = string.Empty;
                    this.ActiveUser = new GuestPolynomUser();
                    this.ClientId = Guid.Empty;
                }
            }
            catch (FileNotFoundException)
            {
                this.State = PolynomConnectionState.Closed;
                this.StateDescription = @"Бла бла бла";
                this.ActiveUser = new GuestPolynomUser();
            }
            catch (Exception ex)
            {
                this.ActiveSession?.Close();
                this.ActiveSession = null;
                this.State = PolynomConnectionState.Closed;
                this.StateDescription = ex.Message;
                this.ActiveUser = new GuestPolynomUser();
                this.ClientId = Guid.Empty;
            }
            RaiseStateChangedEvent();
        }

        /// <summary>
        /// Asks the session factory to forget the current session's hash; does nothing without a
        /// session.
        /// </summary>
        public void ForgetRememberedAuthentication()
        {
            if (ActiveSession == null)
                return;
            API.SessionFactory.ForgetSession(ActiveSession.SessionHash);
        }
        #endregion Public methods

        #region Internal methods

        /// <summary>
        /// Closes and disposes the session and resets to the guest state, even for Default. With no
        /// session it changes nothing and raises no event.
        /// </summary>
        internal void ForceClose()
        {
            if (ActiveSession != null)
            {
                ActiveSession.Close();
                ActiveSession.Dispose();
                this.ActiveUser = new GuestPolynomUser();
                this.ActiveSession = null;
                this.State = PolynomConnectionState.Closed;
                this.StateDescription = string.Empty;
                this.ClientId = Guid.Empty;
                RaiseStateChangedEvent();
            }
        }

        #endregion Internal methods

        #region Private methods

        /// <summary>
        /// Empty for a null session. Otherwise it returns the display name, a space and the
        /// connection user name, using an empty name when connectionInfo is null; for example
        /// "Main" and "user1" give "Main user1".
        /// </summary>
        private static string FormatSessionDescription(API.ISession session, API.ConnectionInfo connectionInfo)
        {
            if (session == null)
                return string.Empty;
            return session.SessionDefinition.DisplayName + @" " + (connectionInfo?.Username ?? string.Empty);
        }

        /// <summary>
        /// Faulted may arrive off the UI thread. In that case ForceClose is queued on the
        /// application dispatcher, so the reset and the StateChanged it raises run on the UI
        /// thread.
        /// </summary>
        private void OnActiveSessionFaulted(object sender, EventArgs eventArgs)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(ForceClose));
                return;
            }

            ForceClose();
        }

        private void RaiseStateChangedEvent()
        {
            this.StateChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion Private methods
    }
}
