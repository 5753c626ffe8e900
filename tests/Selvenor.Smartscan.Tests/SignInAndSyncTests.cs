/*
 * Takes the app from an empty, signed-out database through setting the server address, a refused
 * password, a first sign-in with its initial sync, a failed sign-in against an unreachable
 * address, and a menu sync that moves changes both ways. Each step starts on the screen the
 * previous one left. For instance, Step3 types only the password because Step2's username is still
 * in the entry.
 */
using System;
using System.IO;
using Selvenor.Smartscan.ViewModels;
using SQLite;
using Selvenor.Smartscan.Ui.Views;
using Xamarin.Forms;
using Xunit;

namespace Selvenor.Smartscan.Tests
{
    [Collection("App")]
    [TestCaseOrderer("Selvenor.Smartscan.Tests.ByNameOrderer", "Selvenor.Smartscan.Tests")]
    public class SignInAndSyncTests : IClassFixture<ServerFixture>
    {
        private readonly AppFixture app;
        private readonly ServerFixture server;
        private readonly Screen screen;

        public SignInAndSyncTests(AppFixture app, ServerFixture server)
        {
            this.app = app;
            this.server = server;
            screen = new Screen(app.Phone);
        }

        /// <summary>
        /// Each call opens a new connection, which the caller disposes. Passing false tells
        /// sqlite-net to keep DateTime values as text rather than ticks.
        /// </summary>
        private SQLiteConnection Database() => new SQLiteConnection(Path.Combine(app.Personal, "scdb.sqlite"), false);

        [Fact]
        public void Step1_ServiceSettingsTakesTheServerAddress()
        {
            screen.SignedOutWithAnEmptyDatabase(server);
            screen.Act("tap", "Sync service");
            screen.Act("type", "Entry", server.Url);
            screen.Act("tap", "Set");

            Assert.Contains("Sign in", screen.Text);
            Assert.Equal(new Uri(server.Url + "/DefaultScope/"), DependencyService.Get<ISyncService>().ServiceUri);
        }

        [Fact]
        public void Step2_WrongPasswordIsRefused()
        {
            screen.Act("type", "Username", "alice");
            screen.Act("type", "Password", "wrong");
            screen.Act("tap", "Log in");
            screen.Run("ok");

            // The refusal appears only after the server call, so the test waits for it.
            Assert.Contains("Login or password incorrect.", screen.WaitFor("Login or password incorrect."));
            screen.Run("ok");
            Assert.Contains("Sign in", screen.Text);
        }

        [Fact]
        public void Step3_FirstSignInRunsTheInitialSyncThenOpensTheMainScreen()
        {
            screen.Act("type", "Password", "alice123");
            screen.Act("tap", "Log in");
            Assert.Contains("Initial sync required", screen.Text);
            screen.Run("ok");
            Assert.Contains("Total downloads", screen.WaitFor("Sync completed"));
            using (var db = Database())
            {
                Assert.Equal(6, db.ExecuteScalar<int>("SELECT COUNT(*) FROM Item"));
                Assert.Equal("ACME", db.ExecuteScalar<string>("SELECT Acronym FROM Company WHERE ID = 1"));
            }

            screen.Run("back");
            var sync = DependencyService.Get<ISyncService>();
            sync.Config(new Uri("http://127.0.0.1:1"));                                 // the server cannot be reached
            screen.Act("tap", "Log in");
            Assert.Contains("Network or server connection problems.", screen.Text);
            screen.Run("ok");
            sync.Config(new Uri(server.Url));
            screen.Act("tap", "Log in");

            // MainPage is read through OnMain, on the app's main thread.
            Assert.IsType<MainPage>(app.Phone.OnMain(() => Application.Current.MainPage));
            Assert.Contains("Scanner", screen.Run("menu"));
            screen.Run("menu");
        }

        [Fact]
        public void Step4_MenuSyncSendsTheDeviceChangesAndBringsTheServerChangesAndReportsAFailedFileUpload()
        {
            // Sets up three pending changes: a maker inserted on the device through the data
            // manager, a maker uploaded to the server by another user, and a local file record
            // marked as not uploaded. The directory created where the server would write that file
            // makes the file upload fail while the data sync still succeeds.
            var deviceMaker = Guid.NewGuid();
            var serverMaker = Guid.NewGuid();
            var document = Guid.NewGuid().ToString();
            var file = document + ".jpg";
            File.WriteAllText(Path.Combine(app.Personal, file), "");
            var onServer = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "files", "1", file));   // the server cannot store it
            using (var db = Database())
                db.Execute("INSERT INTO LocalDocument (DocumentID, Path, AlbumPath, Uploaded) VALUES (?, ?, '', 0)", document, file);
            DependencyService.Get<IDataManager>().InsertManufacturer(new DefaultScope.Manufacturer { ID = deviceMaker, Name = "Device maker", TenantID = 1 });
            server.Post("/DefaultScope/upload",
                $"{{\"changes\":[{{\"table\":\"Manufacturer\",\"keys\":{{\"ID\":\"{serverMaker}\"}},\"deleted\":false,\"row\":{{\"ID\":\"{serverMaker}\",\"Name\":\"Server maker\",\"TenantID\":1}}}}]}}",
                "bob", "bob123");

            screen.Run("menu");
            screen.Act("row", "List", "2");
            Assert.Contains("Do you really want to sync now?", screen.Text);
            screen.Run("ok");
            screen.WaitFor("Sync completed");
            // Removing the directory here, and the file record below, keeps them from affecting
            // later syncs.
            onServer.Delete();

            // The data section must report its downloads before the files section reports the
            // connection problem; [^-]* stops the match from running past the first line of
            // dashes.
            Assert.Matches("Data sync-+\nTotal downloads[^-]*-+Files sync-+\nNetwork or server connection problems\\.", screen.Text);

            Assert.Contains("Device maker", server.Post("/DefaultScope/download", "{\"anchor\":null}", "alice", "alice123"));
            using (var db = Database())
            {
                Assert.Equal("Server maker", db.ExecuteScalar<string>("SELECT Name FROM Manufacturer WHERE ID = ?", serverMaker));
                // No tracking row left dirty means the upload cleared the flag that the local
                // insert set.
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM Manufacturer_tracking WHERE Oem_IsDirty = 1"));
                db.Execute("DELETE FROM LocalDocument WHERE DocumentID = ?", document);
            }
        }
    }
}
