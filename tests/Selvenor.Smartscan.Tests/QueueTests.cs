/*
 * Queues items from the Items page and certifies them in turn, checking the stored answers, the
 * emptied queue and that the menu comes back afterwards. Like CertifyTests, the steps run in name
 * order on the shared phone and signed-in server. Step1 leaves the queue empty, so Step2's single
 * item is only what it adds itself.
 */
using System;
using System.IO;
using SQLite;
using Xunit;

namespace Selvenor.Smartscan.Tests
{
    [Collection("App")]
    [TestCaseOrderer("Selvenor.Smartscan.Tests.ByNameOrderer", "Selvenor.Smartscan.Tests")]
    public class QueueTests : IClassFixture<ServerFixture>
    {
        private const string Sling = "17e30000-0000-4000-a000-000000000001";   // CS-1001
        private const string Chain = "17e30000-0000-4000-a000-000000000002";   // CS-1002

        private readonly AppFixture app;
        private readonly Screen screen;

        public QueueTests(AppFixture app, ServerFixture server)
        {
            this.app = app;
            screen = new Screen(app.Phone);
            screen.SignedIn(server);
        }

        private SQLiteConnection Database() => new SQLiteConnection(Path.Combine(app.Personal, "scdb.sqlite"), false);

        /// <summary>
        /// Home, North Division, Northwind Logistics, Thorough Examination; the serials queued on
        /// the Items page; then the Queue.
        /// </summary>
        private void OpenTheQueueOf(params string[] serials)
        {
            screen.Run("menu");
            // Row 5 of the menu starts the flow that picks division, customer and exam type before
            // the Items page.
            screen.Act("row", "List", "5");
            screen.Act("pick", "(North Division | South Division)", "North Division");
            screen.Act("pick", "(Contoso Shipyard | Northwind Logistics)", "Northwind Logistics");
            screen.Act("tap", "Toolbar \"Next\"");
            screen.Act("pick", "(Pre-use Inspection | Thorough Examination)", "Thorough Examination");
            screen.Act("tap", "Toolbar \"Next\"");
            foreach (var serial in serials)
            {
                screen.Act("type", "Serial number", serial);
                screen.Act("tap", "Button \"Search\"");
                // After each search, Q adds the found item to the queue, so the serials are queued
                // in the order given.
                screen.Act("tap", "Button \"Q\"");
            }
            screen.Act("tab", "Lookup");
            screen.Act("tap", "Tap area");
        }

        [Fact]
        public void Step1_TwoQueuedItemsAreCertifiedOneAfterTheOtherAndTheMenuComesBack()
        {
            OpenTheQueueOf("CS-1001", "CS-1002");
            Assert.Contains("Items: 2", screen.Text);
            screen.Act("tap", "Toolbar \"Next\"");

            Assert.Contains("CS-1001", screen.Text);
            screen.ActUnder("type", "Safe working load (t)", "5");
            screen.ActUnder("pick", "Condition of links", "Fail");
            // Turning the switch on shows the defect questions filled in on the next lines.
            screen.Act("toggle", "Switch: off");                                  // Any defect?
            screen.ActUnder("type", "Defect description", "Cracked link");
            screen.ActUnder("pick", "Action required", "Replace");
            screen.ActUnder("pick", "Status", "Fail");
            // Saving the first item opens the next queued one instead of going home.
            screen.Act("tap", "Toolbar \"Save\"");

            Assert.Contains("CS-1002", screen.Text);
            screen.ActUnder("pick", "Action required", "Repair");
            screen.Act("tap", "Toolbar \"Save\"");

            Assert.Contains("scan_large.png", screen.Text);
            using (var db = Database())
            {
                const string action = "SELECT a.Answer FROM CurrentQuestionAnswer a JOIN CurrentInspection c ON c.ID = a.InspectionID "
                    + "WHERE c.ItemID = ? AND c.FromMobile = 1 AND a.QuestionID = 7";
                Assert.Equal("Replace", db.ExecuteScalar<string>(action, Guid.Parse(Sling)));
                Assert.Equal("Repair", db.ExecuteScalar<string>(action, Guid.Parse(Chain)));
                // Certifying every queued item removes it, so no QueueItem rows are left.
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM QueueItem"));
            }
            // The first menu opens it to check Home is there; the second closes it so the next
            // test starts from the same screen.
            Assert.Contains("Home", screen.Run("menu"));
            screen.Run("menu");
        }

        [Fact]
        public void Step2_BackFromTheCertifyScreensBringsTheMenuBack()
        {
            OpenTheQueueOf("CS-1001");
            screen.Act("tap", "Toolbar \"Next\"");
            // Going back from the certify screen returns to the queue, which still holds the item.
            screen.Run("back");

            Assert.Contains("Items: 1", screen.Text);
            Assert.Contains("Home", screen.Run("menu"));
            screen.Run("menu");
        }
    }
}
