/*
 * Element variant that adds a Guid identifier to the shared name, description and properties.
 */
using System;

namespace ElementImportExport.Models
{
    [Serializable]
    public class PolinomElement : Element
    {
        public Guid Id { get; set; }
    }
}
