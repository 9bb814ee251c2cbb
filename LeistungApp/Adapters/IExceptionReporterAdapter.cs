/*
 * Contract for reporting an exception along with any number of tag strings.
 */
using System;

namespace LeistungApp.Adapters
{
    public interface IExceptionReporterAdapter
    {
        void Log(Exception e, params string[] tags);
    }
}
