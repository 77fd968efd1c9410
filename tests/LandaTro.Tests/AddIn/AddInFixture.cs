using System;
using LandaTro.Ribbon;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook.InMemory;
using Microsoft.Office.Tools.Outlook;
using Xunit;

namespace LandaTro.Tests.AddIn
{
    /// <summary>
    /// Starts the in-memory Outlook and the add-in once for all add-in tests, the way the host
    /// example does (the add-in's Globals accept one ThisAddIn per process).
    /// </summary>
    public sealed class AddInFixture : IDisposable
    {
        public OutlookSession Session { get; }
        public ThisAddIn AddIn { get; }
        public MainRibbonHandler Ribbon { get; }

        public AddInFixture()
        {
            Session = OutlookSession.Start("Test User", "test.user@example.com");
            AddIn = new ThisAddIn(new OutlookFactory(), null);
            LandaTro.helpers.AppSettings.EnableCalendarLink = true; // StoreWrapper wires the calendar at start only
            AddIn.RuntimeStart();
            Ribbon = (MainRibbonHandler)AddIn.RuntimeRequestService(typeof(IRibbonExtensibility).GUID);
            Ribbon.OnLoadExplorer(new RibbonUI());
        }

        public void Dispose()
        {
            AddIn.RuntimeShutdown();
        }
    }

    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }
}
