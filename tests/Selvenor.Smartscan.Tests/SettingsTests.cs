/*
 * Walks the settings screens through Screen against this class's server: database export to the
 * external folder, log export to the account folder, database reset and the about page. The steps
 * build on each other's files and screen state in Step order. Step1 removes the external folder
 * and Step2 creates it, and Step5's reset leaves the app signed out for Step6. The App collection
 * shares one AppFixture with the other test classes and keeps them from running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using SQLite;
using Xunit;

namespace Selvenor.Smartscan.Tests
{
    [Collection("App")]
    [TestCaseOrderer("Selvenor.Smartscan.Tests.ByNameOrderer", "Selvenor.Smartscan.Tests")]
    public class SettingsTests : IClassFixture<ServerFixture>
    {
        private readonly AppFixture app;
        private readonly ServerFixture server;
        private readonly Screen screen;

        public SettingsTests(AppFixture app, ServerFixture server)
        {
            this.app = app;
            this.server = server;
            screen = new Screen(app.Phone);
        }

        private string External => Path.Combine(app.Phone.DataFolder, "external");

        private string Dropbox => Path.Combine(app.Phone.DataFolder, "dropbox");

        private string Log => Path.Combine(app.Personal, "log.txt");

        private void OpenSettings()
        {
            screen.SignedIn(server);
            screen.Run("menu");
            screen.Act("row", "List", "3");
        }

        /// <summary>
        /// What the app printed (its toasts) while the action ran.
        /// </summary>
        private static string Printed(Action action)
        {
            // Console output goes to a StringWriter so that the toast lines the app writes during
            // the action can be asserted. The finally block restores the real writer even when the
            // action throws.
            var screenOut = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(screenOut);
            }
            return printed.ToString();
        }

        [Fact]
        public void Step1_ExportDbWithoutAnExternalCardSaysSo()
        {
            // Removing the folder makes the missing-card message appear whatever an earlier run
            // left behind.
            if (Directory.Exists(External))
                Directory.Delete(External, true);
            OpenSettings();
            screen.Act("tap", "Export database");
            screen.Run("ok");

            Assert.Contains("No external card found.", screen.Text);
            screen.Run("ok");
        }

        [Fact]
        public void Step2_ExportDbCopiesTheDatabaseToTheExternalCard()
        {
            Directory.CreateDirectory(External);
            OpenSettings();
            screen.Act("tap", "Export database");
            screen.Run("ok");
            screen.Run("ok");

            // Single fails on zero or several matches, so the folder must hold exactly this
            // export. Reading an item's serial back shows that the copy opens as a database with
            // the item rows in it.
            var copy = Directory.GetFiles(External, "scdb_ACME_*.sqlite.bak").Single();
            using (var db = new SQLiteConnection(copy, false))
                Assert.Equal("CS-1001", db.ExecuteScalar<string>("SELECT SerialID FROM Item WHERE ID = ?", "17e30000-0000-4000-a000-000000000001"));
        }

        [Fact]
        public void Step3_ExportLogWithoutALogOrWithAFailedUploadSaysSo()
        {
            // File.Delete does nothing when the file is missing, so the no-log case is reached
            // either way.
            File.Delete(Log);
            OpenSettings();
            Assert.Contains("[toast] No log yet.", Printed(() => screen.Act("tap", "Button \"Export\"")));

            // An ordinary file sits where the account path needs a folder, so creating folders
            // under it fails and the upload takes its failure branch. The empty log written next
            // rules out the no-log message.
            var notAFolder = Path.Combine(app.Phone.DataFolder, "not-a-folder");
            File.WriteAllText(notAFolder, "");
            File.WriteAllText(Log, "");
            Environment.SetEnvironmentVariable("SMARTSCAN_DROPBOX", Path.Combine(notAFolder, "account"));
            try
            {
                Assert.Contains("[toast] Sending log failed.", Printed(() => screen.Act("tap", "Button \"Export\"")));
            }
            finally
            {
                // Clearing the variable in finally keeps later steps from inheriting the broken
                // path.
                Environment.SetEnvironmentVariable("SMARTSCAN_DROPBOX", null);
            }
        }

        [Fact]
        public void Step4_ExportLogPutsTheLogWithItsErrorsIntoTheDropboxAccount()
        {
            OpenSettings();
            Assert.Contains("[toast] Sending log completed.", Printed(() => screen.Act("tap", "Button \"Export\"")));

            // The log may land in a subfolder, hence AllDirectories; Single requires this to be
            // the only sent log.
            var sent = Directory.GetFiles(Dropbox, "log_ACME_*.txt", SearchOption.AllDirectories).Single();
            Assert.Contains("ERROR", File.ReadAllText(sent));
            Assert.Equal(File.ReadAllText(Log), File.ReadAllText(sent));
        }

        [Fact]
        public void Step5_ResetDbAsksThenSignsOutOverAnEmptyDatabase()
        {
            OpenSettings();
            screen.Act("tap", "Reset database");
            Assert.Contains("Would you want to proceed now?", screen.Text);
            screen.Run("ok");

            Assert.Contains("Sign in", screen.Text);
            using (var db = new SQLiteConnection(Path.Combine(app.Personal, "scdb.sqlite"), false))
            {
                // Counting rows in a missing table would throw, so these checks also show that
                // both tables still exist, just empty.
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM Item"));
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM User"));
            }
        }

        [Fact]
        public void Step6_ServiceSettingsExportsTheLogBeforeSignIn()
        {
            screen.SignedOutWithAnEmptyDatabase(server);
            // Logs left from Step4 are removed so that Single below sees only this export.
            foreach (var file in Directory.GetFiles(Dropbox, "log_*.txt", SearchOption.AllDirectories))
                File.Delete(file);
            screen.Act("tap", "Sync service");
            Assert.Contains("Sending log completed.", Printed(() => screen.Act("tap", "Button \"Export\"")));

            Assert.Equal(File.ReadAllText(Log), File.ReadAllText(Directory.GetFiles(Dropbox, "log_*.txt", SearchOption.AllDirectories).Single()));
            screen.Act("tap", "Close");
        }

        [Fact]
        public void AboutShowsTheAppNameAndVersion()
        {
            screen.SignedIn(server);
            screen.Run("menu");
            screen.Act("row", "List", "4");

            Assert.Contains("Smartscan\nVersion 1.0.0", screen.Text);
        }
    }
}
