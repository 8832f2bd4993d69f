/*
 * Runs either a schema migration or a single-threaded HTTP service that shortens and resolves
 * links. With a first argument of migrate, it migrates to the version given as the second
 * argument, or to the latest, and exits. Otherwise it listens on the configured Prefix and handles
 * requests one at a time. Serve stores a POSTed body under a random code and returns the full
 * short address, and for any other method it redirects from a code to its stored link. An
 * exception from Serve becomes a 500 response whose body is the exception message.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Zalrolio.Database;
using Zalrolio.ShortUrls.Models;

namespace Zalrolio {
    public static class Program {
        private const string CodeCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private static readonly Random Random = new Random();
        private static readonly string Prefix = ConfigurationManager.AppSettings["Prefix"];
        /// <summary>
        /// When the ValidDomains setting is absent this stays null, and the tests show that a
        /// validator without domains accepts any host.
        /// </summary>
        private static readonly LongUrlValidator Validator = new LongUrlValidator { ValidDomains = ConfigurationManager.AppSettings["ValidDomains"]?.Split(',') };

        public static void Main(string[] args) {
            if (args.FirstOrDefault() == "migrate") {
                var helper = new MigrationHelper(DatabaseProvider.SqlServer, ConfigurationManager.ConnectionStrings["DbConnectionString"].ConnectionString);
                if (args.Length > 1) {
                    // int.Parse throws on a non-numeric version, so the migration never starts.
                    helper.MigrateTo(int.Parse(args[1]));
                } else {
                    helper.MigrateToLatest();
                }
                return;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(Prefix);
            listener.Start();
            // GetContext blocks until a request arrives, so a slow request delays all later ones.
            while (true) {
                var context = listener.GetContext();
                string body;
                try {
                    body = Serve(context);
                } catch (Exception e) {
                    context.Response.StatusCode = 500;
                    body = e.Message;
                }
                // The body is sent, even when empty, and the response is closed in the same call,
                // so each branch above only needs to set the status.
                context.Response.Close(Encoding.UTF8.GetBytes(body), true);
            }
        }

        private static string Serve(HttpListenerContext context) {
            using (var db = new DbDataContext()) {
                if (context.Request.HttpMethod == "POST") {
                    var longUrl = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var error = Validator.Validate(longUrl);
                    if (error != null) {
                        context.Response.StatusCode = 400;
                        return error;
                    }
                    // Each of the six code characters is drawn from 62 letters and digits, which
                    // gives 62^6 possible codes.
                    var url = new Url { ShortUrl = new string(Enumerable.Range(0, 6).Select(i => CodeCharacters[Random.Next(CodeCharacters.Length)]).ToArray()), LongUrl = longUrl, DateCreated = DateTime.Now };
                    db.Urls.InsertOnSubmit(url);
                    db.SubmitChanges();
                    return Prefix + url.ShortUrl;
                }
                // Dropping the leading slash turns a path such as "/aB3xY9" into the code
                // "aB3xY9".
                var code = context.Request.Url.AbsolutePath.Substring(1);
                var found = db.Urls.FirstOrDefault(u => u.ShortUrl == code);
                // An unknown code gives a 404 with a null redirect location and an empty body.
                context.Response.StatusCode = found == null ? 404 : 302;
                context.Response.RedirectLocation = found?.LongUrl;
                return "";
            }
        }
    }
}
