using System;
using System.Diagnostics;

namespace DalriRen.Common.Helpers
{
    public static class Logger
    {
        public static void Log(Exception exception)
        {
            Trace.TraceError(exception?.ToString());
        }
    }
}
