// Stand-in for the Polynom client API (namespace Ascon.Polynom.Api): the types and members that
// PolynomEquipment calls, and no more. The objects behind them live in Database.cs.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Ascon.Polynom.Api
{
    public enum PropertyType
    {
        NotDefinedType, BinaryType, BooleanType, ColorType, DateTimeType, DoublePropertyType, EnumType,
        GuidType, ImagePropertyType, IntegerPropertyType, OpticPropertyType, RtfType, StringType
    }

    public enum ObjectType { Img, Ccg, Ccs }

    public enum DoublePropertyMode { Single, Range, Tolerances }

    public enum SessionOptions { None }

    public class ConnectionInfo
    {
        public string Username { get; set; }
    }

    public interface IText
    {
        string Value { get; }
    }

    public interface IConcept { }

    public interface IPropertyValueOwner { }

    public interface IPropertyValueData
    {
        PropertyType Type { get; }
        /// <summary>The stored value: byte[], bool, Color, DateTime, double, string, Guid or int; null for none.</summary>
        object Value { get; }
    }

    public interface IPropertyValue : IPropertyValueData { }

    public interface IDoublePropertyValueData : IPropertyValueData
    {
        DoublePropertyMode Mode { get; }
        double MinValue { get; }
        double MaxValue { get; }
        double LowerTolerance { get; }
        double UpperTolerance { get; }
        IMeasureUnit MeasureUnit { get; }
    }

    public interface IOpticPropertyValueData : IPropertyValueData
    {
        double Ambient { get; }
        double Diffuse { get; }
        double Emission { get; }
        double Shininess { get; }
        double Specularity { get; }
        double Transparency { get; }
    }

    public interface IProperty
    {
        Guid Id { get; }
        IPropertyDefinition Definition { get; }
        bool IsOwn { get; }
        IPropertyValueData Value { get; }
    }

    public interface IPropertyDefinition
    {
        PropertyType Type { get; }
        ObjectType ObjectType { get; }
        string Code { get; }
        IText Description { get; }
        bool HasValues { get; }
        string Name { get; }
    }

    public interface IBinaryPropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignBinaryPropertyValue(IPropertyValueOwner owner, IConcept concept, byte[] value);
    }

    public interface IBooleanPropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignBooleanPropertyValue(IPropertyValueOwner owner, IConcept concept, bool value);
    }

    public interface IColorPropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignColorPropertyValue(IPropertyValueOwner owner, IConcept concept, Color value);
    }

    public interface IDateTimePropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignDateTimePropertyValue(IPropertyValueOwner owner, IConcept concept, DateTime value, bool dateOnly);
    }

    public interface IDoublePropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignDoublePropertyValue(IPropertyValueOwner owner, IConcept concept, double value, IMeasureUnit unit);
        IPropertyValue AssignDoublePropertyValue(IPropertyValueOwner owner, IConcept concept, double minValue, double maxValue, IMeasureUnit unit);
        IPropertyValue AssignDoublePropertyValue(IPropertyValueOwner owner, IConcept concept, double value, double lowerTolerance, double upperTolerance, IMeasureUnit unit);
    }

    public interface IEnumItem
    {
        string Value { get; }
    }

    public interface IEnumPropertyDefinition : IPropertyDefinition
    {
        IEnumerable<IEnumItem> Items { get; }
        IEnumItem AddItem(string value);
        IPropertyValue AssignEnumPropertyValue(IPropertyValueOwner owner, IConcept concept, string value);
    }

    public interface IGuidPropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignGuidPropertyValue(IPropertyValueOwner owner, IConcept concept, Guid value);
    }

    public interface IImagePropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignImagePropertyValue(IPropertyValueOwner owner, IConcept concept, byte[] value);
    }

    public interface IIntegerPropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignIntegerPropertyValue(IPropertyValueOwner owner, IConcept concept, int value);
    }

    public interface IOpticPropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignOpticPropertyValue(IPropertyValueOwner owner, IConcept concept, double ambient, double diffuse,
            double emission, double shininess, double specularity, double transparency);
    }

    public interface IRtfPropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignRtfPropertyValue(IPropertyValueOwner owner, IConcept concept, string value);
    }

    public interface IStringPropertyDefinition : IPropertyDefinition
    {
        IPropertyValue AssignStringPropertyValue(IPropertyValueOwner owner, IConcept concept, string value);
    }

    public interface IMeasureEntity
    {
        string Code { get; }
        ObjectType ObjectType { get; }
        IText Description { get; }
        string Name { get; }
        IMeasureUnit BasicUnit { get; }
        IEnumerable<IMeasureUnit> Units { get; }
    }

    public interface IMeasureUnit
    {
        string Code { get; }
        string CodeOkei { get; }
        IText Description { get; }
        string Designation { get; }
        double FromBasicFactor { get; }
        double FromBasicOffset { get; }
        string InternationalDesignationOkei { get; }
        string InternationalLiteralDesignation { get; }
        bool IsBasic { get; }
        string LiteralDesignation { get; }
        string Name { get; }
        IMeasureEntity MeasureEntity { get; }
    }

    public interface IElement : IPropertyValueOwner
    {
        Guid Id { get; }
        string Name { get; }
        IText Description { get; }
        IEnumerable<IProperty> Properties { get; }
    }

    public interface IGroup
    {
        string Name { get; }
        string DisplayName { get; }
        IEnumerable<IGroup> Groups { get; }
        IEnumerable<IElement> Elements { get; }
    }

    public interface ICatalog
    {
        string DisplayName { get; }
        IEnumerable<IGroup> Groups { get; }
    }

    public interface IReference
    {
        string DisplayName { get; }
        IEnumerable<ICatalog> Catalogs { get; }
    }

    public interface IObjects
    {
        IEnumerable<IReference> AllReferences { get; }
        IEnumerable<IMeasureEntity> AllMeasureEntities { get; }
    }

    public interface IRole
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IUser
    {
        Guid Id { get; }
        string Login { get; }
        string FullName { get; }
        string Email { get; }
        byte[] Photo { get; }
        string LastName { get; }
        string FirstName { get; }
        string Patronymic { get; }
        string Phone { get; }
        string Im { get; }
        string Web { get; }
        string AdditionalInfo { get; }
        IEnumerable<IRole> AllRoles { get; }
    }

    public interface ISecurityManager
    {
        IUser CurrentUser { get; }
        IRole SelectedRole { get; }
        IEnumerable<IUser> AllUsers { get; }
        IEnumerable<IRole> AllRoles { get; }
    }

    public interface ISessionDefinition
    {
        string DisplayName { get; }
    }

    public interface ISession : IDisposable
    {
        Guid SessionHash { get; }
        ISessionDefinition SessionDefinition { get; }
        IObjects Objects { get; }
        ISecurityManager SecurityManager { get; }
        event EventHandler Faulted;
        void Close();
    }
}
