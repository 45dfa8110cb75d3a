using System.Runtime.InteropServices;

namespace Bon
{
	/// <summary>
	/// Tells the system through SetThreadExecutionState that the service is at work, so that it
	/// does not sleep while streaming or recording.
	/// </summary>
	internal static class ExecutionStateController
	{
		[DllImport("kernel32.dll")]
		private static extern ExecutionState SetThreadExecutionState(ExecutionState state);

		public static void SetState(ExecutionState state)
		{
			SetThreadExecutionState(state);
		}
	}
}
