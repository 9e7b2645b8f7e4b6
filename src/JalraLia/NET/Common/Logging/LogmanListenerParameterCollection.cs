/*
 * A plain list of LogmanListenerParameter entries, each describing one logman trace session.
 */
using System.Collections.Generic;

namespace JalraLia.NET.Common.Logging
{
    public class LogmanListenerParameterCollection : List<LogmanListenerParameter>
    {
    }
}
