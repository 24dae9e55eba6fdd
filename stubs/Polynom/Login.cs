// Stand-in for the sign-in part of the Polynom client API (Ascon.Polynom.Login.LoginManager,
// Ascon.Polynom.Api.SessionFactory) and for its sessions. The sign-in dialog is replaced by the
// console: "Login:" and "Password:" are read from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using Ascon.Polynom.Api;
using PolynomStandIn;

namespace PolynomStandIn
{
    public class Session : ISession, ISecurityManager
    {
        internal Session(User user, IRole role)
        {
            User = user;
            SelectedRole = role;
            SessionFactory.Remembered[SessionHash] = this;
        }

        internal static Session Open(User user, IRole role, out ConnectionInfo connectionInfo)
        {
            connectionInfo = new ConnectionInfo { Username = user.Login };
            return new Session(user, role);
        }

        internal User User { get; }
        public Guid SessionHash { get; } = Guid.NewGuid();
        public ISessionDefinition SessionDefinition => Database.Current;
        public IObjects Objects => Database.Current;
        public ISecurityManager SecurityManager => this;
        public IUser CurrentUser => User;
        public IRole SelectedRole { get; }
        public IEnumerable<IUser> AllUsers => Database.Current.Users;
        public IEnumerable<IRole> AllRoles => Database.Current.Roles;
        public bool IsClosed { get; private set; }

        /// <summary>The in-memory store never faults.</summary>
        public event EventHandler Faulted { add { } remove { } }

        public void Close() => IsClosed = true;

        public void Dispose() { }
    }

}

namespace Ascon.Polynom.Api
{
    /// <summary>Every opened session is remembered by its hash until it is forgotten.</summary>
    public static class SessionFactory
    {
        internal static readonly Dictionary<Guid, Session> Remembered = new Dictionary<Guid, Session>();

        public static bool IsSessionRemembered(Guid sessionHash) => Remembered.ContainsKey(sessionHash);

        public static void ForgetSession(Guid sessionHash) => Remembered.Remove(sessionHash);

        public static ISession RestoreSession(Guid sessionHash, out ConnectionInfo connectionInfo, SessionOptions options)
        {
            connectionInfo = null;
            return Remembered.TryGetValue(sessionHash, out var known) ? Session.Open(known.User, known.SelectedRole, out connectionInfo) : null;
        }
    }
}

namespace Ascon.Polynom.Login
{
    /// <summary>A successful console sign-in is remembered for its client id until DeleteAuthorizationInfo.</summary>
    public static class LoginManager
    {
        static readonly Dictionary<Guid, Session> SignIns = new Dictionary<Guid, Session>();

        /// <summary>System sign-in needs no password; an empty login is the OS user name.</summary>
        public static ISession OpenDefaultSession(bool useSystemAccount, string login, string password,
            out ConnectionInfo connectionInfo, SessionOptions options)
        {
            if (string.IsNullOrEmpty(login))
                login = Environment.UserName;
            var user = Database.Current.Users.FirstOrDefault(u => u.Login == login)
                ?? throw new UnauthorizedAccessException($"Пользователь {login} не найден");
            if (!useSystemAccount && user.Password != password)
                throw new UnauthorizedAccessException($"Неверный пароль пользователя {login}");
            return Session.Open(user, user.AllRoles.First(), out connectionInfo);
        }

        /// <summary>False when the sign-in is dismissed: an empty login or the end of input.</summary>
        public static bool TryOpenSessionWithRole(Guid clientId, out ISession session, out ConnectionInfo connectionInfo)
        {
            session = null;
            connectionInfo = null;
            if (TryRestoreSessionWithRole(clientId, ref session, ref connectionInfo))
                return true;
            Console.Write("Login: ");
            var login = Console.ReadLine();
            if (string.IsNullOrEmpty(login))
                return false;
            Console.Write("Password: ");
            session = OpenDefaultSession(false, login, Console.ReadLine(), out connectionInfo, SessionOptions.None);
            SignIns[clientId] = (Session)session;
            return true;
        }

        public static bool TryRestoreSessionWithRole(Guid clientId, ref ISession session, ref ConnectionInfo connectionInfo)
        {
            if (!SignIns.TryGetValue(clientId, out var known))
                return false;
            session = Session.Open(known.User, known.SelectedRole, out connectionInfo);
            return true;
        }

        public static Guid GetAuthorizationInfo(Guid clientId) =>
            SignIns.TryGetValue(clientId, out var known) ? known.SessionHash : Guid.Empty;

        public static void DeleteAuthorizationInfo(Guid clientId) => SignIns.Remove(clientId);
    }
}
