/*
 * Validate returns null when a URL is acceptable, otherwise an error message.
 */
using System;

namespace Zalrolio.ShortUrls.Models
{
	public class LongUrlValidator
	{
		public string [] ValidDomains { get; set; }
		
		internal string Validate(string longUrl)
		{
			try
			{
				Uri uri = new System.Uri(longUrl);
				
				// With no domain list configured, any URL that parses passes.
				if (ValidDomains == null)
					return null;
				
				foreach(string d in ValidDomains)
				{
					// Trimmed, case-insensitive match, so " Example.com" accepts host
					// "example.com".
					if (string.Compare(d.Trim (), uri.Host, true) == 0)
						return null;
				}
				
				return "Sorry, we don't shorten urls for this domain";
			}
			catch(FormatException)
			{
				return "The url entered is not valid";
			}
		}
	}
}
