/*
 * Wraps an API role as a UserRole, passing Id and Name through. Instances compare by reference, so
 * SetActiveRole needs the very object taken from a user's Roles list.
 */
using API = Ascon.Polynom.Api;
using System;

namespace PolynomEquipment
{
    public sealed class RealPolynomUserRole : UserRole
    {
        #region Private fields

        private readonly API.IRole _Role;

        #endregion Private fields

        #region Internal Constructors

        /// <summary>
        /// Throws ArgumentNullException for a null role, so a wrapper always holds one.
        /// </summary>
        internal RealPolynomUserRole(API.IRole role)
        {
            if (role == null)
                throw new ArgumentNullException(nameof(role));
            _Role = role;
        }

        #endregion Internal Constructors

        #region Public Properties

        public override Guid Id => _Role.Id;

        public override string Name => _Role.Name;

        #endregion Public Properties
    }
}
