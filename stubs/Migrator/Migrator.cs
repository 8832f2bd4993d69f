// Stand-in for Migrator.NET (no registry serves it): the members this project calls, on SQL Server.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Migrator.Framework;

namespace Migrator {
    public class Migrator {
        /// <summary>
        /// The provider argument is ignored and SQL Server is always used, whereas Migrator.NET
        /// chooses its database provider from this name.
        /// </summary>
        public Migrator(string provider, string connectionString, Assembly assembly) {
            this.Connection = new SqlConnection(connectionString);
            this.Migrations = assembly.GetTypes().Where(t => t.IsDefined(typeof(MigrationAttribute)))
                .ToDictionary(t => t.GetCustomAttribute<MigrationAttribute>().Version);
        }

        private Dictionary<long, Type> Migrations { get; }
        private SqlConnection Connection { get; }

        public void MigrateToLastVersion() {
            this.MigrateTo(this.Migrations.Keys.Max());
        }

        public void MigrateTo(long version) {
            using (this.Connection) {
                this.Connection.Open();
                this.ExecuteNonQuery("IF OBJECT_ID('SchemaInfo') IS NULL CREATE TABLE SchemaInfo (Version BIGINT PRIMARY KEY)");
                var current = (long)this.ExecuteScalar("SELECT ISNULL(MAX(Version), 0) FROM SchemaInfo");
                foreach (var v in this.Migrations.Keys.Where(v => v > current && v <= version).OrderBy(v => v)) {
                    this.Run(v, m => m.Up(), "INSERT INTO SchemaInfo (Version) VALUES (@Version)");
                }
                foreach (var v in this.Migrations.Keys.Where(v => v > version && v <= current).OrderByDescending(v => v)) {
                    this.Run(v, m => m.Down(), "DELETE FROM SchemaInfo WHERE Version = @Version");
                }
            }
        }

        private void Run(long version, Action<Migration> step, string record) {
            var migration = (Migration)Activator.CreateInstance(this.Migrations[version]);
            migration.Database = this;
            step(migration);
            var command = new SqlCommand(record, this.Connection);
            command.Parameters.AddWithValue("@Version", version);
            command.ExecuteNonQuery();
        }

        public object ExecuteScalar(string sql) {
            return new SqlCommand(sql, this.Connection).ExecuteScalar();
        }

        public void ExecuteNonQuery(string sql) {
            new SqlCommand(sql, this.Connection).ExecuteNonQuery();
        }

        public void AddTable(string name, params Column[] columns) {
            this.ExecuteNonQuery("CREATE TABLE " + name + " (" + string.Join(", ", columns.Select(c => c.Sql)) + ")");
        }

        public void RemoveTable(string name) {
            this.ExecuteNonQuery("DROP TABLE " + name);
        }

        public void RemoveConstraint(string table, string name) {
            this.ExecuteNonQuery("ALTER TABLE " + table + " DROP CONSTRAINT " + name);
        }

        public void AddUniqueConstraint(string name, string table, params string[] columns) {
            this.ExecuteNonQuery("ALTER TABLE " + table + " ADD CONSTRAINT " + name + " UNIQUE (" + string.Join(", ", columns) + ")");
        }
    }
}

namespace Migrator.Framework {
    public class MigrationAttribute : Attribute {
        public MigrationAttribute(long version) {
            this.Version = version;
        }

        public long Version { get; }
    }

    public abstract class Migration {
        public Migrator Database { get; set; }

        public abstract void Up();

        public abstract void Down();
    }

    public enum ColumnProperty { PrimaryKeyWithIdentity, Unique, Indexed, NotNull }

    public class Column {
        private static readonly Dictionary<DbType, string> Types = new Dictionary<DbType, string> {
            [DbType.Int64] = "BIGINT", [DbType.String] = "NVARCHAR({1})", [DbType.Date] = "DATE"
        };
        private static readonly string[] Properties = { " IDENTITY PRIMARY KEY", " UNIQUE", " INDEX IX_{0}", " NOT NULL" };

        public Column(string name, DbType type, ColumnProperty property) : this(name, type, 0, property) {}

        public Column(string name, DbType type, int size, ColumnProperty property) {
            this.Sql = string.Format("{0} " + Types[type] + Properties[(int)property], name, size);
        }

        public string Sql { get; }
    }
}
