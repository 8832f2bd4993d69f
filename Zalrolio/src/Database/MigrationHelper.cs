/*
 * Applies the migrations in this assembly to one database, either up to a given version or to the
 * newest, building a new migrator on each call.
 */
namespace Zalrolio.Database {
    public class MigrationHelper {
        public MigrationHelper(DatabaseProvider provider, string connectionString) {
            this.Provider = provider;
            this.ConnectionString = connectionString;
        }

        private string ConnectionString { get; set; }
        private DatabaseProvider Provider { get; set; }

        public void MigrateTo(int number) {
            // ToString yields the enum member name, so SqlServer is passed as "SqlServer";
            // migrations are found by scanning the assembly holding this class.
            new Migrator.Migrator(this.Provider.ToString(), this.ConnectionString, typeof(MigrationHelper).Assembly).MigrateTo(number);
        }

        public void MigrateToLatest() {
            new Migrator.Migrator(this.Provider.ToString(), this.ConnectionString, typeof(MigrationHelper).Assembly).MigrateToLastVersion();
        }
    }
}
