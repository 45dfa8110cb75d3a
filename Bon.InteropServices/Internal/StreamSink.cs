/*
 * Gives StreamSink a fixed 384-byte sequential layout; the long field only occupies space.
 */
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.Management;
using System.Security.Permissions;

namespace Bon.Internal
{
	[StructLayout(LayoutKind.Sequential, Size = 384)]
	internal struct StreamSink
	{
		private long reserved_;
	}
}
