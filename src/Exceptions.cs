/*
 * Declares a handler delegate for exception events and an empty exception type that signals
 * aborted tracing.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public delegate void ExceptionEventHandler(Object sender, ExceptionEventArgs args);


    public class TracingAbortedException : ApplicationException
    {
        public TracingAbortedException() { }
    }
}
