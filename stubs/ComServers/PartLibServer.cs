// Stand-in for the parts-library application server (COM CLSID 02538BE1-9E57-4BB8-B9FC-B6D4DF83120C)
// over a catalogue XML file (env PARTLIB_CATALOGUE, default partlib.xml beside this assembly):
// folders, classes, parameter grids with rows, parts with derived attributes. Unknown ids give null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using PARTLibClient;

namespace ComServers
{
    [Guid("02538BE1-9E57-4BB8-B9FC-B6D4DF83120C")]
    public class PartLibServer : BOSimpleProvider
    {
        XElement catalogue;

        public int Connect(ref string ErrMes)
        {
            try
            {
                catalogue = XElement.Load(Environment.GetEnvironmentVariable("PARTLIB_CATALOGUE") ??
                    Path.Combine(Path.GetDirectoryName(new Uri(typeof(PartLibServer).Assembly.CodeBase).LocalPath), "partlib.xml"));
                return 0;
            }
            catch (Exception e)
            {
                ErrMes = e.Message;
                return 1;
            }
        }

        public int Disconnect()
        {
            catalogue = null;
            return 0;
        }

        public CommonData CreateCommonDataObj() => new Catalogue(catalogue);
    }

    static class Xml
    {
        public static string A(this XElement x, string name) => (string)x.Attribute(name);
        public static int N(this XElement x, string name) => (int?)x.Attribute(name) ?? 0;
    }

    class Catalogue : CommonData
    {
        readonly XElement root;
        public Catalogue(XElement root) { this.root = root; }

        XElement Find(string kind, string id) => root.Descendants(kind).FirstOrDefault(x => x.A("Id") == id);
        public plFolder FolderByID(string id) => Find("Folder", id) is XElement x ? new Folder(x) : null;
        public plClass ClassByID(string id) => Find("Class", id) is XElement x ? new PartClass(x) : null;
    }

    class Items : plFolderCollection, plClassCollection, plPartCollection
    {
        readonly List<object> items;
        readonly Action<object> taken;
        public Items(IEnumerable<object> items, Action<object> taken = null)
        {
            this.items = items.ToList();
            this.taken = taken;
        }

        public int Count() => items.Count;
        public plFolder Folder(int index) => (plFolder)items[index];
        public plClass plClass(int index) => (plClass)items[index];
        public plPart plPart(int index)
        {
            taken?.Invoke(items[index]);
            return (plPart)items[index];
        }
    }

    class Folder : plFolder
    {
        readonly XElement x;
        public Folder(XElement x) { this.x = x; }

        public string DisplayName() => x.A("Name");
        public string FolderID() => x.A("Id");
        public plFolderCollection FolderCollection() => new Items(x.Elements("Folder").Select(f => new Folder(f)));
        public plClassCollection ClassCollection() => new Items(x.Elements("Class").Select(c => new PartClass(c)));
    }

    class PartClass : plClass
    {
        readonly XElement x;
        public PartClass(XElement x) { this.x = x; }

        public string ParentFolderID() => x.Parent.A("Id");
        public string DisplayName() => x.A("Name");
        public string ClassDescription() => x.A("Description");
        public string GetPositioning() => x.A("Positioning");
        public plClassInstances Instances(string filter, string representation) => new Instances(x);
    }

    /// <summary>The grids keep their selected row for the life of this object.</summary>
    class Instances : plClassInstances
    {
        readonly Dictionary<string, Grid> grids;
        readonly List<Part> parts;

        public Instances(XElement x)
        {
            grids = x.Elements("Grid").ToDictionary(g => g.A("Kind"), g => new Grid(g));
            parts = x.Elements("Part").Select(p => new Part(p)).ToList();
        }

        Grid Get(string kind) => grids.TryGetValue(kind, out var grid) ? grid : null;
        public plParamGrid GetGeomPG() => Get("Geom");
        public plParamGrid GetPresentationPG() => Get("Presentation");
        public plParamGrid GetMaterialsPG() => Get("Materials");
        public plParamGrid GetCoveringsPG() => Get("Coverings");
        /// <summary>Taking a part from the list selects its row in the geometry grid.</summary>
        public plPartCollection GetRestrictiveList() =>
            new Items(parts.Where(p => p.IsInRestrictiveList()), p => Get("Geom")?.SelectRow(((Part)p).Row));
        public plPart plPart() => parts.FirstOrDefault(p => p.Row == Get("Geom")?.Selected);
    }

    class Grid : plParamGrid
    {
        readonly List<XElement> parameters, rows;
        public int Selected { get; private set; }

        public Grid(XElement x)
        {
            parameters = x.Elements("Param").ToList();
            rows = x.Elements("Row").ToList();
            Selected = x.N("Selected");
        }

        public int ParamCount() => parameters.Count;
        public string ParamDisplayName(int index) => parameters[index].A("Name");
        public string GetParamPossibleValues(int index) => parameters[index].A("Values");
        public string ParamCode(int index) => parameters[index].A("Code");
        public int ParamType(int index) => parameters[index].N("Type");
        public int ParamKind(int index) => parameters[index].N("Kind");
        public int PGRowCount() => rows.Count;
        public bool IsPGRowBanned(int row) => (bool?)rows[row].Attribute("Banned") ?? false;
        public void SelectRow(int row) => Selected = row;
        public string SelectedRow() => rows[Selected].Value.Replace(';', '\u0001');
    }

    class Part : plPart, DerivedAttributes
    {
        readonly XElement x;
        readonly List<XElement> attributes;
        public Part(XElement x)
        {
            this.x = x;
            attributes = x.Elements("Attribute").ToList();
        }

        public int Row => x.N("Row");
        public string GetLocation(int kind) => x.A("Location");
        public string GetDesignation() => x.A("Designation");
        public string GetExternalCode() => x.A("ExternalCode");
        public bool IsInRestrictiveList() => (bool?)x.Attribute("Restricted") ?? false;
        public string GetKeyAttributes() => x.A("KeyAttributes");
        public DerivedAttributes GetDerivedAttributes() => this;
        public int DerParamCount() => attributes.Count;
        public DerivedParam DerParam(int index) => new Attribute(attributes[index]);
    }

    class Attribute : DerivedParam
    {
        readonly XElement x;
        public Attribute(XElement x) { this.x = x; }

        public string DisplayName() => x.A("Name");
        public string DisplayValue() => x.A("Value");
        public string ExtendedName() => x.A("ExtendedName");
        public string ParamCode() => x.A("Code");
        public int ParamType() => x.N("Type");
        public int ParamKind() => x.N("Kind");
    }
}
