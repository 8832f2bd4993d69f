/*
 * Checks that only listed domains are shortened, first by calling LongUrlValidator directly and
 * then through a running service process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;
using Zalrolio.ShortUrls.Models;

namespace Zalrolio.Tests {
    public class ZalrolioTests {
        [Fact]
        public void ValidateAcceptsListedDomainsOnly() {
            // The asserts below show that listed names match after trimming and ignoring case,
            // that a subdomain such as www does not match, and that a string without a scheme is
            // rejected as invalid.
            var validator = new LongUrlValidator { ValidDomains = new[] { "example.org", " Example.com " } };
            Assert.Null(validator.Validate("http://EXAMPLE.com/page"));
            Assert.Equal("Sorry, we don't shorten urls for this domain", validator.Validate("http://www.example.com/"));
            Assert.Equal("The url entered is not valid", validator.Validate("example.com/page"));
            Assert.Null(new LongUrlValidator().Validate("http://anywhere.net/"));
        }

        [Fact]
        public void ServiceRefusesUnlistedDomain() {
            var service = Process.Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Zalrolio.exe") + "\"");
            try {
                WebException refused = null;
                // Until the listener is up, the upload fails with no response, so this retries
                // every 100 ms for about ten seconds. A successful upload fails the test at once.
                for (var i = 0; i < 100 && refused?.Response == null; i++) {
                    Thread.Sleep(100);
                    refused = Assert.Throws<WebException>(() => new WebClient().UploadString("http://localhost:8080/", "http://example.net/"));
                }
                var response = (HttpWebResponse)refused.Response;
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Equal("Sorry, we don't shorten urls for this domain", new StreamReader(response.GetResponseStream()).ReadToEnd());
            } finally {
                // The service is killed in finally so that it doesn't keep the port after a
                // failing test.
                service.Kill();
            }
        }
    }
}
