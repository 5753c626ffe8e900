/*
 * Walks one lifting item through its exam as a user would, by commands on a Screen over the shared
 * phone. The item's QR text opens its exam, and a save with empty required answers is refused. A
 * full answer with four attachments is then stored in the phone's SQLite database, the item is
 * edited, and a sync puts the exam and its files on the test server. ByNameOrderer runs the steps
 * in name order, and each builds on the one before: Step4 lists and uploads what Step2 saved.
 * Renaming a step or running one alone breaks that chain. The periodicity theory uses none of this
 * state.
 */
using System;
using System.IO;
using System.Linq;
using DefaultScope;
using Selvenor.Smartscan.Ui.Views;
using Selvenor.Smartscan.ViewModels;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace Selvenor.Smartscan.Tests
{
    /// <summary>
    /// The "App" collection shares the one AppFixture phone with QueueTests, and xUnit runs the
    /// classes of a collection one at a time, so they never drive the screen together.
    /// </summary>
    [Collection("App")]
    [TestCaseOrderer("Selvenor.Smartscan.Tests.ByNameOrderer", "Selvenor.Smartscan.Tests")]
    public class CertifyTests : IClassFixture<ServerFixture>
    {
        private const string Item = "17e30000-0000-4000-a000-000000000001";
        /// <summary>
        /// This JSON is what the phone's scan command passes through as the QR text; it carries the
        /// item's Id, serial and the ids the exam is set up from.
        /// </summary>
        private const string Code = "{\"Id\":\"" + Item + "\",\"SerialNo\":\"CS-1001\",\"DivisionId\":1,\"CustomerId\":2,"
            + "\"LocationId\":\"10c00000-0000-4000-a000-000000000002\",\"JobNo\":\"JOB-7\",\"PoNo\":\"PO-7\",\"ExamTypeId\":1,\"PeriodicityId\":1}";

        private readonly AppFixture app;
        private readonly ServerFixture server;
        private readonly Screen screen;

        public CertifyTests(AppFixture app, ServerFixture server)
        {
            this.app = app;
            this.server = server;
            screen = new Screen(app.Phone);
            // The first time for this server this resets the database and runs the initial sync;
            // later it only pops back to the home page.
            screen.SignedIn(server);
        }

        /// <summary>
        /// A fresh connection for each check, opened with DateTime not stored as ticks, disposed by
        /// the caller's using block.
        /// </summary>
        private SQLiteConnection Database() => new SQLiteConnection(Path.Combine(app.Personal, "scdb.sqlite"), false);

        private void ScanTheItem()
        {
            screen.Act("tap", "scan_large.png");
            screen.Run("scan " + Code);
        }

        /// <summary>
        /// Taps a toolbar action, gives it the file path through the phone's answer command, files
        /// it under Photos and types its title into the empty entry.
        /// </summary>
        private void Attach(string toolbar, string file, string title)
        {
            screen.Act("tap", toolbar);
            screen.Run("answer " + Path.Combine(app.Phone.DataFolder, file));
            screen.Act("pick", "(Certificates | Photos)", "Photos");
            screen.Act("type", "Entry \"\"", title);
            screen.Act("tap", "Toolbar \"OK\"");
        }

        [Fact]
        public void Step1_ScanOpensTheItemsExamWithItsAnswerWidgetsAndAnEmptyRequiredAnswerIsRefused()
        {
            // The code goes in from the home page, and the scan_large.png button is what opens the
            // scanner.
            ScanTheItem();

            Assert.Contains("CS-1001", screen.Text);
            Assert.Contains("Last exam\n[7] Date: 2025-01-15", screen.Text);
            Assert.Contains("Picker \"\": Yes (Yes | No)", screen.Text);              // YesNo
            Assert.Matches("Safe working load \\(t\\)\n\\[\\d+\\] Entry", screen.Text);  // TextBox
            Assert.Matches("Date of manufacture\n\\[\\d+\\] Date", screen.Text);       // DatePicker
            Assert.Matches("Remarks\n\\[\\d+\\] Editor", screen.Text);                 // Notes
            // The alert lists every required answer still empty; the "ok" dismisses it without
            // saving, so Step2 scans again from the start.
            screen.Act("tap", "Toolbar \"Save\"");
            Assert.Contains("Safe working load (t) required.", screen.Text);
            Assert.Contains("Condition of links required.", screen.Text);
            screen.Run("ok");
        }

        [Fact]
        public void Step2_AnsweredExamWithAPictureRetitledIsStoredWithItsAnswersNextDateAndThePicturesNewTitle()
        {
            // Three bytes are enough here, because the test checks only where the file is stored,
            // never its content.
            File.WriteAllBytes(Path.Combine(app.Phone.DataFolder, "sling.jpg"), new byte[] { 0xff, 0xd8, 0xff });
            File.WriteAllText(Path.Combine(app.Phone.DataFolder, "lift.mp4"), "video");
            foreach (var leg in new[] { "left", "right" })
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(app.Phone.DataFolder, leg)).FullName, "hook.jpg"), leg);
            ScanTheItem();
            // Act takes the first line holding the label. Once this picker shows "Pass", the same
            // label finds the next unanswered picker, which is Status.
            screen.Act("pick", "(none) (Pass | Caution | Fail)", "Pass");  // Condition of links
            screen.Act("pick", "(none) (Pass | Caution | Fail)", "Pass");  // Status
            screen.Act("type", "Entry \"\": ", "5");
            screen.Act("tap", "Button \"Fail\"");
            screen.Act("tab", "Attachments");
            Attach("Take picture", "sling.jpg", "Sling photo");
            Attach("Record video", "lift.mp4", "Lift video");
            Attach("Pick picture", Path.Combine("left", "hook.jpg"), "Left hook");
            Attach("Pick picture", Path.Combine("right", "hook.jpg"), "Right hook");
            // Row 0 is the first attachment, the sling photo, opened again here to be given a new
            // title.
            screen.Act("row", "List", "0");
            screen.Act("type", "Entry \"\": Sling photo", "Sling photo, left leg");
            screen.Act("tap", "Toolbar \"OK\"");
            Assert.Contains("| Sling photo, left leg", screen.Text);
            screen.Act("tab", "Exam");
            screen.Act("tap", "Toolbar \"Save\"");

            // Seeing the home page's scan button again means the save went through and left the
            // exam.
            Assert.Contains("scan_large.png", screen.Text);
            using (var db = Database())
            {
                // FromMobile = 1 picks the exam made on the phone rather than the one downloaded
                // as the last exam. Single throws if Step1's refused save had stored one too.
                var exam = db.Query<InspectionDto>("SELECT * FROM CurrentInspection WHERE ItemID = ? AND FromMobile = 1", Guid.Parse(Item)).Single();
                Assert.Equal(Models.InspectionResultEnum.Fail, exam.Result);
                Assert.Equal(exam.TestedOn.AddMonths(6).Date, exam.NextTestOn.Date);
                Assert.Equal("5", db.ExecuteScalar<string>("SELECT Answer FROM CurrentQuestionAnswer WHERE InspectionID = ? AND QuestionID = 2", exam.ID));
                Assert.Equal("Pass", db.ExecuteScalar<string>("SELECT Answer FROM CurrentQuestionAnswer WHERE InspectionID = ? AND QuestionID = 3", exam.ID));
                var path = db.ExecuteScalar<string>("SELECT l.Path FROM LocalDocument l JOIN FolderDocument f ON f.DocumentID = l.DocumentID JOIN Document d ON d.ID = l.DocumentID "
                    + "WHERE f.InspectionID = ? AND f.FolderID = 2 AND d.Title = 'Sling photo, left leg'", exam.ID);
                Assert.True(File.Exists(Path.Combine(app.Personal, path)));
                Assert.Equal("video/mp4", db.ExecuteScalar<string>("SELECT ContentType FROM Document WHERE Title = 'Lift video'"));
                const string hook = "SELECT l.Path FROM LocalDocument l JOIN Document d ON d.ID = l.DocumentID WHERE d.Title = ?";
                Assert.Equal("left", File.ReadAllText(Path.Combine(app.Personal, db.ExecuteScalar<string>(hook, "Left hook"))));
                Assert.Equal("right", File.ReadAllText(Path.Combine(app.Personal, db.ExecuteScalar<string>(hook, "Right hook"))));
            }
        }

        [Fact]
        public void Step3_EditItemAddsAManufacturerAndSavesAndViewItemShowsItWithTheExamDates()
        {
            ScanTheItem();
            using (var db = Database())
                db.Execute("UPDATE Question SET IsActive = 0 WHERE ID = 10");     // no general custom field
            screen.Act("tap", "Edit item");
            var changes = screen.Changes(screen.ViewModel<ItemEditViewModel>());
            // The add-group button sits on the line after the group picker, where Act's same-line
            // match cannot reach it, so its number is taken from the screen by regex.
            screen.Run("tap " + System.Text.RegularExpressions.Regex.Match(screen.Text, @"\(Lifting Accessories[^\n]*\n\[(\d+)\] Button").Groups[1].Value);
            screen.Act("type", "Enter group name", "Hoists");
            screen.Act("tap", "Toolbar \"Save\"");
            Assert.Contains("Picker \"\": Hoists (", screen.Text);               // the new group, picked
            // Changes holds exact names, so this passes only for a change raised on the main
            // thread.
            Assert.Contains("AnyExtField", changes);                             // it has no group custom fields
            screen.Run("back");
            using (var db = Database())
                db.Execute("UPDATE Question SET IsActive = 1 WHERE ID = 10");
            screen.Act("tap", "Edit item");
            changes = screen.Changes(screen.ViewModel<ItemEditViewModel>());
            screen.Act("tap", "barcode.png");
            screen.Run("scan SCAN-0001B");
            screen.Act("tap", "textbox.png");
            // An off-thread change would read "ScanId (off the main thread)" and fail this exact
            // list match.
            Assert.Contains("ScanId", changes);                                  // on the main thread
            Assert.Contains("ORCertNo", changes);
            // Group 2 is the number of the button on the line after the manufacturer picker that
            // shows Gunnebo.
            var line = System.Text.RegularExpressions.Regex.Match(screen.Text, @"\[(\d+)\] Picker[^\n]*Gunnebo[^\n]*\n\[(\d+)\] Button").Groups[2].Value;
            screen.Run("tap " + line);
            screen.Act("type", "Enter manufacturer name", "Demag");
            screen.Act("tap", "Toolbar \"Save\"");
            Assert.Contains("Picker \"\": Demag (", screen.Text);
            screen.ActUnder("type", "O.R No", "OR-0001B");
            screen.Act("tap", "Toolbar \"Save\"");
            screen.Act("tap", "View item");

            Assert.Contains("OR-0001B\nManufacturer\nDemag", screen.Text);
            // The last exam on 01/15/2025 with its next exam on 07/15/2025 shows the six-month gap
            // also checked in Step2.
            Assert.Matches("Examined on\n01/15/2025 [^\n]*\nNext exam on\n07/15/2025 ", screen.Text);
        }

        [Fact]
        public void Step4_TheExamIsListedUnderExamsAndTheNextSyncPutsItAndItsPictureOnTheServer()
        {
            screen.Run("menu");
            screen.Act("row", "List", "1");
            Assert.Contains("CS-1001 |", screen.Text);
            screen.Run("back");

            screen.Run("menu");
            screen.Act("row", "List", "2");
            screen.Run("ok");
            // Four uploads are the four attachments from Step2.
            Assert.Contains("Total uploads   : 4/4", screen.WaitFor("Files sync"));

            // A null anchor asks the server for all its rows, so the exam's answers and the
            // document titles from Step2 can be found in the reply.
            var rows = server.Post("/DefaultScope/download", "{\"anchor\":null}", "alice", "alice123");
            Assert.Contains("\"Answer\":\"5\"", rows);
            Assert.Contains("Sling photo", rows);
            using (var db = Database())
                Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "files", "1", db.ExecuteScalar<string>("SELECT FileName FROM Document WHERE Title = 'Sling photo, left leg'"))));
        }

        /// <summary>
        /// Each case starts on 2027-01-01 with a count of 3. Day gives Jan 4, Week gives 21 days
        /// later (Jan 22), Month gives Apr 1, Quarter gives 9 months (Oct 1), Semester gives 18
        /// months (2028-07-01) and Year gives 2030.
        /// </summary>
        [Theory]
        [InlineData(Models.PeriodicityUnitEnum.Day, "2027-01-04")]
        [InlineData(Models.PeriodicityUnitEnum.Week, "2027-01-22")]
        [InlineData(Models.PeriodicityUnitEnum.Month, "2027-04-01")]
        [InlineData(Models.PeriodicityUnitEnum.Quarter, "2027-10-01")]
        [InlineData(Models.PeriodicityUnitEnum.Semester, "2028-07-01")]
        [InlineData(Models.PeriodicityUnitEnum.Year, "2030-01-01")]
        public void NextExamDateFollowsThePeriodicityUnit(Models.PeriodicityUnitEnum unit, string next)
        {
            var from = new DateTimeOffset(2027, 1, 1, 0, 0, 0, TimeSpan.Zero);
            Assert.Equal(DateTimeOffset.Parse(next + "T00:00:00+00:00"), Periodicity.CalculateNextExamDate(from, (int)unit, 3));
        }
    }
}
