/*
 * Checks the state right after launch and needs no server. The start screen must be the sign-in
 * page bound to LoginViewModel, and provisioning must have configured the sync service and built
 * the scope tables, tracking tables and the local document table in the app's database.
 */
using System.IO;
using System.Linq;
using Selvenor.Smartscan.ViewModels;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace Selvenor.Smartscan.Tests
{
    [Collection("App")]
    public class StartTests
    {
        private readonly AppFixture app;

        public StartTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void LaunchShowsTheSignInPageBoundToLoginViewModel()
        {
            Assert.Contains("Sign in", app.StartScreen);
            Assert.Contains("Entry \"Username\"", app.StartScreen);
            Assert.IsType<LoginViewModel>(app.StartContext);
        }

        [Fact]
        public void ProvisioningCreatesScopeTablesTrackingTriggersAndConfiguration()
        {
            var syncService = DependencyService.Get<ISyncService>();
            Assert.NotNull(syncService.Configuration);
            Assert.Equal("/DefaultScope/", syncService.ServiceUri.AbsolutePath);

            using (var conn = new SQLiteConnection(Path.Combine(app.Personal, "scdb.sqlite")))
            {
                var tables = conn.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'");
                Assert.Contains("Item", tables);
                Assert.Contains("CurrentInspection_tracking", tables);
                Assert.Contains("LocalDocument", tables);

                // Inserting a row must produce a tracking row with the dirty flag set, which shows
                // that an insert trigger exists. The row is deleted again because the database is
                // shared with the other test classes in the App collection.
                conn.Execute("INSERT INTO Manufacturer (ID, Name, TenantID) VALUES (?, ?, ?)", "5b0b1c3e-0000-4000-a000-000000000001", "Test maker", 1);
                var dirty = conn.ExecuteScalar<int>("SELECT Oem_IsDirty FROM Manufacturer_tracking WHERE ID = ?", "5b0b1c3e-0000-4000-a000-000000000001");
                Assert.Equal(1, dirty);
                conn.Execute("DELETE FROM Manufacturer WHERE ID = ?", "5b0b1c3e-0000-4000-a000-000000000001");
            }
        }
    }
}
