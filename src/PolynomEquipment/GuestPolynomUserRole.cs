/*
 * Role given to the guest user, with an empty id and a fixed guest name; the internal constructor
 * keeps creation inside this assembly.
 */
using System;

namespace PolynomEquipment
{
    public sealed class GuestPolynomUserRole : UserRole
    {
        #region Internal Constructors

        internal GuestPolynomUserRole()
        {}

        #endregion Internal Constructors

        #region Public Properties

        public override Guid Id => Guid.Empty;

        public override string Name => @"Guest";

        #endregion Public Properties
    }
}
