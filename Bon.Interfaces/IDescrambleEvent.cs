/*
 * Callback contract for descrambling results: an undescramblable count, each ECM outcome as a
 * DescramblingStates value, and EMM completion.
 */
using System;
using System.Runtime.InteropServices;

namespace Bon {
	
	[Guid("7C164A7C-F242-4a07-9ED4-FA6423A53957")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IDescrambleEvent {
		void OnCannotDescramble(int count);
		void OnEcmProcessed(DescramblingStates state);
		void OnEmmProcessed(bool completed);
	}
}
