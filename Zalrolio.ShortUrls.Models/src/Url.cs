/*
 * Maps one stored short link to a LINQ to SQL table row, whose key the database assigns on insert.
 */
using System;
using System.Data.Linq.Mapping;

namespace Zalrolio.ShortUrls.Models
{
	[Table]
	public class Url
	{
		[Column(IsPrimaryKey=true, IsDbGenerated=true)]
		public long Id { get; set; }

		[Column]
		public string ShortUrl { get; set; }

		[Column]
		public string LongUrl { get; set; }

		[Column]
		public DateTime DateCreated { get; set; }
	}
}
