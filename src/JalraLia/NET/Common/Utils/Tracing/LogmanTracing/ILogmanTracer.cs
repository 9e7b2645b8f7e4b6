using System;

namespace JalraLia.NET.Common.Utils.Tracing.LogmanTracing
{
  /// <summary>
  /// A tracer whose events a logman session can collect: the provider Guid and the message sink.
  /// </summary>
  public interface ILogmanTracer
  {
    void Trace(string message);

    Guid Guid { get; }
  }
}
