/*
 * Builds the flat property list for one PARTLib part. The constructor fills it in a fixed order:
 * first the part's location, then one property per parameter of the geometry, material and
 * covering grids, then one per derived attribute. Each parameter's kind is inferred from its type,
 * its kind and its text: numeric text becomes a double property, and anything else becomes a
 * string property. Every parameter code is stored with an "@" prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElementImportExport.Models;
using PARTLibClient;
using Ascon.Polynom.Api;

namespace ElementImportExport.Helpers
{
    class PartLibProperties
    {
        /// <summary>
        /// This list is filled completely by the constructor and read afterwards by
        /// Extensions.ToElement.
        /// </summary>
        public List<Property> properties = new List<Property>();

        public PartLibProperties(plPart part, plClassInstances instances)
        {
            fillMainProperties(part);
            parseKeyAttributes(part.GetKeyAttributes(), instances);
            parseDerivedAttributes(part.GetDerivedAttributes());
        }

        private void fillMainProperties(plPart part)
        {
            // The location is stored as a string property under a fixed code, so it can be found
            // again after import.
            properties.Add(new Property()
            {
                Definition = new PropertyDefinition()
                {
                    Code = "@plOldPartLibLocation",
                    HasValues = true,
                    Name = "ID компонента",
                    ObjectType = ObjectType.Img,
                    Type = PropertyType.StringType
                },
                Value = new PropertyValue()
                {
                    Type = PropertyType.StringType,
                    ValueData = part.GetLocation(0)
                },
                IsOwn = true
            });
        }

        enum ETable { geom, presentation, material, covering }
        /// <summary>
        /// Only one display name, and only in the material table, is renamed. Every other name, and
        /// the same name in other tables, passes through unchanged.
        /// </summary>
        private string convertObjectName(string inpName, ETable eTable)
        {
            if (eTable == ETable.material && inpName == "Наименование")
                return "Обозначение материала";

            return inpName;
        }

        /// <summary>
        /// A value counts as a number only when both the parameter type and the kind are 0 and the
        /// text parses. For example, type 0, kind 0 with "M12" throws FormatException and gives
        /// Ccs. Any nonzero type gives Ccs without parsing, and an empty string fails the parse and
        /// also gives Ccs.
        /// </summary>
        private ObjectType convertObjectType(int paramType, int paramKind, string value)
        {
            if((paramType == 0) && (paramKind == 0))
            {
                try
                {
                    // A comma is read as the decimal point, so "12,5" and "12.5" are the same
                    // number on every machine.
                    double.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture);
                    return ObjectType.Ccg;
                }
                catch (FormatException)
                {
                }
            }

            return ObjectType.Ccs;

        }

        private void fillAttributesForOneTable(plParamGrid grid, ETable eTable)
        {
            if (grid == null) return;

            var attr = grid.SelectedRow().Split('\u0001');
            for (int i = 0, n = grid.ParamCount(); i < n; i++)
            {
                var t = convertObjectType(grid.ParamType(i), grid.ParamKind(i), attr[i]);
                var propType = getTypeProperty(t);
                properties.Add(new Property()
                {
                    Definition = new PropertyDefinition()
                    {
                        Code = @"@" + grid.ParamCode(i),
                        HasValues = true,
                        Name = convertObjectName(grid.ParamDisplayName(i), eTable),
                        ObjectType = t,
                        Type = propType
                    },
                    Value = new PropertyValue()
                    {
                        Type = propType,
                        ValueData = getPropValue(propType, attr[i])
                    },
                    IsOwn = true
                });
            }
        }

        /// <summary>
        /// The grids are read in the order geometry, material, covering. A grid that is null is
        /// skipped by the guard in fillAttributesForOneTable.
        /// </summary>
        private void parseKeyAttributes(string attribValue, plClassInstances instances)
        {
            fillAttributesForOneTable(instances.GetGeomPG(), ETable.geom);

            fillAttributesForOneTable(instances.GetMaterialsPG(), ETable.material);

            fillAttributesForOneTable(instances.GetCoveringsPG(), ETable.covering);
        }

        /// <summary>
        /// A null display value becomes "", so the type check and the stored value never see null.
        /// A string property with "" is later skipped by PropertyValue.SetValue, which assigns
        /// nothing for empty strings.
        /// </summary>
        private void parseDerivedAttributes(DerivedAttributes attribs)
        {
            for (int i = 0, n = attribs.DerParamCount(); i < n; i++)
            {
                var param = attribs.DerParam(i);
                var name = param.DisplayName();
                var value = param.DisplayValue() ?? "";

                var t = convertObjectType(param.ParamType(), param.ParamKind(), value);
                var propType = getTypeProperty(t);
                properties.Add(new Property()
                {
                    Definition = new PropertyDefinition()
                    {
                        Code = @"@" + param.ParamCode(),
                        HasValues = true,
                        Name = name,
                        ObjectType = t,
                        Type = propType
                    },
                    Value = new PropertyValue()
                    {
                        Type = propType,
                        ValueData = getPropValue(propType, value)
                    },
                    IsOwn = true
                });
            }
        }

        /// <summary>
        /// For a double type, the text becomes a DoubleValue with only Value set; for example,
        /// "0,25" gives 0.25. Any other type keeps the raw text.
        /// </summary>
        private object getPropValue(PropertyType type, string value)
        {
            // Only reached for text that convertObjectType already parsed, so this Parse matches
            // that check.
            if (type == PropertyType.DoublePropertyType)
                return new DoubleValue()
                {
                    Value = double.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture)
                };
            else
                return value;
        }

        private string getObjectName(string nameProperty, string nameGroup = "")
        {
            if (nameGroup + nameProperty == "Конструкция и размеры+МатериалыНаименование")
                return "Обозначение материала";
            else
                return nameProperty;
        }

        private ObjectType getObjectType(string nameProperty)
        {
            var parameters = new string[] { "диаметр", "длина", "размер", "шаг", "фаска", "масса", "высота" };

            var arrWords = nameProperty.Split(' ');
            int n = arrWords.Count();
            for (int i = 0; i < n; i++)
            {
                arrWords[i] = arrWords[i].ToLower();
            }

            if (arrWords.Intersect(parameters).Any())
                return ObjectType.Ccg;
            else
                return ObjectType.Img;
        }

        /// <summary>
        /// Ccg maps to the double type and every other object type maps to string. Because
        /// definitions and values both use this result, their types always agree within this class.
        /// </summary>
        private PropertyType getTypeProperty(ObjectType objType)
        {
            if (objType == ObjectType.Ccg)
                return PropertyType.DoublePropertyType;
            else
                return PropertyType.StringType;
        }
    }
}
