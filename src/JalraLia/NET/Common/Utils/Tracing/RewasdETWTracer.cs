/*
 * Minimal EventSource that writes each message as event ID 1, with the string as its only payload.
 */
using System.Diagnostics.Tracing;

namespace JalraLia.NET.Common.Utils.Tracing
{
  public class RewasdETWTracer : EventSource
  {
    public void Trace(string message)
    {
      WriteEvent(1, message);
    }
  }
}
