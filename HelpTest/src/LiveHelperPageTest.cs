/*
 * Integration tests that host the example site in a separate ASP.NET application domain through
 * ApplicationHost. StartSite copies the assemblies into the site's bin folder and obtains a
 * PageHost proxy. Tests then call Get to render pages and CachedTopics to read HttpRuntime.Cache
 * inside that domain. They compare rendered help markup with fixed strings, and compare the script
 * served through WebResource.axd with the embedded resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using NUnit.Framework;
using LiveHelp;

namespace HelpTest
{
    /// <summary>
    /// Runs the example's pages through ASP.NET in process; the test output folder holds them, with
    /// the help pages, as the site root.
    /// </summary>
    [TestFixture]
    public class LiveHelperPageTest
    {
        PageHost host;

        [OneTimeSetUp]
        public void StartSite()
        {
            string site = TestContext.CurrentContext.TestDirectory;
            // The hosted domain loads types from the site's bin folder. PageHost lives in
            // HelpTest.dll and the control lives in LiveHelp.dll, so both are copied, with
            // overwrite on so reruns succeed.
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            foreach (string dll in new[] { "LiveHelp.dll", "HelpTest.dll" })
                File.Copy(Path.Combine(site, dll), Path.Combine(site, "bin", dll), true);
            // The cast works because PageHost derives from MarshalByRefObject. The result is a
            // proxy whose calls run in the site's domain.
            host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", site);
        }

        [Test]
        public void PageRendersHelpAndServesPopupScript()
        {
            string page = host.Get("Default.aspx", "");

            StringAssert.Contains("<a href=\"#help_innerTest\" rel=\"ibox\" title=\"内部测试\">Help</a>" +
                "<div id=\"help_innerTest\" style=\"display:none\"><div>另一个测试(内部).</div>" +
                "<p style=\"text-align:right;\"><a href=\"/help/admin/import.htm\">More...</a></p></div>", page);
            StringAssert.Contains("title=\"Export\">How do I export?</a>", page);
            // Checks that the directory topics were cached under a key built from mode, virtual
            // path, filter and format. The expected count is 4; -1 would mean no dictionary is
            // cached under that key.
            Assert.AreEqual(4, host.CachedTopics("DirectoryAndDescendants:~/help/:*.htm:{0}"));

            // Captures the query string of the script tag. It is HTML-decoded later because
            // ampersands in the attribute are encoded.
            Match script = Regex.Match(page, "<script src=\"/WebResource.axd\\?([^\"]*)\"");
            Assert.IsTrue(script.Success, page);
            string expected;
            using (StreamReader reader = new StreamReader(typeof(LiveHelper).Assembly.GetManifestResourceStream("LiveHelp.ibox.js")))
            {
                expected = reader.ReadToEnd();
            }
            Assert.AreEqual(expected, host.Get("WebResource.axd", HttpUtility.HtmlDecode(script.Groups[1].Value)));
        }

        [Test]
        public void FileAndDirectoryModesRenderTheirTopics()
        {
            string page = host.Get("Modes.aspx", "");

            StringAssert.Contains("<div>另一个测试(内部).</div>", page);
            StringAssert.Contains("<a href=\"/help/export.htm\">More...</a>", page);
        }
    }

    /// <summary>
    /// Lives in the site's application domain and answers requests there.
    /// </summary>
    public class PageHost : MarshalByRefObject
    {
        /// <summary>
        /// The page path is relative to the application root and the query is passed without "?".
        /// The response body is written into the StringWriter and returned as text.
        /// </summary>
        public string Get(string page, string query)
        {
            StringWriter writer = new StringWriter();
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, writer));
            return writer.ToString();
        }

        public int CachedTopics(string cacheKey)
        {
            // The as cast yields null both for a missing entry and for one of another type, and
            // both are reported as -1.
            Dictionary<string, HelpPiece> topics = HttpRuntime.Cache[cacheKey] as Dictionary<string, HelpPiece>;
            return topics == null ? -1 : topics.Count;
        }
    }
}
