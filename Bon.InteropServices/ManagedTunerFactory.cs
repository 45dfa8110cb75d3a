/*
 * Lets callers register one static trace callback and ask whether a trace level is enabled. It
 * also provides a COM-visible factory that lists tuner definitions. The list loads lazily on the
 * first Count, indexer or enumeration call, and Update reloads it on demand. Every access runs
 * under a ManagedLock on the factory instance, so concurrent callers see the load happen once.
 */
using System.Runtime.InteropServices;
using System.Collections;
using System;

namespace Bon
{
	public delegate void TraceCallbackDelegate(TraceType type, string message);

	/// <summary>
	/// The values are single bits and are cast unchanged to BonTraceType in IsTraceTarget, so each
	/// number must match the native trace type.
	/// </summary>
	public enum TraceType : int
	{
		Debug       = 1,
		Information = 2,
		Warning     = 4,
		Error       = 8,
	}

	[Guid("429F33E9-BB96-492e-B8F9-9C539086FF32"),
	ComVisible(true),
	ComDefaultInterface(typeof(ITunerFactory))]
	public sealed partial class TunerFactory : ITunerFactory
	{
		private ITunerDefinition[] tunerDefinitions_;
		/// <summary>
		/// Static, so one callback serves every factory; a new call replaces the previous callback
		/// instead of adding to it, and null clears it.
		/// </summary>
		internal static TraceCallbackDelegate traceCallback_;

		public static void SetTraceCallback(TraceCallbackDelegate traceCallback)
		{
			traceCallback_ = traceCallback;
		}

		public static bool IsTraceTarget(TraceType type)
		{
			return BonTrace.IS_BON_TRACE_TARGET((BonTraceType)type);
		}

		public TunerFactory()
		{
			// Null means the definitions are not loaded yet; every reader checks for it and loads
			// on first use.
			tunerDefinitions_ = null;
		}

		#region ITunerFactory メンバ

		public int Count
		{
			get {
                // The lock is released when the getter returns, after the length has been read.
                using var _ = new Internal.ManagedLock(this);

				if (tunerDefinitions_ is null) {
					UpdateTunerDefinitions();
				}
				return tunerDefinitions_.Length;
			}
		}

		public ITunerDefinition this[int index]
		{
			get {
                using var _ = new Internal.ManagedLock(this);

				if (tunerDefinitions_ is null) {
					UpdateTunerDefinitions();
				}
				// An index outside 0 to Count-1 throws IndexOutOfRangeException from the array.
				return tunerDefinitions_[index];
			}
		}

		public void Update()
		{
            using var _ = new Internal.ManagedLock(this);

			UpdateTunerDefinitions();
		}

		public IEnumerator GetEnumerator()
		{
            using var _ = new Internal.ManagedLock(this);

			if (tunerDefinitions_ is null) {
				UpdateTunerDefinitions();
			}
			// The enumerator is returned after the lock is released, so walking it runs outside
			// the lock.
			return tunerDefinitions_.GetEnumerator();
		}

		#endregion
	}
}
