/*
 * Migration 1 creates the Url table, which pairs short codes with long URLs and a creation date;
 * rolling back drops the table.
 */
using System.Data;
using Migrator.Framework;

namespace Zalrolio.ShortUrls.Database
{
    [Migration(1)]
    public class Url_Create : Migration
    {
        public override void Up()
        {
            // ShortUrl gets no explicit collation here, so it uses the database default until
            // migration 2 makes it case-sensitive.
            this.Database.AddTable("Url", new Column("Id", DbType.Int64, ColumnProperty.PrimaryKeyWithIdentity),
                                   new Column("ShortUrl", DbType.String, 50, ColumnProperty.Unique),
                                   new Column("LongUrl", DbType.String, 2048, ColumnProperty.Indexed)
                                   ,new Column("DateCreated", DbType.Date, ColumnProperty.NotNull)
                    );
        }

        public override void Down()
        {
            this.Database.RemoveTable("Url");
        }
    }
}
