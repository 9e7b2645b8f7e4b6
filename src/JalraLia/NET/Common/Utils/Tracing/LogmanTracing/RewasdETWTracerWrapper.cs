/*
 * Lets an ILogmanTracer be backed by RewasdETWTracer, forwarding each message and exposing that
 * event source's Guid.
 */
using System;

namespace JalraLia.NET.Common.Utils.Tracing.LogmanTracing
{
  public class RewasdETWTracerWrapper : ILogmanTracer
  {

    RewasdETWTracer tracer;

    public RewasdETWTracerWrapper()
    {
      tracer = new RewasdETWTracer();
    }

    public void Trace(string message)
    {
      tracer.Trace(message);
    }

    public Guid Guid => tracer.Guid;
  }
}
