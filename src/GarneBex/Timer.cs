using System;
using System.Diagnostics;

namespace GarneBex
{
  /// <summary>
  /// Measures the time since Start.
  /// </summary>
  public class Timer
  {
    private Stopwatch fWatch = new Stopwatch();

    public Timer(Boolean aStart)
    {
      if (aStart)
        Start();
    }

    /// <summary>
    /// Starts measuring again from zero.
    /// </summary>
    public void Start()
    {
      fWatch.Restart();
    }

    /// <summary>
    /// Milliseconds since Start; 0 when not started.
    /// </summary>
    public Double ElapsedMilliSeconds()
    {
      return fWatch.Elapsed.TotalMilliseconds;
    }
  }
}
