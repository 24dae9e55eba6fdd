/*
 * Declares a three-state connection enum and a dual COM interface whose five methods are exposed
 * to COM clients under the fixed dispatch ids 1 to 5.
 */
using BOSimple;
using System.Runtime.InteropServices;

namespace PolynomEquipment
{
    public enum PolynomConnectionState
    {
        Closed,
        Active,
        Broken,
    }
}

[ComVisible(true)]
[Guid("014C875B-8772-43AF-BE66-06ED35A020DA")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IPolynomFuncs
{
    [DispId(1)]
    void SyncPolynom();

    [DispId(2)]
    string SelectFromPolynom();

    [DispId(3)]
    IBOObject GetBaseObjectByLocation(string location);

    [DispId(4)]
    void PartLibAnalizeExport(string DefualtDirPartlib);

    [DispId(5)]
    void SyncPartLib(bool DebugMode, string DefualtDirPartlib);
}
