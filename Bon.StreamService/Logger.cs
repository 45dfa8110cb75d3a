/*
 * Formats trace messages and exception reports and sends each one to the Trace listeners and to
 * the Application event log under the service's name, but only when its TraceType passes
 * TunerFactory.IsTraceTarget. Every Write overload funnels into InternalWrite. The exception form
 * expands the whole InnerException chain, outer first, into a single message.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Bon
{
	internal static class Logger
	{
		/// <summary>
		/// Win32 id of the calling OS thread, reported next to the managed thread id because the
		/// two numbering schemes differ.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern int GetCurrentThreadId();

		public static void Write(string message)
		{
			InternalWrite(TraceType.Information, message);
		}
		public static void Write(string format, params object[] args)
		{
			InternalWrite(TraceType.Information, string.Format(format, args));
		}
		public static void Write(TraceType type, string message)
		{
			InternalWrite(type, message);
		}
		public static void Write(TraceType type, string format, params object[] args)
		{
			InternalWrite(type, string.Format(format, args));
		}
		public static void Write(Exception e)
		{
			Write(TraceType.Error, e);
		}
		public static void Write(TraceType type, Exception e)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("{0}\r\n\r\nException:{1}\r\nProcess:{2}\r\nThread:{3} [Win32={4}:Managed={5}]\r\nHRESULT:{6:X8}\r\nStackTrace:\r\n{7}",
				e.Message,											// {0} : 例外メッセージ
				e.GetType().FullName,								// {1} : 例外のフルネーム
				Process.GetCurrentProcess().Id,						// {2} : プロセスID
				Thread.CurrentThread.Name,							// {3} : スレッド名
				GetCurrentThreadId(),								// {4} : スレッドID(Win32)
				Thread.CurrentThread.ManagedThreadId,				// {5} : スレッドID(管理)
				Marshal.GetHRForException(e),						// {6} : HResult
				e.StackTrace);										// {7} : スタックトレース
			// Each inner exception adds a separator block with its message, type, HRESULT and
			// stack trace. Process and thread details appear once, for the outer exception only.
			for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
			{
				builder.AppendFormat("\r\n\r\n------------------------------------\r\n{0}\r\n\r\nException:{1}\r\nHRESULT:{2:X8}\r\nStackTrace:\r\n{3}",
					inner.Message,									// {0} : 例外メッセージ
					inner.GetType().FullName,						// {1} : 例外のフルネーム
					Marshal.GetHRForException(inner),				// {2} : HResult
					inner.StackTrace);								// {3} : スタックトレース
			}
			InternalWrite(type, builder.ToString());
		}

		private static void InternalWrite(TraceType type, string message)
		{
			// Any exception from the filter check, the trace or the event log is swallowed, so a
			// logging call never throws to its caller.
			try
			{
				if (!TunerFactory.IsTraceTarget(type))
					return;

				Trace.WriteLine(string.Format("\r\n========================\r\n{0:yyyy/MM/dd HH:mm:ss}:{1}\r\n{2}\r\n========================\r\n", DateTime.Now, type, message));

				// Starts as Error, so any TraceType other than Information and Warning is logged
				// as an error entry.
				EventLogEntryType logType = EventLogEntryType.Error;
				switch (type)
				{
				case TraceType.Information:
					logType = EventLogEntryType.Information;
					break;
				case TraceType.Warning:
					logType = EventLogEntryType.Warning;
					break;
				case TraceType.Error:
					logType = EventLogEntryType.Error;
					break;
				default:
					break;
				}
				EventLog.WriteEntry(StreamService.ServiceName, message, logType, 0, 0);
			}
			catch
			{
				// もう仕方ない
			}
		}
	}
}
