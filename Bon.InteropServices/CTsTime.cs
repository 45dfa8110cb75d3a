/*
 * Gives this struct a fixed 16-byte sequential layout; the single short field only occupies space.
 */
using System.Runtime.InteropServices;

namespace Bon
{
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct CTsTime
	{
		private short reserved_;
	}
}
