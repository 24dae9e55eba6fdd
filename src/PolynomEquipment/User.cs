/*
 * Abstract base for the connected user and the guest, exposing profile data, a role list and an
 * active role that can be set once. Because the constructor is internal, only types in this
 * assembly can derive from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PolynomEquipment
{
    public abstract class User
    {
        #region Internal Constructors

        internal User()
        {}

        #endregion Internal Constructors

        #region Public Properties

        public abstract Guid Id { get; }

        public abstract string Login { get; }

        public abstract string FullName { get; }

        public abstract string Email { get; }

        public abstract byte[] Photo { get; }

        public abstract bool IsAdministrator { get; }

        public abstract IReadOnlyList<UserRole> Roles { get; }

        public abstract string LastName { get; }

        public abstract string FirstName { get; }

        public abstract string Patronymic { get; }

        public abstract string Phone { get; }

        public abstract string InstantMessaging { get; }

        public abstract string Website { get; }

        public abstract string AdditionalInfo { get; }

        /// <summary>
        /// Null until SetActiveRole succeeds; the private setter makes that method the only way to
        /// change it.
        /// </summary>
        public UserRole ActiveRole { get; private set; } = null;

        #endregion Public Properties

        #region Public methods

        /// <summary>
        /// Sets the active role a single time: null throws ArgumentNullException, a second call
        /// throws InvalidOperationException, and a role not in Roles throws ArgumentException.
        /// Contains uses default equality, which for the shown role types is reference equality, so
        /// a separately built wrapper for the same role is rejected.
        /// </summary>
        public void SetActiveRole(UserRole role)
        {
            if (role == null)
                throw new ArgumentNullException(nameof(role));
            if (ActiveRole != null)
                throw new InvalidOperationException();
            if (Roles.Contains(role) == false)
                throw new ArgumentException();
            ActiveRole = role;
        }

        #endregion Public methods
    }
}
