using System;

namespace DemoSSTS
{
    /// <summary>
    /// Thrown when a setting that the tag produces itself (status, alarms, measured values) is
    /// written.
    /// </summary>
    public class ReadOnlyParameterException : Exception
    {
    }
}
