/*
 * Exports catalog data to XML files on disk from two sources: a parts library reached through a
 * COM provider, and a Polynom reference reached through an authenticated session. The COM-visible
 * class exposes its work only through explicitly implemented IPolynomFuncs methods. The
 * parts-library entry points hand an action to DoOnConnect, which creates and connects the
 * provider, runs the action and then disconnects. The actions walk folders depth-first, building a
 * nested DirectoryCreator path per folder and writing one XML file per class that has parts.
 * SyncPolynom walks Polynom groups the same way between Authenticate and Deauthenticate, and two
 * further methods use a provider created by ProgID to pick or resolve a single object.
 */
using Ascon.Polynom.Api;
using BOSimple;
using ElementImportExport.Helpers;
using ElementImportExport.Models;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace PolynomEquipment
{
    /// <summary>
    /// The fixed GUID and ClassInterfaceType.None mean COM clients reach this class only through
    /// IPolynomFuncs, under a stable class ID.
    /// </summary>
    [Guid("71291109-E364-4F4d-B362-AEB38BB3C9B9")]
    [ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IPolynomFuncs))]
    public class PolynomFuncs : IPolynomFuncs
    {
        #region Constants
        /// <summary>
        /// Output root used by SyncPolynom; the parts-library entry points instead receive their
        /// directory as an argument.
        /// </summary>
        const string DefualtDirPolynom = @"d:\Polynom";
        const string DefualtDirPartlib = @"d:\Partlib";
        /// <summary>
        /// SyncPolynom compares these names exactly against the display names of the reference and
        /// then of the catalog inside it.
        /// </summary>
        const string ReferenceName = "Стандартные изделия";
        const string CatalogName = "Стандартные изделия";
        /// <summary>
        /// Serves as the display name of the Polynom group in SyncPolynom and as the folder ID
        /// given to FolderByID in the non-debug SyncAction.
        /// </summary>
        internal const string GroupName = "Крепежные изделия";
        #endregion

        bool DebugMode = false;

        #region Import Export
        /// <summary>
        /// Writes the whole group to filePath\fileName with XmlSerializer, replacing any existing
        /// file because of FileMode.Create. The directory must already exist, so callers run
        /// CreateDirectory first. On failure the full path is printed and the original exception is
        /// rethrown to the caller.
        /// </summary>
        internal static void ExportGroupFiles<T>(string filePath, string fileName, GroupElements<T> group)
        {
            try
            {
                var x = new XmlSerializer(typeof(GroupElements<T>));
                using (var writer = new FileStream(Path.Combine(filePath, fileName), FileMode.Create))
                {
                    x.Serialize(writer, group);
                }
            }
            catch (Exception)
            {
                Console.WriteLine($"Error save file:{Path.Combine(filePath, fileName)})");
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Runs act against a connected provider and keeps every failure inside: errors from act, a
        /// refused connection and a failed COM creation are all printed to the console, so callers
        /// never see an exception.
        /// </summary>
        void DoOnConnect(bool DebugMode, string DefualtDirPartlib, Action<bool, string, PARTLibClient.IPARTLibProvider> act)
        {
            const string cBOclient = "02538BE1-9E57-4BB8-B9FC-B6D4DF83120C";
            PARTLibClient.IPARTLibProvider PLClient = null;

            try
            {
                // The cast to the concrete BOSimpleProvider class throws if the created object is
                // of another type; the outer catch then reports it as a COM creation error.
                PLClient = (PARTLibClient.BOSimpleProvider)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(cBOclient)));
                string sResult = string.Empty;

                // A return of 0 counts as a successful connection; any other value leaves the
                // server's message in sResult, which is printed instead.
                if (PLClient.Connect(ref sResult) == 0)
                {
                    try
                    {
                        act(DebugMode, DefualtDirPartlib, PLClient);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    finally
                    {
                        // Disconnect sits in finally so the connection is closed even when act
                        // throws; it is only reached once Connect has succeeded.
                        PLClient.Disconnect();
                    }
                }
                else
                    Console.WriteLine("Ошибка подключения к серверу приложений: {0}", sResult);
            }
            catch (Exception e)
            {
                Console.WriteLine("Ошибка! Не удалось создать COM-объект. {0}", e.Message);
            }
        }

        /// <summary>
        /// In debug mode this dumps one fixed class to the console; otherwise it walks the
        /// GroupName folder and exports restricted-list parts under the given directory.
        /// </summary>
        void SyncAction(bool DebugMode, string DefualtDirPartlib, PARTLibClient.IPARTLibProvider PLClient)
        {
            var commonData = PLClient.CreateCommonDataObj();

            if (DebugMode)
            {
                commonData.FolderByID("Root±©{}60±10±©{BASE}Pac10");
                // Directory.CreateDirectory succeeds without error when the directory already
                // exists.
                Directory.CreateDirectory(DefualtDirPartlib);
                var option = commonData.ClassByID("B94B_40C367959BB7419A");
                var parent = commonData.FolderByID(option.ParentFolderID());
                var ddir = new Tools.DirectoryCreator(DefualtDirPartlib + @"\" + parent.DisplayName());
                dumpClass(option);
            }
            else
            {
                var cg = commonData.FolderByID(GroupName);
                var ddir = new Tools.DirectoryCreator(DefualtDirPartlib);
                SyncAnalizeFolder(cg, ddir);
            }
        }

        /// <summary>
        /// Starts a full export from a fixed root folder ID, writing through AnalizeExportClass
        /// into the given directory.
        /// </summary>
        void AnalizeExportAction(bool DebugMode, string DefualtDirPartlib, PARTLibClient.IPARTLibProvider PLClient)
        {
            var commonData = PLClient.CreateCommonDataObj();
            var parent = commonData.FolderByID("Root±©{}60±10");
            Tools.DirectoryCreator ddir = new Tools.DirectoryCreator(DefualtDirPartlib);
            AnalizeExportFolder(parent, ddir);

        }



        /// <summary>
        /// Prints the folder, then recurses into subfolders before handling classes. Both go under
        /// parentDir_\name, so the directory tree mirrors the folder tree.
        /// </summary>
        private void AnalizeExportFolder(PARTLibClient.plFolder parent, Tools.DirectoryCreator parentDir_)
        {
            Console.WriteLine(parent.DisplayName() + " " + parent.FolderID());

            string dirname = parent.DisplayName();
            // Splitting on every character that is invalid in a file name and concatenating the
            // pieces removes those characters, e.g. "M6:10" becomes "M610" on Windows.
            var ss = dirname.Split(System.IO.Path.GetInvalidFileNameChars());
            dirname = string.Concat(ss);
            var xdir_ = parentDir_ + @"\" + dirname;

            for (int i = 0; i < parent.FolderCollection().Count(); i++)
            {
                var x = parent.FolderCollection().Folder(i);
                // parentDir_ + name gives a new DirectoryCreator for the child path without
                // creating it, so empty folders leave no directory behind.
                AnalizeExportFolder(x, xdir_);
            }
            for (int i = 0; i < parent.ClassCollection().Count(); i++)
            {
                var x = parent.ClassCollection().plClass(i);
                AnalizeExportClass(x, xdir_);
            }
        }

        /// <summary>
        /// Walks folders in the same way as AnalizeExportFolder, but each class is exported through
        /// AnalizeClassRestricted, which takes parts from the restrictive list.
        /// </summary>
        private void SyncAnalizeFolder(PARTLibClient.plFolder parent, Tools.DirectoryCreator parentDir_)
        {
            Console.WriteLine(parent.DisplayName() + " " + parent.FolderID());

            string dirname = parent.DisplayName();
            var ss = dirname.Split(System.IO.Path.GetInvalidFileNameChars());
            dirname = string.Concat(ss);
            var xdir_ = parentDir_ + @"\" + dirname;

            for (int i = 0; i < parent.FolderCollection().Count(); i++)
            {
                var x = parent.FolderCollection().Folder(i);
                SyncAnalizeFolder(x, xdir_);
            }
            for (int i = 0; i < parent.ClassCollection().Count(); i++)
            {
                var x = parent.ClassCollection().plClass(i);
                AnalizeClassRestricted(x, xdir_);
            }
        }

        /// <summary>
        /// Prints the class header and, when the restrictive list has at least one part, details of
        /// the first part: location, designation, codes, the four parameter grids and its derived
        /// attributes. With an empty list only the header is printed.
        /// </summary>
        private void dumpClass(PARTLibClient.plClass element)
        {
            var instances = element.Instances("", "3DSolid");
            PARTLibClient.plPartCollection parts = instances.GetRestrictiveList();

            var geom_grid = instances.GetGeomPG();
            var presentation_grid = instances.GetPresentationPG();
            var material_grid = instances.GetMaterialsPG();
            var covering_grid = instances.GetCoveringsPG();

            Console.WriteLine("DisplayName:{0} Description:{1} Positioning:{2}",
                element.DisplayName(),
                element.ClassDescription(),
                element.GetPositioning());

            if (parts.Count() > 0)
            {
                int part_idx = 0;
                var part = parts.plPart(part_idx);

                Console.WriteLine("Location={0}\nDesignation={1}\nExternalCode={2}\nIsInRestrictiveList={3}\nKeyAttributes={4}",
                    part.GetLocation(0),
                    part.GetDesignation(),
                    part.GetExternalCode(),
                    part.IsInRestrictiveList(),
                    part.GetKeyAttributes());
                Console.WriteLine("Key attributes from part:\n{0}", part.GetKeyAttributes());

                printGridParams(geom_grid, "Geom");
                printGridParams(presentation_grid, "Presentation");
                printGridParams(material_grid, "Materials");
                printGridParams(covering_grid, "Covering");

                var deat = part.GetDerivedAttributes();
                Console.WriteLine("\nDerivedAttributes:");
                for (int j = 0, derattrs = deat.DerParamCount(); j < derattrs; j++)
                {
                    var attri = deat.DerParam(j);
                    Console.WriteLine(@"DisplayName={0} DisplayValue={1} ExtendedName={2} ParamCode={3} ParamType={4} ParamKind={5}",
                        attri.DisplayName(),
                        attri.DisplayValue(),
                        attri.ExtendedName(),
                        attri.ParamCode(),
                        attri.ParamType(),
                        attri.ParamKind());
                }

            }
        }


        void printGridParams(PARTLibClient.plParamGrid grid, string nameTable)
        {
            if (grid == null)
            {
                Console.WriteLine("\n{0}: empty\nParams:", nameTable);
                return;
            }
            var table_value = grid.SelectedRow();
            Console.WriteLine("\n{0}:{1}\nParams:", nameTable, table_value);
            var tvs = table_value.Split('\u0001');
            for (int j = 0, c = grid.ParamCount(); j < c; j++)
            {
                Console.WriteLine(@"DisplayName={0} Value={5} PosibleValues={1} ParamCode={2} ParamType={3} ParamKind={4}",
                    grid.ParamDisplayName(j),
                    grid.GetParamPossibleValues(j),
                    grid.ParamCode(j),
                    grid.ParamType(j),
                    grid.ParamKind(j),
                    tvs[j]
                    );
            }
        }

        /// <summary>
        /// Acts only when the geometry grid has rows: it makes sure the directory exists and writes
        /// &lt;class name&gt;.xml. The file holds the part for row 0 when that row is not banned;
        /// if row 0 is banned, the file is still written with an empty group.
        /// </summary>
        private void AnalizeExportClass(PARTLibClient.plClass element, Tools.DirectoryCreator parentDir_)
        {
            var dirname = element.DisplayName();
            var ss = dirname.Split(System.IO.Path.GetInvalidFileNameChars());
            dirname = string.Concat(ss);

            var instances = element.Instances("", "3DSolid");

            var geom_grid = instances.GetGeomPG();
            if (geom_grid.PGRowCount() != 0)
            {

                parentDir_.CreateDirectory();
                var groupParts = new GroupElements<PartLibElement>();
                int row = 0;
                if (!geom_grid.IsPGRowBanned(row))
                {
                    // The row is selected before instances.plPart() is read, so the part is taken
                    // after the grid points at that row.
                    geom_grid.SelectRow(row);
                    var ee = instances.plPart().ToElement(instances);
                    groupParts.Add(ee);
                }
                ExportGroupFiles<PartLibElement>(parentDir_.GetFullPath(), dirname + ".xml", groupParts);
            }
        }

        /// <summary>
        /// Exports every part on the class's restrictive list into one &lt;class name&gt;.xml file.
        /// A class with an empty list creates neither a directory nor a file.
        /// </summary>
        private void AnalizeClassRestricted(PARTLibClient.plClass element, Tools.DirectoryCreator parentDir_)
        {
            var dirname = element.DisplayName();
            var ss = dirname.Split(System.IO.Path.GetInvalidFileNameChars());
            dirname = string.Concat(ss);

            var instances = element.Instances("", "3DSolid");

            var parts = instances.GetRestrictiveList();
            if (parts.Count() != 0)
            {
                parentDir_.CreateDirectory();
                var groupParts = new GroupElements<PartLibElement>();
                for (int i = 0, n = parts.Count(); i < n; i++)
                {
                    // Each part is converted together with the class's instances object, which
                    // ToElement receives as a second argument.
                    var ee = parts.plPart(i).ToElement(instances);
                    groupParts.Add(ee);
                }
                ExportGroupFiles<PartLibElement>(parentDir_.GetFullPath(), dirname + ".xml", groupParts);
            }
        }

        /// <summary>
        /// Throws when the path or the file name is null or empty. It returns false without writing
        /// when the directory does not exist. Otherwise it serializes element.ToElement() as a
        /// PolinomElement over any existing file and returns true, and serialization errors reach
        /// the caller.
        /// </summary>
        public static bool ExportElement(string filePath, string fileName, IElement element)
        {
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("Все параметры обязательны.");
            }

            if (Directory.Exists(filePath))
            {
                try
                {
                    var polinomElement = element.ToElement();
                    var x = new XmlSerializer(typeof(ElementImportExport.Models.PolinomElement));
                    using (var writer = new FileStream(Path.Combine(filePath, fileName), FileMode.Create))
                    {
                        x.Serialize(writer, polinomElement);
                    }

                    return true;
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                return false;
            }
        }

        private static void AnalizeElement(IElement element, Tools.DirectoryCreator parentDir_)
        {
            var dirname_ = parentDir_.GetFullPath();
            var filename = string.Concat(element.Name.Split(Path.GetInvalidFileNameChars())) + ".xml";

            parentDir_.CreateDirectory();
            ExportElement(dirname_, filename, element);
        }
        /// <summary>
        /// Recurses into subgroups first, placing them under parentDir_\name, while this group's
        /// own elements go to name.xml directly in parentDir_. For example, group Bolts under
        /// d:\Polynom is written to d:\Polynom\Bolts.xml, and its subgroup Hex to
        /// d:\Polynom\Bolts\Hex.xml. A directory is created only for groups that have elements.
        /// </summary>
        private void AnalizeGroup(IGroup parent, Tools.DirectoryCreator parentDir_)
        {
            var dirname = string.Concat(parent.Name.Split(Path.GetInvalidFileNameChars()));
            foreach (var group in parent.Groups)
            {
                var xparent_ = parentDir_ + @"\" + dirname;
                AnalizeGroup(group, xparent_);
            }
            if (parent.Elements.Any())
            {
                var groupElements = new GroupElements<PolinomElement>();
               
                foreach (var subele in parent.Elements)
                {
                    var ie = subele.ToElement();
                    groupElements.Add(ie);
                }
                parentDir_.CreateDirectory();
                ExportGroupFiles<PolinomElement>(parentDir_.GetFullPath(), dirname + ".xml", groupElements);
            }
        }

        /// <summary>
        /// Always runs in non-debug form, exporting the whole tree under the fixed root folder into
        /// the given directory.
        /// </summary>
        void IPolynomFuncs.PartLibAnalizeExport(string DefualtDirPartlib)
        {
            DoOnConnect(false, DefualtDirPartlib, AnalizeExportAction);
        }

        /// <summary>
        /// The debug flag passes through DoOnConnect to SyncAction, which chooses between dumping
        /// one class and the full restricted-list export.
        /// </summary>
        void IPolynomFuncs.SyncPartLib(bool DebugMode, string DefualtDirPartlib)
        {
            DoOnConnect(DebugMode, DefualtDirPartlib, SyncAction);
        }

        /// <summary>
        /// If authentication fails or is cancelled, the method returns at once and writes no files.
        /// </summary>
        void IPolynomFuncs.SyncPolynom()
        {
            try
            {
                AuthenticationManager.Authenticate();
            }
            catch (AuthenticationCancelledException)
            {
                return;
            }
            catch (Exception)
            {
                return;
            }

            // The reference, catalog and group are each looked up by exact display name. If any
            // one is missing, nothing is exported, yet the session is still deauthenticated,
            // as it is when an export fails.
            try
            {
                // FirstOrDefault takes the first entry with a matching name, so if several share
                // the name, only the first is exported.
                var currentReference = PolynomConnection.Default.ActiveSession.Objects.AllReferences.FirstOrDefault(r => r.DisplayName == ReferenceName);
                if (currentReference != null)
                {
                    var currentCatalog = currentReference.Catalogs.FirstOrDefault(c => c.DisplayName == CatalogName);
                    if (currentCatalog != null)
                    {
                        var currentGroup = currentCatalog.Groups.FirstOrDefault(g => g.DisplayName == GroupName);
                        if (currentGroup != null)
                        {
                            var ddir = new Tools.DirectoryCreator(DefualtDirPolynom);
                            AnalizeGroup(currentGroup, ddir);
                        }
                    }
                }
            }
            finally
            {
                AuthenticationManager.Deauthenticate();
            }
        }
        /// <summary>
        /// Opens a provider by ProgID through late binding, lets the user select an object and
        /// returns the resulting string, or an empty string when Select returns false. Exceptions
        /// reach the caller. Disconnect runs once the object exists, but Deauthenticate is skipped
        /// when an exception escapes.
        /// </summary>
        string IPolynomFuncs.SelectFromPolynom()
        {
            var ret = string.Empty;
            dynamic pl = Activator.CreateInstance(Type.GetTypeFromProgID("Polynom.BOSimpleProvider"));
            string str = string.Empty;
            try
            {
                pl.Connect("", true, null, null);
                if (pl.Select(true, ref str, 0))
                {
                    ret = str;
                }
            }
            finally
            {
                pl.Disconnect();
            }

            AuthenticationManager.Deauthenticate();
            return ret;
        }

        /// <summary>
        /// Resolves a location into a type and uid with GetObjectInfo and then fetches that object.
        /// Any failure, whether in creation, connection, lookup or the cast, is caught and yields
        /// null.
        /// </summary>
        IBOObject IPolynomFuncs.GetBaseObjectByLocation(string location)
        {
            IBOObject ret = null;
            try
            {
                dynamic pl = Activator.CreateInstance(Type.GetTypeFromProgID("Polynom.BOSimpleProvider"));
                try
                {
                    pl.Connect("", true, null, null);
                    string type = string.Empty, uid = string.Empty;
                    pl.GetObjectInfo(location, ref type, ref uid);
                    // A failed cast to IBOObject throws inside the try, so the outer catch turns
                    // it into a null result after Disconnect has run.
                    ret = (IBOObject)pl.GetObject(type, uid, 0);
                }
                finally
                {
                    pl.Disconnect();
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }
    }
}
