// Stand-in for the property definitions of the Polynom client API. One class holds every Assign
// method; each typed subclass exposes only its own interface, so a cast to another type fails as
// it does against the real store. Assigning stores the value on the owner element and returns it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Ascon.Polynom.Api;

namespace PolynomStandIn
{
    public class Definition : IPropertyDefinition
    {
        static readonly Dictionary<PropertyType, Func<Definition>> Kinds = new Dictionary<PropertyType, Func<Definition>>
        {
            [PropertyType.BinaryType] = () => new BinaryDefinition(),
            [PropertyType.BooleanType] = () => new BooleanDefinition(),
            [PropertyType.ColorType] = () => new ColorDefinition(),
            [PropertyType.DateTimeType] = () => new DateTimeDefinition(),
            [PropertyType.DoublePropertyType] = () => new DoubleDefinition(),
            [PropertyType.EnumType] = () => new EnumDefinition(),
            [PropertyType.GuidType] = () => new GuidDefinition(),
            [PropertyType.ImagePropertyType] = () => new ImageDefinition(),
            [PropertyType.IntegerPropertyType] = () => new IntegerDefinition(),
            [PropertyType.OpticPropertyType] = () => new OpticDefinition(),
            [PropertyType.RtfType] = () => new RtfDefinition(),
            [PropertyType.StringType] = () => new StringDefinition(),
        };

        internal static Definition Create(XElement x)
        {
            var definition = Database.Fill(Kinds[(PropertyType)Enum.Parse(typeof(PropertyType), (string)x.Attribute("Type"))](), x);
            definition.ItemList.AddRange(x.Elements("Item").Select(i => new EnumItem { Value = i.Value }));
            return definition;
        }

        public PropertyType Type { get; set; }
        public ObjectType ObjectType { get; set; }
        public string Code { get; set; }
        public IText Description { get; set; } = new Text(null);
        public bool HasValues { get; set; }
        public string Name { get; set; }
        public List<EnumItem> ItemList { get; } = new List<EnumItem>();
        public IEnumerable<IEnumItem> Items => ItemList;

        internal IPropertyValue Store(IPropertyValueOwner owner, ValueData value)
        {
            var element = (Element)owner;
            var property = element.PropertyList.FirstOrDefault(p => p.Definition == this);
            if (property == null)
                element.PropertyList.Add(property = new Property { Id = Guid.NewGuid(), Definition = this, IsOwn = true });
            value.Type = Type;
            property.Value = value;
            return value;
        }

        public IPropertyValue AssignBinaryPropertyValue(IPropertyValueOwner owner, IConcept concept, byte[] value) =>
            Store(owner, new ValueData { Value = value });

        public IPropertyValue AssignBooleanPropertyValue(IPropertyValueOwner owner, IConcept concept, bool value) =>
            Store(owner, new ValueData { Value = value });

        public IPropertyValue AssignColorPropertyValue(IPropertyValueOwner owner, IConcept concept, Color value) =>
            Store(owner, new ValueData { Value = value });

        public IPropertyValue AssignDateTimePropertyValue(IPropertyValueOwner owner, IConcept concept, DateTime value, bool dateOnly) =>
            Store(owner, new ValueData { Value = dateOnly ? value.Date : value });

        public IPropertyValue AssignDoublePropertyValue(IPropertyValueOwner owner, IConcept concept, double value, IMeasureUnit unit) =>
            Store(owner, new DoubleValueData { Mode = DoublePropertyMode.Single, Value = value, MeasureUnit = unit });

        public IPropertyValue AssignDoublePropertyValue(IPropertyValueOwner owner, IConcept concept, double minValue, double maxValue, IMeasureUnit unit) =>
            Store(owner, new DoubleValueData { Mode = DoublePropertyMode.Range, MinValue = minValue, MaxValue = maxValue, MeasureUnit = unit });

        public IPropertyValue AssignDoublePropertyValue(IPropertyValueOwner owner, IConcept concept, double value, double lowerTolerance, double upperTolerance, IMeasureUnit unit) =>
            Store(owner, new DoubleValueData { Mode = DoublePropertyMode.Tolerances, Value = value, LowerTolerance = lowerTolerance, UpperTolerance = upperTolerance, MeasureUnit = unit });

        public IEnumItem AddItem(string value)
        {
            var item = new EnumItem { Value = value };
            ItemList.Add(item);
            return item;
        }

        public IPropertyValue AssignEnumPropertyValue(IPropertyValueOwner owner, IConcept concept, string value)
        {
            if (!ItemList.Any(i => i.Value == value))
                throw new ArgumentException($"Перечисление {Name} не содержит значения {value}");
            return Store(owner, new ValueData { Value = value });
        }

        public IPropertyValue AssignGuidPropertyValue(IPropertyValueOwner owner, IConcept concept, Guid value) =>
            Store(owner, new ValueData { Value = value });

        public IPropertyValue AssignImagePropertyValue(IPropertyValueOwner owner, IConcept concept, byte[] value) =>
            Store(owner, new ValueData { Value = value });

        public IPropertyValue AssignIntegerPropertyValue(IPropertyValueOwner owner, IConcept concept, int value) =>
            Store(owner, new ValueData { Value = value });

        public IPropertyValue AssignOpticPropertyValue(IPropertyValueOwner owner, IConcept concept, double ambient, double diffuse,
            double emission, double shininess, double specularity, double transparency) =>
            Store(owner, new OpticValueData
            {
                Ambient = ambient, Diffuse = diffuse, Emission = emission,
                Shininess = shininess, Specularity = specularity, Transparency = transparency
            });

        public IPropertyValue AssignRtfPropertyValue(IPropertyValueOwner owner, IConcept concept, string value) =>
            Store(owner, new ValueData { Value = value });

        public IPropertyValue AssignStringPropertyValue(IPropertyValueOwner owner, IConcept concept, string value) =>
            Store(owner, new ValueData { Value = value });
    }

    public class EnumItem : IEnumItem
    {
        public string Value { get; set; }
    }

    public class BinaryDefinition : Definition, IBinaryPropertyDefinition { }
    public class BooleanDefinition : Definition, IBooleanPropertyDefinition { }
    public class ColorDefinition : Definition, IColorPropertyDefinition { }
    public class DateTimeDefinition : Definition, IDateTimePropertyDefinition { }
    public class DoubleDefinition : Definition, IDoublePropertyDefinition { }
    public class EnumDefinition : Definition, IEnumPropertyDefinition { }
    public class GuidDefinition : Definition, IGuidPropertyDefinition { }
    public class ImageDefinition : Definition, IImagePropertyDefinition { }
    public class IntegerDefinition : Definition, IIntegerPropertyDefinition { }
    public class OpticDefinition : Definition, IOpticPropertyDefinition { }
    public class RtfDefinition : Definition, IRtfPropertyDefinition { }
    public class StringDefinition : Definition, IStringPropertyDefinition { }
}
