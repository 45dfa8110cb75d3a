/*
 * Maps the runtime's reported architecture of the operating system and of the running process to
 * ProcessorArchitecture values, computing each value on every property read with nothing cached.
 * Both properties go through one switch: x86 gives INTEL, x64 gives AMD64, both 32-bit and 64-bit
 * ARM give ARM, and any other value falls back to MSIL.
 */
using System;
using System.Runtime.InteropServices;

namespace Bon
{
	/// <summary>
	/// Platform of the operating system and of the current process, read from the runtime.
	/// </summary>
	[Guid("5A2FE1AB-9CF3-443E-825E-4167E78307A2")]
	[ComDefaultInterface(typeof(IArchitecture))]
	[ComVisible(true)]
	public sealed class Architecture : IArchitecture
	{
		private static ProcessorArchitecture Map(System.Runtime.InteropServices.Architecture architecture)
		{
			switch (architecture) {
				case System.Runtime.InteropServices.Architecture.X86:
					return ProcessorArchitecture.INTEL;
				case System.Runtime.InteropServices.Architecture.X64:
					return ProcessorArchitecture.AMD64;
				case System.Runtime.InteropServices.Architecture.Arm:
				case System.Runtime.InteropServices.Architecture.Arm64:
					return ProcessorArchitecture.ARM;
				default:
					return ProcessorArchitecture.MSIL;
			}
		}

		#region IArchitecture メンバ

		public ProcessorArchitecture OS {
			get { return Map(RuntimeInformation.OSArchitecture); }
		}

		public ProcessorArchitecture CurrentProcess {
			get { return Map(RuntimeInformation.ProcessArchitecture); }
		}

		#endregion
	}
}
