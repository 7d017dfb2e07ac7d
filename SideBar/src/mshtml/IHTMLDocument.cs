/*
 * Declares a memberless IDispatch COM interface matched by its GUID, with TypeIdentifier marking
 * it for type equivalence.
 */
namespace mshtml
{
	using System.Runtime.InteropServices;

	[ComImport, 
	TypeIdentifier, 
	Guid("626FC520-A41E-11CF-A731-00A0C9082637"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLDocument
	{
	}
}
