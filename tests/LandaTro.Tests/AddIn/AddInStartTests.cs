/*
 * Checks that pressing the explorer ribbon's Show button for the active explorer makes that
 * explorer's task pane visible and reports the button as pressed, and that releasing it hides the
 * pane again.
 */
using System.Linq;
using LandaTro.helpers;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Xunit;

namespace LandaTro.Tests.AddIn
{
    /// <summary>The add-in started as the host example starts it (AddInFixture), then the explorer ribbon used.</summary>
    [Collection("AddIn")]
    public class AddInStartTests
    {
        readonly AddInFixture fixture;

        public AddInStartTests(AddInFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ExplorerRibbonShowTogglesTheTaskPane()
        {
            Assert.Contains("id=\"btnShow\"", fixture.Ribbon.GetCustomUI("Microsoft.Outlook.Explorer"));
            Explorer explorer = fixture.Session.ActiveExplorer;
            AppSettings.CoreURL = "http://127.0.0.1:9/"; // nothing answers there: the pane shows its fallback
            try
            {
                fixture.Ribbon.btnShow_Click(new RibbonControl("btnShow", explorer), true);
                // Single fails the test unless exactly one registered pane belongs to this
                // explorer.
                CustomTaskPane pane = TaskPaneHost.Panes.Single(p => explorer.Equals(p.Window));
                Assert.True(pane.Visible);
                Assert.True(fixture.Ribbon.btnShow_isPressed(new RibbonControl("btnShow", explorer)));
                fixture.Ribbon.btnShow_Click(new RibbonControl("btnShow", explorer), false);
                Assert.False(pane.Visible);
            }
            finally
            {
                // CoreURL is static and shared by the whole AddIn collection, so it is cleared
                // even when an assertion throws.
                AppSettings.CoreURL = "";
            }
        }
    }
}
