/*
 * Drives the work screens against this class's server as a signed-in user. It covers choosing
 * division, customer and periodicity into SessionViewModel; finding items by serial, scan id,
 * wildcards and lookup filters, with paging; adding an item and a location; the awaiting-sync
 * lists that a sync empties; the exams-due tabs after an approval on the server; and sign-out. The
 * steps share the app database and the session, so later steps use what earlier ones made: Step5
 * picks the Hull Yard location from Step4 and finds NEW-7 from Step3, and Step6 works on the exam
 * Step5 saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Selvenor.Smartscan.ViewModels;
using SQLite;
using Xunit;

namespace Selvenor.Smartscan.Tests
{
    [Collection("App")]
    [TestCaseOrderer("Selvenor.Smartscan.Tests.ByNameOrderer", "Selvenor.Smartscan.Tests")]
    public class WorkScreensTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// An existing item: Step2 copies its columns into the paging rows, Step5 scans it into an
        /// exam, and Step6 approves that exam on the server.
        /// </summary>
        private const string Item = "17e30000-0000-4000-a000-000000000002";

        private readonly AppFixture app;
        private readonly ServerFixture server;
        private readonly Screen screen;

        public WorkScreensTests(AppFixture app, ServerFixture server)
        {
            this.app = app;
            this.server = server;
            screen = new Screen(app.Phone);
            // xUnit builds a new instance for each test, so every test begins by signing in.
            screen.SignedIn(server);
        }

        private SQLiteConnection Database() => new SQLiteConnection(Path.Combine(app.Personal, "scdb.sqlite"), false);

        private void Open(string row)
        {
            screen.Run("menu");
            screen.Act("row", "List", row);
        }

        private void OpenItems()
        {
            // From home: pick the division, go on, take row 2 of the next list, then go on again
            // to the items page. Step1 reads the session ids this path sets.
            Open("5");
            screen.Act("pick", "(North Division", "North Division");
            screen.Act("tap", "Toolbar \"Next\"");
            screen.Act("row", "List", "2");
            screen.Act("tap", "Toolbar \"Next\"");
        }

        private string Search(string serial)
        {
            screen.Act("type", "Serial number", serial);
            return screen.Act("tap", "Button \"Search\"");
        }

        [Fact]
        public void Step1_HomeAndExamTypeLeadToItemsForTheSession()
        {
            OpenItems();

            Assert.Contains("== Items ==", screen.Text);
            Assert.Equal(1, SessionViewModel.Instance.DivisionId);
            Assert.Equal(2, SessionViewModel.Instance.CustomerId);
            Assert.Equal(3, SessionViewModel.Instance.PeriodicityId);

            screen.Run("back");
            screen.Act("row", "List", "0");                                             // 12 Months
            screen.Run("back");
            screen.Act("tap", "Toolbar \"Next\"");
            // Row 0 gives periodicity id 2, not 0, so the session takes the id of the chosen entry
            // rather than its position.
            Assert.Equal(2, SessionViewModel.Instance.PeriodicityId);
        }

        [Fact]
        public void Step2_ItemsFindsASerialAScannedScanIdAndWildcardPatterns()
        {
            OpenItems();

            Assert.Contains("0: CS-1002 |", Search("CS-1002"));
            screen.Act("tap", "Button \"Scan\"");
            screen.Run("back");                                                         // leaves the scanner unread
            Assert.Contains("No barcode read.", screen.WaitFor("No barcode read."));
            screen.Run("ok");
            screen.Act("tap", "Button \"Scan\"");
            // The scanner reads SCAN-0001, and the items page resolves it to CS-1001.
            Assert.Contains("0: CS-1001 |", screen.Run("scan SCAN-0001"));
            Assert.Matches("0: CS-1001 [^\n]*\n  1: CS-1002 [^\n]*$", Search("CS-100?"));   // active, this division
            Assert.Matches("0: CS-1002 [^\n]*$", Search("!02"));
            Search("CS_1001");
            Assert.Contains("No item found", screen.Text);                              // '_' is no wildcard
            screen.Run("cancel");
        }

        [Fact]
        public void Step2_ItemsLookupNarrowsByGroupSubGroupDescriptionAndLocation()
        {
            OpenItems();
            screen.Act("tab", "Lookup");
            screen.Act("pick", "(Lifting Accessories", "Lifting Equipment");
            screen.Act("pick", "(Chain Slings", "Chain Slings");
            Assert.Contains("List count: 2", screen.Text);
            screen.Act("toggle", "Switch");
            Assert.Matches("List count: 1\n[^\n]*\n  0: CS-1001 ", screen.Text);    // the session's sub-location
            // Switching back restores both rows, so the description pick alone narrows them to
            // one.
            screen.Act("toggle", "Switch");
            screen.Act("pick", "(2-Leg", "2-Leg Chain Sling 7t");
            Assert.Matches("List count: 1\n[^\n]*\n  0: CS-1001 ", screen.Text);
        }

        [Fact]
        public void Step2_ItemsSearchShowsFifteenRowsAndLoadsTheNextPageOnRequest()
        {
            // Makes sixteen copies of Item with the same group, location, customer and division,
            // so they pass the session filters; i = 7 gives an ID ending 000000000007 and serial
            // PG-07. These rows stay in the database for later steps.
            using (var db = Database())
                for (var i = 1; i <= 16; i++)
                    db.Execute("INSERT INTO Item (ID, SerialID, IsActive, IsFixed, GroupID, LocationID, CustomerID, DivisionID, FromMobile, CreatedOn, ModifiedOn, TenantID) "
                        + "SELECT ?, ?, 1, 0, GroupID, LocationID, CustomerID, DivisionID, 1, CreatedOn, ModifiedOn, TenantID FROM Item WHERE ID = ?",
                        $"aaaaaaaa-0000-4000-a000-{i:D12}", $"PG-{i:D2}", Item);
            OpenItems();

            // A page holds fifteen rows, numbered 0 to 14, so PG-15 ends the first page with the
            // Load more label under it, and the tap appends PG-16 as row 15.
            Assert.Matches(@"14: PG-15 [^\n]*\n\[\d+\] Label ""Load more...""$", Search("PG-!"));
            screen.Act("tap", "Load more...");
            Assert.Matches("15: PG-16 [^\n]*$", screen.Text);
        }

        [Fact]
        public void Step3_AnUnknownSerialIsOfferedForAddingAndTheSavedItemIsFound()
        {
            OpenItems();
            screen.Act("tap", "Toolbar \"Add\"");
            Assert.True(screen.ViewModel<ItemAddViewModel>().AnyExtField);     // a general custom field, none for Lifting Accessories
            screen.Run("back");
            // Turning the general field off makes AnyExtField start false on the next add page, so
            // its later change can only come from the chosen group.
            using (var db = Database())
                db.Execute("UPDATE Question SET IsActive = 0 WHERE ID = 10");     // no general custom field
            Search("NEW-7");
            screen.Run("ok");
            Assert.Contains("Entry \"\": NEW-7", screen.Text);
            // What Changes records for this view model is checked after the save for AnyExtField,
            // ScanId and ORCertNo.
            var changes = screen.Changes(screen.ViewModel<ItemAddViewModel>());
            screen.Act("tap", "barcode.png");
            screen.Run("scan NEW_7");
            // Taps the element whose bracketed index opens the second line after the O.R No label,
            // with that index read from the screen text.
            screen.Run("tap " + Regex.Match(screen.Text, @"O.R No\n[^\n]*\n\[(\d+)\]").Groups[1].Value);
            screen.Act("pick", "(Lifting Accessories", "Lifting Equipment");
            screen.Act("tap", "Toolbar \"Save\"");
            // Question 10 is turned back on so that later steps see the general custom field
            // again.
            using (var db = Database())
                db.Execute("UPDATE Question SET IsActive = 1 WHERE ID = 10");

            Assert.Contains("0: NEW-7 | Lifting Equipment", Search("NEW-7"));
            Assert.Contains("AnyExtField", changes);                             // Lifting Equipment brought group custom fields
            Assert.Contains("ScanId", changes);                                  // on the main thread
            Assert.Contains("ORCertNo", changes);
            screen.Act("type", "Scan id", "NEW_7");
            Assert.Contains("0: NEW-7 |", screen.ActUnder("tap", "Scan id\": NEW_7"));  // '_' as typed
        }

        [Fact]
        public void Step4_ALocationAddedFromHomeCanBePicked()
        {
            Open("5");
            // Taps the button listed right after the picker showing Leeds Depot, with its
            // bracketed index read from the screen text.
            screen.Run("tap " + Regex.Match(screen.Text, @"Picker[^\n]*\(Leeds Depot\)\n\[(\d+)\] Button").Groups[1].Value);
            screen.Act("type", "Location name", "Hull Yard");
            screen.Act("tap", "Toolbar \"Save\"");
            // Saving with only a name fails validation on the first address line.
            Assert.Contains("Address line1 required.", screen.Text);
            screen.Run("ok");
            screen.ActUnder("type", "Line1", "1 Dock Road");
            screen.ActUnder("type", "City", "Hull");
            screen.ActUnder("type", "Post code", "HU1 1AA");
            screen.Act("tap", "Toolbar \"Save\"");

            Assert.Contains("Picker \"\": Hull Yard (Hull Yard | Leeds Depot)", screen.Text);
        }

        [Fact]
        public void Step5_AwaitingSyncListsTheNewItemAndTheExamsPageByPageUntilTheNextSync()
        {
            Open("5");                                                                  // the session's sub-location
            Open("0");
            // The scanned JSON carries the item id and serial, the division, customer and location
            // ids, and job and PO numbers; the saved exam then takes Hull Yard as its location.
            screen.Run("scan {\"Id\":\"" + Item + "\",\"SerialNo\":\"CS-1002\",\"DivisionId\":1,\"CustomerId\":2,"
                + "\"LocationId\":\"10c00000-0000-4000-a000-000000000002\",\"JobNo\":\"JOB-8\",\"PoNo\":\"PO-8\",\"ExamTypeId\":1,\"PeriodicityId\":3}");
            screen.Act("pick", "(none) (Pass | Caution | Fail)", "Pass");
            screen.Act("pick", "(none) (Pass | Caution | Fail)", "Pass");
            screen.Act("type", "Entry \"\": ", "5");
            screen.Act("tap", "Button \"Pass\"");
            screen.ActUnder("pick", "Location", "Hull Yard");
            screen.Act("tap", "Toolbar \"Save\"");
            using (var db = Database())
            {
                var exam = db.Query<InspectionDto>("SELECT * FROM CurrentInspection WHERE ItemID = ? AND FromMobile = 1", Guid.Parse(Item)).Single();
                Assert.Equal("Hull Yard", db.ExecuteScalar<string>("SELECT Name FROM Location WHERE ID = ?", exam.LocationID));
                Assert.Null(exam.LastTestedOn);                                         // no exam before
                // Fifteen copies of an existing exam, with IDs ending 101 to 115 (i = 1 gives
                // 000000000101), plus the exam saved above make sixteen, so the list spills one
                // row onto a second page.
                for (var i = 1; i <= 15; i++)
                    db.Execute("INSERT INTO CurrentInspection (ID, ItemID, TestedOn, NextTestOn, IsCurrentCert, IsCurrentTypedCert, FromMobile, TenantID) "
                        + "SELECT ?, ItemID, TestedOn, NextTestOn, 0, 0, 1, TenantID FROM CurrentInspection WHERE ID = ?",
                        $"ce000000-0000-4000-a000-{100 + i:D12}", "ce000000-0000-4000-a000-000000000001");
            }

            Open("7");
            Assert.Matches(@"14: CS-1001 [^\n]*\n\[\d+\] Label ""Load more...""$", screen.Text);    // the first page of 16
            screen.Act("tap", "Load more...");
            Assert.Matches("15: CS-1002 [^\n]*$", screen.Text);
            screen.Act("tab", "Items");
            Assert.Contains("0: NEW-7 |", screen.Text);

            // After a menu sync, both awaiting-sync lists come back empty.
            Open("2");
            screen.Run("ok");
            screen.WaitFor("Files sync");
            Open("7");
            Assert.Contains("Exams found: 0", screen.Text);
            screen.Act("tab", "Items");
            Assert.Contains("Items found: 0", screen.Text);
        }

        [Fact]
        public void Step6_ExamsDueListsTheOverdueExamAndTheExamCertifiedTodayOnceApproved()
        {
            // Downloads the server's changes as another user, marks the exam for Item approved and
            // current on both certificate flags, and uploads just that change. The menu sync after
            // it brings the approval to the device.
            var download = JObject.Parse(server.Post("/DefaultScope/download", "{\"anchor\":null}", "bob", "bob123"));
            var exam = download["changes"].Single(c => (string)c["table"] == "CurrentInspection" && (string)c["row"]["ItemID"] == Item);
            exam["row"]["IsApproved"] = exam["row"]["IsCurrentCert"] = exam["row"]["IsCurrentTypedCert"] = 1;
            server.Post("/DefaultScope/upload", new JObject { ["changes"] = new JArray(exam) }.ToString(), "bob", "bob123");
            Open("2");
            screen.Run("ok");
            screen.WaitFor("Files sync");

            Open("6");
            Assert.Contains("Exams found: 0", screen.Text);                              // today
            screen.Act("tab", "Soondue");
            Assert.Contains("0: CS-1002 |", screen.Text);
            screen.Act("tab", "Overdue");
            Assert.Contains("Exams found: 0", screen.Text);                              // 7 days back
            // Widening days overdue to 1000 and refreshing brings in the CS-1001 exam.
            screen.ActUnder("type", "Days overdue", "1000");
            screen.Act("tap", "Refresh");
            Assert.Contains("0: CS-1001 |", screen.Text);
        }

        [Fact]
        public void Step7_SignOutReturnsToTheSignInScreenWithNothingOfTheSession()
        {
            Open("5");
            screen.Act("tap", "Toolbar \"Logout\"");

            Assert.Contains("Sign in", screen.Text);
            Assert.Null(SessionViewModel.User);
            // Sign-out clears both the session's user and its customer id.
            Assert.Equal(0, SessionViewModel.Instance.CustomerId);
        }
    }
}
