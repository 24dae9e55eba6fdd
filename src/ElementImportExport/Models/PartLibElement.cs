/*
 * Element variant that is identified by a string Code rather than by a Guid.
 */
using System;

namespace ElementImportExport.Models
{
    [Serializable]
    public class PartLibElement : Element
    {
        public string Code { get; set; }
    }
}
