/*
 * Converts Polynom API objects (elements, properties, values, definitions, measure units and
 * entities) and PARTLib parts into the project's own model classes. Every converter returns null
 * for null input, and they chain: an element's properties go through ToProperty, which calls
 * ToPropertyDefinition and ToPropertyValue. Description texts have trailing NUL characters trimmed
 * before they are stored. For a PARTLib part, property gathering is handed to PartLibProperties.
 */
using System.Linq;
using ElementImportExport.Models;
using PARTLibClient;
using Ascon.Polynom.Api;

namespace ElementImportExport.Helpers
{
    internal static partial class Extensions
    {
        public static PolinomElement ToElement(this IElement element)
        {
            if (element == null)
                return null;

            return new PolinomElement()
            {
                Description = element.Description.Value?.TrimEnd('\0'),
                Id = element.Id,
                Name = element.Name,
                Properties = element.Properties
                    .AsParallel()
                    .AsOrdered()
                    .Where(w => w.Definition?.Code.StartsWith("@UniqueId") != true)
                    .Select(s => s.ToProperty())
                    .ToList()
            };
        }

        /// <summary>
        /// The part's location at index 0 becomes the element code, and PartLibProperties also
        /// stores it as the first property. The instances are needed only to read the geometry,
        /// material and covering grids.
        /// </summary>
        public static PartLibElement ToElement(this plPart part, plClassInstances instances)
        {
            if (part == null)
                return null;

            PartLibElement element = new PartLibElement()
            {
                Description = "",
                Name = part.GetDesignation(),
                Code = part.GetLocation(0)
            };

            // The constructor does all the reading, and its finished list is taken over as the
            // element's properties.
            PartLibProperties properties = new PartLibProperties(part, instances);

            element.Properties = properties.properties;

            return element;
        }

        public static Property ToProperty(this IProperty property)
        {
            if (property == null)
                return null;

            var res = new Property()
            {
                Definition = property.Definition.ToPropertyDefinition(),
                IsOwn = property.IsOwn,
                Value = property.Value.ToPropertyValue()
            };

            res.SetId(property.Id);

            return res;
        }

        /// <summary>
        /// Type is copied alongside the data so that PropertyValue.SetValue can later pick the
        /// matching branch and cast.
        /// </summary>
        public static PropertyValue ToPropertyValue(this IPropertyValueData propertyValue)
        {
            if (propertyValue == null)
                return null;

            return new PropertyValue()
            {
                Type = propertyValue.Type,
                ValueData = propertyValue.ToObject()
            };
        }

        public static PropertyDefinition ToPropertyDefinition(this IPropertyDefinition propertyDefinition)
        {
            if (propertyDefinition == null)
                return null;

            return new PropertyDefinition()
            {
                Type = propertyDefinition.Type,
                ObjectType = propertyDefinition.ObjectType,
                Code = propertyDefinition.Code,
                Description = propertyDefinition.Description.Value?.TrimEnd('\0'),
                HasValues = propertyDefinition.HasValues,
                Name = propertyDefinition.Name
            };
        }

        /// <summary>
        /// BasicUnit is filled only for a non-basic unit, by converting its entity's basic unit
        /// through this same method. If that basic unit reports IsBasic, its own BasicUnit stays
        /// null, so the recursion stops after one level.
        /// </summary>
        public static MeasureUnit ToMeasureUnit(this IMeasureUnit measureUnit)
        {
            if (measureUnit == null)
                return null;

            return new MeasureUnit()
            {
                Code = measureUnit.Code,
                CodeOkei = measureUnit.CodeOkei,
                Description = measureUnit.Description.Value?.TrimEnd('\0'),
                Designation = measureUnit.Designation,
                FromBasicFactor = measureUnit.FromBasicFactor,
                FromBasicOffset = measureUnit.FromBasicOffset,
                InternationalDesignationOkei = measureUnit.InternationalDesignationOkei,
                InternationalLiteralDesignation = measureUnit.InternationalLiteralDesignation,
                IsBasic = measureUnit.IsBasic,
                LiteralDesignation = measureUnit.LiteralDesignation,
                Name = measureUnit.Name,
                MeasureEntity = measureUnit.MeasureEntity.ToMeasureEntity(),
                BasicUnit = !measureUnit.IsBasic ? measureUnit.MeasureEntity.BasicUnit.ToMeasureUnit() : null
            };
        }

        /// <summary>
        /// Only the entity's identifying fields are copied. Its basic unit is reached through
        /// MeasureUnit.BasicUnit instead.
        /// </summary>
        public static MeasureEntity ToMeasureEntity(this IMeasureEntity measureEntity)
        {
            if (measureEntity == null)
                return null;

            return new MeasureEntity()
            {
                Code = measureEntity.Code,
                ObjectType = measureEntity.ObjectType,
                Description = measureEntity.Description.Value?.TrimEnd('\0'),
                Name = measureEntity.Name
            };
        }
    }
}
