/*
 * Wraps an API user as a User. Profile properties read straight through to the wrapped object,
 * while the role list is captured once at construction as read-only wrappers. Administrator status
 * depends on the active role, which the connection sets after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using API = Ascon.Polynom.Api;
using Drawing = System.Drawing;

namespace PolynomEquipment
{
    internal sealed class RealPolynomUser : User
    {
        #region Private fields

        private readonly API.IUser _User;

        /// <summary>
        /// Fixed role id that IsAdministrator compares against the active role.
        /// </summary>
        private static readonly Guid _AdministratorRoleId = new Guid(@"80A5D9AC-9618-45D3-A48A-D7EE7B426D8C");

        #endregion Private fields

        #region Internal Constructors

        /// <summary>
        /// Rejects null. Roles added to the API user later do not appear in Roles, because the list
        /// is built here once.
        /// </summary>
        internal RealPolynomUser(API.IUser user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));
            _User = user;
            this.Roles =
                _User.AllRoles
                    .Select(item => new RealPolynomUserRole(item))
                    .ToList()
                    .AsReadOnly();
        }

        #endregion Internal Constructors

        #region Public Properties

        public override Guid Id => _User.Id;

        public override byte[] Photo => _User.Photo;

        /// <summary>
        /// False when no role is active, because the null-conditional gives null, which never
        /// equals the Guid.
        /// </summary>
        public override bool IsAdministrator => (ActiveRole?.Id == _AdministratorRoleId);

        public override string FullName => _User.FullName;

        public override string Login => _User.Login;

        public override string Email => _User.Email;

        public override IReadOnlyList<UserRole> Roles { get; }

        public override string LastName => _User.LastName;

        public override string FirstName => _User.FirstName;

        public override string Patronymic => _User.Patronymic;

        public override string Phone => _User.Phone;

        public override string InstantMessaging => _User.Im;

        public override string Website => _User.Web;

        public override string AdditionalInfo => _User.AdditionalInfo;

        #endregion Public Properties
    }
}
