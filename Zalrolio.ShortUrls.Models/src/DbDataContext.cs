/*
 * Gives LINQ to SQL access to the Urls table, mapped from attributes on Url. Every constructor
 * without its own mapping source shares one static mapping source.
 */
using System.Data.Linq.Mapping;

namespace Zalrolio.ShortUrls.Models
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="Db")]
	public class DbDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		/// <summary>
		/// Reads the "DbConnectionString" entry from the application configuration. If that entry
		/// is absent, this throws before the context is built.
		/// </summary>
		public DbDataContext() : 
				base(System.Configuration.ConfigurationManager.ConnectionStrings["DbConnectionString"].ConnectionString, mappingSource)
		{
		}
		
		public DbDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public DbDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public DbDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public DbDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<Url> Urls
		{
			get
			{
				return this.GetTable<Url>();
			}
		}
	}

}
