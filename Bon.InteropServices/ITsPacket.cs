/*
 * Gives this struct a fixed 56-byte sequential layout; the Size attribute, not the long field,
 * sets the size.
 */
using System.Runtime.InteropServices;

namespace Bon
{
	[StructLayout(LayoutKind.Sequential, Size = 56)]
	internal struct ITsPacket
	{
		private long reserved_;
	}
}
