using Xunit;
using Zalrolio.ShortUrls.Models;

namespace Zalrolio.Tests {
    public class LongUrlValidatorTests {
        [Fact]
        public void ValidateAcceptsListedDomainsOnly() {
            var validator = new LongUrlValidator { ValidDomains = new[] { "example.org", " Example.com " } };
            Assert.Null(validator.Validate("http://EXAMPLE.com/page"));
            Assert.Equal("Sorry, we don't shorten urls for this domain", validator.Validate("http://www.example.com/"));
            Assert.Equal("The url entered is not valid", validator.Validate("example.com/page"));
            Assert.Null(new LongUrlValidator().Validate("http://anywhere.net/"));
        }
    }
}
