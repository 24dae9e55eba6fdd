/*
 * Serializable measure entity, identified by Code, that can look up its live counterpart in an API
 * session.
 */
using System;
using API = Ascon.Polynom.Api;
using System.Linq;

namespace ElementImportExport.Models
{
    [Serializable]
    public class MeasureEntity
    {
        public MeasureUnit BasicUnit { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public API.ObjectType ObjectType { get; set; }

        /// <summary>
        /// Scans every measure entity in the session and returns the first whose Code equals this
        /// one by ordinal string comparison, or null when none does.
        /// </summary>
        public API.IMeasureEntity GetMeasureEntity(API.ISession session)
        {
            return session.Objects.AllMeasureEntities.FirstOrDefault(f => f.Code == this.Code);
        }
    }
}
