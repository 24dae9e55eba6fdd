/*
 * Plain data holder for a group: id, name, description, icon code and API object type. Unlike the
 * neighbouring models, it carries no Serializable attribute.
 */
using System;
using API = Ascon.Polynom.Api;

namespace ElementImportExport.Models
{
    public class LinkDefGroup
    {
        public string Description { get; set; }
        public int IconCode { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public API.ObjectType ObjectType { get; set; }
    }
}
