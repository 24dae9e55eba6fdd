/*
 * Holds one property value as untyped ValueData plus a PropertyType tag, and writes it back into
 * Polynom. The XmlInclude list names the runtime types ValueData may hold, so XmlSerializer can
 * round-trip the object-typed field. SetValue casts the definition to the typed interface that
 * matches Type and calls its Assign method. It returns the created value, or null when nothing was
 * assigned. Type must agree with both the definition's interface and ValueData's runtime type, or
 * a cast throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using Ascon.Polynom.Api;


namespace ElementImportExport.Models
{
    [Serializable]
    [XmlInclude(typeof(Optic))]
    [XmlInclude(typeof(DoubleValue))]
    [XmlInclude(typeof(bool?))]
    [XmlInclude(typeof(List<string>))]
    public class PropertyValue
    {
        /// <summary>
        /// The casts in SetValue fix the expected runtime types: byte[] for binary and image,
        /// DoubleValue for double, Optic for optic, and text or a convertible value for the rest.
        /// </summary>
        public object ValueData { get; set; }
        public PropertyType Type { get; set; }


        /// <summary>
        /// The concept is passed through unchanged to each Assign call, and the session is used
        /// only to resolve a double value's measure unit. Null is returned for undefined or unknown
        /// types, for null data in the guarded branches, for unparseable dates or integers, and for
        /// empty strings.
        /// </summary>
        public IPropertyValue SetValue(IPropertyDefinition propertyDefinition, IPropertyValueOwner propertyOwner, ISession session, IConcept concept = null)
        {
            switch (Type)
            {
                // Двоичные значения
                case PropertyType.BinaryType:
                    if (ValueData != null)
                        return ((IBinaryPropertyDefinition)propertyDefinition).AssignBinaryPropertyValue(propertyOwner, concept, (byte[])ValueData);
                    break;

                // логические значения
                case PropertyType.BooleanType:
                    if (ValueData != null)
                        return ((IBooleanPropertyDefinition)propertyDefinition).AssignBooleanPropertyValue(propertyOwner, concept, Convert.ToBoolean(ValueData));
                    break;

                // Цвет
                case PropertyType.ColorType:
                    // ValueData is read as a packed ARGB integer; for example, -16777216
                    // (0xFF000000) gives opaque black. Convert.ToInt32(null) returns 0, so null
                    // data gives fully transparent black.
                    return ((IColorPropertyDefinition)propertyDefinition).AssignColorPropertyValue(propertyOwner, concept, Color.FromArgb(Convert.ToInt32(ValueData)));

                // Дата/время
                case PropertyType.DateTimeType:
                    // The date is parsed from its string form using the current culture. Text that
                    // fails to parse assigns nothing.
                    if (ValueData != null && DateTime.TryParse(ValueData.ToString(), out var dt))
                        return ((IDateTimePropertyDefinition)propertyDefinition).AssignDateTimePropertyValue(propertyOwner, concept, dt, false);
                    break;

                // действительное число
                case PropertyType.DoublePropertyType:
                    if (ValueData != null)
                    {
                        var doubleValue = (DoubleValue)ValueData;
                        // Mode decides which fields are sent, and a missing number becomes 0; for
                        // example, Range with MinValue 2 and MaxValue null assigns 2 to 0. A mode
                        // other than these three falls through and returns null.
                        switch (doubleValue.Mode)
                        {
                            case DoublePropertyMode.Single:
                                return ((IDoublePropertyDefinition)propertyDefinition).AssignDoublePropertyValue(
                                    propertyOwner,
                                    concept,
                                    doubleValue.Value ?? default(double),
                                    doubleValue.MeasureUnit?.GetMeasureUnit(session)
                                );
                            case DoublePropertyMode.Range:
                                return ((IDoublePropertyDefinition)propertyDefinition).AssignDoublePropertyValue(
                                    propertyOwner,
                                    concept,
                                    doubleValue.MinValue ?? default(double),
                                    doubleValue.MaxValue ?? default(double),
                                    doubleValue.MeasureUnit?.GetMeasureUnit(session)
                                );
                            case DoublePropertyMode.Tolerances:
                                return ((IDoublePropertyDefinition)propertyDefinition).AssignDoublePropertyValue(
                                    propertyOwner,
                                    concept,
                                    doubleValue.Value ?? default(double),
                                    doubleValue.LowerTolerance ?? default(double),
                                    doubleValue.UpperTolerance ?? default(double),
                                    doubleValue.MeasureUnit?.GetMeasureUnit(session)
                                );
                        }
                    }
                    break;

                // перечисление
                case PropertyType.EnumType:
                    if (ValueData != null)
                    {
                        // The item is matched by exact string against the definition's existing
                        // values.
                        if (propertyDefinition is IEnumPropertyDefinition definition)
                        {
                            if (definition.Items.Select(t => t.Value).Contains(ValueData.ToString())) // Элемент есть в определении
                                return definition.AssignEnumPropertyValue(propertyOwner, concept, Convert.ToString(ValueData));
                        }

                        // When the value is missing from the definition, it is first added as a
                        // new item and then assigned, so importing extends the enumeration. A
                        // definition that is not an enum definition assigns nothing.
                        if (propertyDefinition is IEnumPropertyDefinition enumPropertyDefinition) // Элемента нет в определении
                        {
                            enumPropertyDefinition.AddItem(ValueData.ToString());
                            return enumPropertyDefinition.AssignEnumPropertyValue(propertyOwner, concept, Convert.ToString(ValueData));
                        }
                    }

                    break;

                case PropertyType.GuidType:
                    // Unlike the date and integer branches, text that is not a GUID throws instead
                    // of returning null.
                    if (Guid.TryParse(ValueData.ToString(), out var guid))
                        return ((IGuidPropertyDefinition)propertyDefinition).AssignGuidPropertyValue(propertyOwner, concept, guid);
                    else
                        throw new ArgumentException("Can't convert value to GUID");

                case PropertyType.ImagePropertyType:
                    return ((IImagePropertyDefinition)propertyDefinition).AssignImagePropertyValue(propertyOwner, concept, (byte[])ValueData);

                // Целочисленное
                case PropertyType.IntegerPropertyType:
                    // Integer text must parse as int; for example, "12.0" fails and returns null.
                    if (!int.TryParse(ValueData.ToString(), out var result))
                        break;

                    return ((IIntegerPropertyDefinition)propertyDefinition).AssignIntegerPropertyValue(propertyOwner, concept, result);

                // Оптическое свойство
                case PropertyType.OpticPropertyType:
                    var optic = (Optic)ValueData;

                    // The six optical components of the Optic object are passed in this order.
                    return ((IOpticPropertyDefinition)propertyDefinition).AssignOpticPropertyValue(
                        propertyOwner,
                        concept,
                        optic.Ambient,
                        optic.Diffuse,
                        optic.Emission,
                        optic.Shininess,
                        optic.Specularity,
                        optic.Transparency
                    );

                // форматированный текст
                case PropertyType.RtfType:
                    return ((IRtfPropertyDefinition)propertyDefinition).AssignRtfPropertyValue(propertyOwner, concept, Convert.ToString(ValueData));

                // строковый тип
                case PropertyType.StringType:
                    // Null or empty text assigns nothing, which covers derived attributes read
                    // without a display value.
                    if (!string.IsNullOrEmpty(ValueData?.ToString()))
                        return ((IStringPropertyDefinition)propertyDefinition).AssignStringPropertyValue(propertyOwner, concept, Convert.ToString(ValueData));
                    break;

                // неопределенный
                case PropertyType.NotDefinedType:
                default:
                    break;
            }
            return null;
        }
    }
}
