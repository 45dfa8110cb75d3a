using System;
using System.Runtime.InteropServices;

namespace Bon
{
	/// <summary>
	/// オペレーティング システムとカレント プロセスのプラットフォーム情報。
	/// </summary>
	[Guid("571589C6-B1D3-463f-B2D1-5265E62CCE5B")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IArchitecture
	{
		/// <summary>
		/// オペレーティング システムが動作するプラットフォームを取得します。
		/// </summary>
		ProcessorArchitecture OS {
			// Can differ from CurrentProcess, for example a 32-bit process on a 64-bit OS.
			get;
		}

		/// <summary>
		/// カレント プロセスが動作するプラットフォームを取得します。
		/// </summary>
		ProcessorArchitecture CurrentProcess {
			get;
		}
	}
}
