/*
 * Migration 2 makes ShortUrl case-sensitive: it drops the column's constraint, changes the
 * column's collation, then restores uniqueness.
 */
using Migrator.Framework;

namespace Zalrolio.ShortUrls.Database {
    [Migration(2)]
    public class Url_CaseSensitive : Migration {
        public override void Up() {
            // The constraint's name was generated, so it is read from the schema views.
            var constraintName = (string)this.Database.ExecuteScalar("SELECT        CONSTRAINT_NAME\r\nFROM            INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE\r\nWHERE        (TABLE_NAME = 'Url') AND (COLUMN_NAME = 'ShortUrl')");
            this.Database.RemoveConstraint("Url", constraintName);
            this.Database.ExecuteNonQuery(@"
          ALTER TABLE Url 
ALTER COLUMN ShortUrl NVARCHAR(50) COLLATE Latin1_General_CS_AS NULL
	");
            // Under the CS collation, "abc" and "ABC" now count as distinct values.
            this.Database.AddUniqueConstraint("ShortUrl_Unique", "Url", new[] { "ShortUrl" });
        }

        public override void Down() {}
    }
}
