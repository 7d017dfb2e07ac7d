/*
 * Declares the MSHTML document interface for COM interop with only its title and url properties.
 * It is dispatch-only (IDispatch), each property is reached by its DispId as a BSTR, and
 * TypeIdentifier matches it to the real interface by its GUID.
 */
namespace mshtml
{
	using System;
	using System.Runtime.InteropServices;
	using System.ComponentModel.Design;

	[ComImport, 
	TypeIdentifier, 
	Guid("332C4425-26CB-11D0-B483-00C04FD90119"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLDocument2 : IHTMLDocument
	{
		// Properties

		[DispId(1012)]	// 0x000003f4
		string title
		{
			[return: MarshalAs(UnmanagedType.BStr )]
			[DispId(1012)]	// 0x000003f4
			get;
			[DispId(1012)]	// 0x000003f4
			[param: In, MarshalAs(UnmanagedType.BStr )]
			set;
		}

		[DispId(1025)]	// 0x00000401
		string url
		{
			[return: MarshalAs(UnmanagedType.BStr )]
			[DispId(1025)]	// 0x00000401
			get;
			[DispId(1025)]	// 0x00000401
			[param: In, MarshalAs(UnmanagedType.BStr )]
			set;
		}
	}
}
