/*
 * Serializable measure unit that links to its entity and, when not basic, to its basic unit.
 * GetMeasureEntity resolves the entity offline by walking that link, and GetMeasureUnit finds the
 * live API unit through a session.
 */
using System;
using API = Ascon.Polynom.Api;
using System.Linq;

namespace ElementImportExport.Models
{
    [Serializable]
    public class MeasureUnit
    {
        public string Code { get; set; }
        public string CodeOkei { get; set; }

        public string Description { get; set; }
        public string Designation { get; set; }
        public double FromBasicFactor { get; set; }
        public double FromBasicOffset { get; set; }
        public string InternationalDesignationOkei { get; set; }
        public string InternationalLiteralDesignation { get; set; }
        public bool IsBasic { get; set; }
        public string LiteralDesignation { get; set; }
        public MeasureEntity MeasureEntity { get; set; }
        public MeasureUnit BasicUnit { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Recurses along BasicUnit until it reaches a unit marked basic and returns that unit's
        /// entity. A non-basic unit with no BasicUnit throws.
        /// </summary>
        public MeasureEntity GetMeasureEntity()
        {
            if (this.IsBasic)
                return this.MeasureEntity;
            return this.BasicUnit.GetMeasureEntity();
        }

        /// <summary>
        /// The result is looked up by Code among the units of the API entity that matches this
        /// unit's own MeasureEntity code. It is null when no unit matches, and MeasureEntity must
        /// be set.
        /// </summary>
        public API.IMeasureUnit GetMeasureUnit(API.ISession session)
        {
            var me = MeasureEntity.GetMeasureEntity(session);
            if (false == this.IsBasic)
                if (this.MeasureEntity.BasicUnit != null)
                    this.MeasureEntity.BasicUnit.GetMeasureUnit(session);
            return me.Units.FirstOrDefault(f => f.Code == this.Code);
        }
    }
}
