/*
 * Serializable definition of a property: code, name, description, API object and property types,
 * and a flag for whether it has values.
 */
using System;
using API = Ascon.Polynom.Api;

namespace ElementImportExport.Models
{
    [Serializable]
    public class PropertyDefinition
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public bool HasValues { get; set; }
        public string Name { get; set; }
        public API.ObjectType ObjectType { get; set; }
        public API.PropertyType Type { get; set; }
    }
}
