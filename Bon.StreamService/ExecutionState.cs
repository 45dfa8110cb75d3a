/*
 * Bit flags for execution-state requests; Continuous sets the top bit of the unsigned value.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace Bon
{
	[Flags]
	internal enum ExecutionState : uint
	{
		SystemRequired = 1,
		DisplayRequired = 2,
		UserPresent = 0x4,
		Continuous = 0x80000000,
	}
}
