/*
 * Declares the client view of the parts-library server. A CommonData root looks up folders and
 * classes by string id, and a chain runs from a class through its instances to parameter grids,
 * parts and their derived attributes. Every member is a method, even for plain values, and each
 * collection is read through a count method and an integer index.
 */
namespace PARTLibClient
{
	/// <summary>
	/// Coclass interface of the parts-library application server.
	/// </summary>
	public interface BOSimpleProvider : IPARTLibProvider
	{
	}

	public interface CommonData
	{
		plFolder FolderByID(string id);
		plClass ClassByID(string id);
	}

	public interface plFolder
	{
		string DisplayName();
		string FolderID();
		plFolderCollection FolderCollection();
		plClassCollection ClassCollection();
	}

	public interface plFolderCollection
	{
		int Count();
		plFolder Folder(int index);
	}

	public interface plClassCollection
	{
		int Count();
		plClass plClass(int index);
	}

	public interface plClass
	{
		string ParentFolderID();
		string DisplayName();
		string ClassDescription();
		string GetPositioning();
		plClassInstances Instances(string filter, string representation);
	}

	public interface plClassInstances
	{
		plPartCollection GetRestrictiveList();
		plParamGrid GetGeomPG();
		plParamGrid GetPresentationPG();
		plParamGrid GetMaterialsPG();
		plParamGrid GetCoveringsPG();
		plPart plPart();
	}

	public interface plPartCollection
	{
		int Count();
		plPart plPart(int index);
	}

	public interface plPart
	{
		string GetLocation(int kind);
		string GetDesignation();
		string GetExternalCode();
		bool IsInRestrictiveList();
		string GetKeyAttributes();
		/// <summary>
		/// The derived attributes use the same count-and-index pattern as the other collections:
		/// DerParamCount gives the count and DerParam reads one entry.
		/// </summary>
		DerivedAttributes GetDerivedAttributes();
	}

	/// <summary>
	/// A grid is addressed in two ways. The per-parameter methods take a parameter index counted by
	/// ParamCount, and the row methods take a row index counted by PGRowCount.
	/// </summary>
	public interface plParamGrid
	{
		int ParamCount();
		string ParamDisplayName(int index);
		string GetParamPossibleValues(int index);
		string ParamCode(int index);
		int ParamType(int index);
		int ParamKind(int index);
		int PGRowCount();
		bool IsPGRowBanned(int row);
		void SelectRow(int row);
		string SelectedRow();
	}

	public interface DerivedAttributes
	{
		int DerParamCount();
		DerivedParam DerParam(int index);
	}

	public interface DerivedParam
	{
		string DisplayName();
		string DisplayValue();
		string ExtendedName();
		string ParamCode();
		int ParamType();
		int ParamKind();
	}
}
