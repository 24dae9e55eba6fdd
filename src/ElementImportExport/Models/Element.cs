/*
 * Serializable element with a name, a description and a property list, which XML writes as a
 * Properties element holding one Property element per item.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElementImportExport.Models
{
    [Serializable]
    public class Element
    {
        public string Description { get; set; }
        public string Name { get; set; }
        [XmlArray("Properties")]
        [XmlArrayItem("Property")]
        public List<Property> Properties { get; set; }
    }
}
