// Stand-in for the Polynom store behind the client API: an in-memory database loaded once from an
// XML file (env POLYNOM_DATABASE, default polynom.xml beside this assembly). Attributes of the XML
// elements carry the property names of the classes below.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ascon.Polynom.Api;

namespace PolynomStandIn
{
    public class Database : IObjects, ISessionDefinition
    {
        static Database current;

        public static Database Current => current ?? (current = Load(
            Environment.GetEnvironmentVariable("POLYNOM_DATABASE") ??
            Path.Combine(Path.GetDirectoryName(new Uri(typeof(Database).Assembly.CodeBase).LocalPath), "polynom.xml")));

        public string DisplayName { get; set; }
        public List<Role> Roles { get; private set; }
        public List<User> Users { get; private set; }
        public List<MeasureEntity> MeasureEntities { get; private set; }
        public List<Definition> Definitions { get; private set; }
        public List<Node> References { get; private set; }

        public IEnumerable<IReference> AllReferences => References;
        public IEnumerable<IMeasureEntity> AllMeasureEntities => MeasureEntities;

        /// <summary>Every element of every reference, with its path from the reference joined by '/'.</summary>
        public IEnumerable<KeyValuePair<string, IElement>> AllElements() =>
            References.SelectMany(r => r.Walk(r.Name));

        static Database Load(string path)
        {
            var root = XElement.Load(path);
            var db = Fill(new Database(), root);
            db.Roles = root.Elements("Role").Select(x => Fill(new Role(), x)).ToList();
            db.Users = root.Elements("User").Select(x =>
            {
                var user = Fill(new User(), x);
                user.AllRoles = ((string)x.Attribute("Roles")).Split(';').Select(n => db.Roles.First(r => r.Name == n)).ToList();
                return user;
            }).ToList();
            db.MeasureEntities = root.Elements("MeasureEntity").Select(x =>
            {
                var entity = Fill(new MeasureEntity(), x);
                entity.Units = x.Elements("MeasureUnit").Select(u => Fill(new MeasureUnit { MeasureEntity = entity }, u)).ToList();
                return entity;
            }).ToList();
            db.Definitions = root.Elements("PropertyDefinition").Select(Definition.Create).ToList();
            db.References = root.Elements("Reference").Select(db.LoadNode).ToList();
            return db;
        }

        Node LoadNode(XElement x) => new Node
        {
            Name = (string)x.Attribute("Name"),
            Children = x.Elements().Where(e => e.Name != "Element").Select(LoadNode).ToList(),
            ElementList = x.Elements("Element").Select(LoadElement).ToList()
        };

        Element LoadElement(XElement x)
        {
            var element = Fill(new Element(), x);
            foreach (var v in x.Elements("Value"))
            {
                var definition = Definitions.First(d => d.Code == (string)v.Attribute("Code"));
                var value = definition.Type == PropertyType.DoublePropertyType
                    ? Fill(new DoubleValueData { MeasureUnit = MeasureEntities.SelectMany(e => e.Units).FirstOrDefault(u => u.Code == (string)v.Attribute("Unit")) }, v)
                    : definition.Type == PropertyType.OpticPropertyType ? Fill(new OpticValueData(), v) : new ValueData();
                value.Value = Parse(definition.Type, (string)v.Attribute("Value"));
                definition.Store(element, value);
            }
            return element;
        }

        static object Parse(PropertyType type, string text)
        {
            if (text == null)
                return null;
            switch (type)
            {
                case PropertyType.BinaryType:
                case PropertyType.ImagePropertyType: return Convert.FromBase64String(text);
                case PropertyType.BooleanType: return bool.Parse(text);
                case PropertyType.ColorType: return Color.FromArgb(int.Parse(text, NumberStyles.HexNumber));
                case PropertyType.DateTimeType: return DateTime.Parse(text, CultureInfo.InvariantCulture);
                case PropertyType.DoublePropertyType: return double.Parse(text, CultureInfo.InvariantCulture);
                case PropertyType.GuidType: return Guid.Parse(text);
                case PropertyType.IntegerPropertyType: return int.Parse(text, CultureInfo.InvariantCulture);
                default: return text;
            }
        }

        /// <summary>Sets each scalar property named by an attribute of x.</summary>
        internal static T Fill<T>(T target, XElement x)
        {
            foreach (var a in x.Attributes())
            {
                var p = target.GetType().GetProperty(a.Name.LocalName);
                var t = p?.PropertyType;
                if (t == typeof(IText))
                    p.SetValue(target, new Text(a.Value));
                else if (t != null && t.IsEnum)
                    p.SetValue(target, Enum.Parse(t, a.Value));
                else if (t == typeof(Guid))
                    p.SetValue(target, Guid.Parse(a.Value));
                else if (t != null && t != typeof(object) && typeof(IConvertible).IsAssignableFrom(t))
                    p.SetValue(target, Convert.ChangeType(a.Value, t, CultureInfo.InvariantCulture));
            }
            return target;
        }
    }

    public class Text : IText
    {
        public Text(string value) { Value = value; }
        public string Value { get; }
    }

    public class Role : IRole
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class User : IUser
    {
        public Guid Id { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public byte[] Photo { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Patronymic { get; set; }
        public string Phone { get; set; }
        public string Im { get; set; }
        public string Web { get; set; }
        public string AdditionalInfo { get; set; }
        public IEnumerable<IRole> AllRoles { get; set; }
    }

    public class MeasureEntity : IMeasureEntity
    {
        public string Code { get; set; }
        public ObjectType ObjectType { get; set; }
        public IText Description { get; set; } = new Text(null);
        public string Name { get; set; }
        public IMeasureUnit BasicUnit => Units.First(u => u.IsBasic);
        public IEnumerable<IMeasureUnit> Units { get; set; }
    }

    public class MeasureUnit : IMeasureUnit
    {
        public string Code { get; set; }
        public string CodeOkei { get; set; }
        public IText Description { get; set; } = new Text(null);
        public string Designation { get; set; }
        public double FromBasicFactor { get; set; }
        public double FromBasicOffset { get; set; }
        public string InternationalDesignationOkei { get; set; }
        public string InternationalLiteralDesignation { get; set; }
        public bool IsBasic { get; set; }
        public string LiteralDesignation { get; set; }
        public string Name { get; set; }
        public IMeasureEntity MeasureEntity { get; set; }
    }

    public class ValueData : IPropertyValue
    {
        public PropertyType Type { get; set; }
        public object Value { get; set; }
    }

    public class DoubleValueData : ValueData, IDoublePropertyValueData
    {
        public DoublePropertyMode Mode { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double LowerTolerance { get; set; }
        public double UpperTolerance { get; set; }
        public IMeasureUnit MeasureUnit { get; set; }
    }

    public class OpticValueData : ValueData, IOpticPropertyValueData
    {
        public double Ambient { get; set; }
        public double Diffuse { get; set; }
        public double Emission { get; set; }
        public double Shininess { get; set; }
        public double Specularity { get; set; }
        public double Transparency { get; set; }
    }

    public class Property : IProperty
    {
        public Guid Id { get; set; }
        public IPropertyDefinition Definition { get; set; }
        public bool IsOwn { get; set; }
        public IPropertyValueData Value { get; set; }
    }

    public class Element : IElement
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public IText Description { get; set; } = new Text(null);
        public List<Property> PropertyList { get; } = new List<Property>();
        public IEnumerable<IProperty> Properties => PropertyList;
    }

    /// <summary>A reference, a catalog or a group: a named node with child nodes and elements.</summary>
    public class Node : IReference, ICatalog, IGroup
    {
        public string Name { get; set; }
        public string DisplayName => Name;
        public List<Node> Children { get; set; }
        public List<Element> ElementList { get; set; }
        public IEnumerable<ICatalog> Catalogs => Children;
        public IEnumerable<IGroup> Groups => Children;
        public IEnumerable<IElement> Elements => ElementList;

        internal IEnumerable<KeyValuePair<string, IElement>> Walk(string path) =>
            ElementList.Select(e => new KeyValuePair<string, IElement>(path + "/" + e.Name, e))
                .Concat(Children.SelectMany(c => c.Walk(path + "/" + c.Name)));
    }
}
