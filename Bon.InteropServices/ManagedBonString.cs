/*
 * Declares _SYSTEMTIME in the global namespace with a 16-byte layout, and CBonString with an
 * 8-byte layout.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _SYSTEMTIME
{
	private short reserved_;
}

namespace Bon
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct CBonString
	{
		private long reserved_;
	}
}
