using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace PARTLibClient
{
	
	/// <summary>
	/// Interop type: the Guid and the DispIds must match the registered COM interface exactly.
	/// </summary>
	[Guid("88A0BF34-9F81-4BAA-87A4-E3E378333658")]
	[ComImport()]
	public interface IPARTLibProvider : BOSimple.IBOSimpleProvider
	{
		/// <summary>
		/// ErrMes is passed by reference as a BSTR so the provider can return an error message
		/// along with the Int32 code.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(15)]
		Int32 Connect([In][Out][MarshalAs(UnmanagedType.BStr)]ref System.String ErrMes);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(16)]
		Int32 Disconnect();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(318)]
		CommonData CreateCommonDataObj();
	}
}
