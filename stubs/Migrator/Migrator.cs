// Stands in for Migrator.NET, which no registry serves here: the members this project calls, for SQL Server.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Migrator.Framework;

namespace Migrator {
    public class Migrator {
        public Migrator(string provider, string connectionString, Assembly assembly) {
            if (provider != "SqlServer") {
                throw new NotSupportedException(provider);
            }
            this.ConnectionString = connectionString;
            this.Migrations = assembly.GetTypes().Where(t => t.GetCustomAttribute<MigrationAttribute>() != null)
                .ToDictionary(t => t.GetCustomAttribute<MigrationAttribute>().Version);
        }

        private string ConnectionString { get; set; }
        private Dictionary<long, Type> Migrations { get; set; }

        public void MigrateToLastVersion() {
            this.MigrateTo(this.Migrations.Keys.DefaultIfEmpty().Max());
        }

        public void MigrateTo(long version) {
            using (var connection = new SqlConnection(this.ConnectionString)) {
                connection.Open();
                var database = new SqlServerDatabase(connection);
                database.ExecuteNonQuery("IF OBJECT_ID('SchemaInfo') IS NULL CREATE TABLE SchemaInfo (Version BIGINT PRIMARY KEY)");
                var applied = new List<long>();
                using (var reader = database.Command("SELECT Version FROM SchemaInfo").ExecuteReader()) {
                    while (reader.Read()) {
                        applied.Add(reader.GetInt64(0));
                    }
                }
                var current = applied.DefaultIfEmpty().Max();
                foreach (var v in this.Migrations.Keys.Where(v => v > current && v <= version).OrderBy(v => v)) {
                    this.Run(database, v, true, "INSERT INTO SchemaInfo (Version) VALUES (@Version)");
                }
                foreach (var v in applied.Where(v => v > version).OrderByDescending(v => v)) {
                    this.Run(database, v, false, "DELETE FROM SchemaInfo WHERE Version = @Version");
                }
            }
        }

        private void Run(SqlServerDatabase database, long version, bool up, string record) {
            var migration = (Migration)Activator.CreateInstance(this.Migrations[version]);
            migration.Database = database;
            if (up) {
                migration.Up();
            } else {
                migration.Down();
            }
            database.Command(record, new SqlParameter("@Version", version)).ExecuteNonQuery();
        }
    }

    public class SqlServerDatabase {
        private static readonly Dictionary<DbType, string> Types = new Dictionary<DbType, string> {
            { DbType.Int64, "BIGINT" }, { DbType.String, "NVARCHAR({0})" }, { DbType.Date, "DATE" }
        };
        private static readonly Dictionary<ColumnProperty, string> Properties = new Dictionary<ColumnProperty, string> {
            { ColumnProperty.PrimaryKeyWithIdentity, " IDENTITY PRIMARY KEY" }, { ColumnProperty.Unique, " UNIQUE" },
            { ColumnProperty.Indexed, "" }, { ColumnProperty.NotNull, " NOT NULL" }
        };

        public SqlServerDatabase(SqlConnection connection) {
            this.Connection = connection;
        }

        private SqlConnection Connection { get; set; }

        public SqlCommand Command(string sql, params SqlParameter[] parameters) {
            var command = new SqlCommand(sql, this.Connection);
            command.Parameters.AddRange(parameters);
            return command;
        }

        public object ExecuteScalar(string sql) {
            return this.Command(sql).ExecuteScalar();
        }

        public int ExecuteNonQuery(string sql) {
            return this.Command(sql).ExecuteNonQuery();
        }

        public void AddTable(string name, params Column[] columns) {
            this.ExecuteNonQuery("CREATE TABLE " + name + " (" + string.Join(", ", columns.Select(c =>
                c.Name + " " + string.Format(Types[c.Type], c.Size) + Properties[c.Property])) + ")");
            foreach (var c in columns.Where(c => c.Property == ColumnProperty.Indexed)) {
                this.ExecuteNonQuery("CREATE INDEX IX_" + name + "_" + c.Name + " ON " + name + " (" + c.Name + ")");
            }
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

        public long Version { get; private set; }
    }

    public abstract class Migration {
        public SqlServerDatabase Database { get; set; }

        public abstract void Up();

        public abstract void Down();
    }

    public enum ColumnProperty {
        PrimaryKeyWithIdentity, Unique, Indexed, NotNull
    }

    public class Column {
        public Column(string name, DbType type, ColumnProperty property) : this(name, type, 0, property) {}

        public Column(string name, DbType type, int size, ColumnProperty property) {
            this.Name = name;
            this.Type = type;
            this.Size = size;
            this.Property = property;
        }

        public string Name { get; private set; }
        public DbType Type { get; private set; }
        public int Size { get; private set; }
        public ColumnProperty Property { get; private set; }
    }
}
