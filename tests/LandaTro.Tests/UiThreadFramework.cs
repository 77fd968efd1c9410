using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("LandaTro.Tests.UiThreadFramework", "LandaTro.Tests")]

namespace LandaTro.Tests
{
    /// <summary>
    /// Runs every test on one STA thread that pumps window messages between tests, as Outlook's UI
    /// thread does: task panes, web views and dialogs are made, called and closed on the thread that
    /// owns them, and what they post (BeginInvoke, await continuations) runs there.
    /// </summary>
    public class UiThreadFramework : XunitTestFramework
    {
        public UiThreadFramework(IMessageSink messageSink) : base(messageSink) { }

        protected override ITestFrameworkExecutor CreateExecutor(AssemblyName assemblyName)
        {
            return new Executor(assemblyName, SourceInformationProvider, DiagnosticMessageSink);
        }

        class Executor : XunitTestFrameworkExecutor
        {
            public Executor(AssemblyName assemblyName, ISourceInformationProvider sourceInformationProvider, IMessageSink diagnosticMessageSink)
                : base(assemblyName, sourceInformationProvider, diagnosticMessageSink) { }

            protected override void RunTestCases(IEnumerable<IXunitTestCase> testCases, IMessageSink executionMessageSink, ITestFrameworkExecutionOptions executionOptions)
            {
                Thread ui = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    ApplicationContext loop = new ApplicationContext();
                    RunAsync(testCases, executionMessageSink, executionOptions)
                        .ContinueWith(run => loop.ExitThread(), TaskScheduler.FromCurrentSynchronizationContext());
                    Application.Run(loop);
                }) { IsBackground = true, Name = "UI" };
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
            }

            async Task RunAsync(IEnumerable<IXunitTestCase> testCases, IMessageSink executionMessageSink, ITestFrameworkExecutionOptions executionOptions)
            {
                using (XunitTestAssemblyRunner runner = new XunitTestAssemblyRunner(TestAssembly, testCases, DiagnosticMessageSink, executionMessageSink, executionOptions))
                    await runner.RunAsync();
            }
        }
    }
}
