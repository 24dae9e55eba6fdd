/*
 * Abstract role with an id and a name; the internal constructor limits subclasses to this
 * assembly, such as the guest and API-backed roles.
 */
using System;

namespace PolynomEquipment
{
    public abstract class UserRole
    {
        #region Internal Constructors

        internal UserRole()
        {}

        #endregion Internal Constructors

        #region Public Properties

        public abstract Guid Id { get; }
        
        public abstract string Name { get; }

        #endregion Public Properties
    }
}
