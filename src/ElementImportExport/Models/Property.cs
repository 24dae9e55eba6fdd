/*
 * Serializable property pairing a definition with a value, an own flag and an identifier typed as
 * object.
 */
using System;

namespace ElementImportExport.Models
{
    [Serializable]
    public class Property
    {
        public PropertyDefinition Definition { get; set; }
        public object Id { get; set; }
        public bool IsOwn { get; set; }
        public PropertyValue Value { get; set; }

        /// <summary>
        /// Stores the Guid boxed in the object-typed Id.
        /// </summary>
        public void SetId(Guid id)
        {
            Id = id;
        }
    }
}
