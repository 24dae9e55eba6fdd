/*
 * User object shown while no session is open: an empty id, a fixed guest name, no photo, no
 * administrator rights and empty strings for every other profile field.
 */
using PolynomEquipment;

using Drawing = System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace PolynomEquipment
{
    internal sealed class GuestPolynomUser : User
    {
        #region Internal Constructors

        /// <summary>
        /// Creates the single guest role and activates it at once, so a guest always has a non-null
        /// ActiveRole. Since SetActiveRole accepts only one call, it cannot be changed later.
        /// </summary>
        public GuestPolynomUser()
        {
            Roles = new List<UserRole>(1) { new GuestPolynomUserRole() };
            SetActiveRole(Roles.First());
        }

        #endregion Internal Constructors

        #region Public Properties

        public override System.Guid Id => System.Guid.Empty;

        public override byte[] Photo => null;

        public override bool IsAdministrator => false;

        public override string FullName => @"Guest";

        public override string Login => string.Empty;

        public override string Email => string.Empty;

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        public override IReadOnlyList<UserRole> Roles { get; }

        public override string LastName => string.Empty;

        public override string FirstName => string.Empty;

        public override string Patronymic => string.Empty;

        public override string Phone => string.Empty;

        public override string InstantMessaging => string.Empty;

        public override string Website => string.Empty;

        public override string AdditionalInfo => string.Empty;

        #endregion Public Properties
    }
}
