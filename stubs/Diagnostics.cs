// Stand-in for the maker's diagnostics libraries, which are not to be had here:
// the trace categories and an exception recorder that writes to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace Dalnelio.OnlineServices.Utilities
{
    public static class TraceCategories
    {
        public const string MethodEntry = "MethodEntry";
        public const string MethodExit = "MethodExit";
        public const string Trace = "Trace";
        public const string Error = "Error";
    }
}

namespace Leap.Diagnostics
{
    public static class ExceptionWriter
    {
        public static void Record(Exception exception, string text)
        {
            Trace.WriteLine(exception + text, Dalnelio.OnlineServices.Utilities.TraceCategories.Error);
        }
    }
}
