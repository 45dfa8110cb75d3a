namespace Bon
{
	/// <summary>
	/// Trace types of the engine; the values equal those of TraceType.
	/// </summary>
	internal enum BonTraceType : int
	{
		Debug       = 1,
		Information = 2,
		Warning     = 4,
		Error       = 8,
	}

	/// <summary>
	/// Engine-wide helpers: the trace filter and the trace output through TunerFactory's callback.
	/// </summary>
	internal static class BonTrace
	{
#if DEBUG
		private const BonTraceType traceTargets_ = BonTraceType.Debug | BonTraceType.Information | BonTraceType.Warning | BonTraceType.Error;
#else
		private const BonTraceType traceTargets_ = BonTraceType.Information | BonTraceType.Warning | BonTraceType.Error;
#endif

		internal static bool IS_BON_TRACE_TARGET(BonTraceType type)
		{
			return (type & traceTargets_) != 0;
		}

		internal static void BON_TRACE(BonTraceType type, string format, params object[] args)
		{
			TraceCallbackDelegate callback = TunerFactory.traceCallback_;
			if (callback != null && IS_BON_TRACE_TARGET(type))
				callback((TraceType)type, string.Format(format, args));
		}
	}
}
