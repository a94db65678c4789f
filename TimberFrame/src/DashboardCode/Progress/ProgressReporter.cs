/*
 * Adapts a delegate to IProgress<double>: each Report call invokes the delegate directly on the
 * calling thread.
 */
using System;

namespace TimberFrame.DashboardCode.Progress
{
    public class ProgressReporter : IProgress<double>
    {
        private readonly Action<double> _report;

        public ProgressReporter(Action<double> report)
        {
            _report = report;
        }

        public void Report(double value)
        {
            _report.Invoke(value);
        }
    }
}
