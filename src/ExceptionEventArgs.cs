/*
 * Event data carrying an optional exception that a handler can rethrow. Empty holds none, so
 * Rethrow on it does nothing.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	public class ExceptionEventArgs : EventArgs
	{
		public static ExceptionEventArgs Empty;
		public readonly Exception Exception;


		static ExceptionEventArgs()
		{
			Empty = new ExceptionEventArgs(null);
		}

		public ExceptionEventArgs(Exception e)
		{
			Exception = e;
		}


		public void Rethrow()
		{
			if (Exception != null)
				throw Exception;
		}
	}
}
