/*
 * Gives this struct a fixed 8-byte sequential layout; its long field fills it.
 */
using System.Runtime.InteropServices;

namespace Bon
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct IHalDevice
	{
		private long reserved_;
	}
}
