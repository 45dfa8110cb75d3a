/*
 * Defines an exception whose message is built by string.Format from a format string and arguments,
 * optionally wrapping an inner exception.
 */
using System;

namespace Bon
{
	[Serializable]
	public class BonException : Exception
	{
		public BonException(Exception inner, string format, params object[] args) :
			base(string.Format(format, args), inner)
		{
		}

		public BonException(string format, params object[] args) :
			base(string.Format(format, args))
		{
		}

		protected BonException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
			base(info, context)
		{
		}
	}
}
