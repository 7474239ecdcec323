/*
 * Tests for HelpParser on real files. Each test gets a fresh temporary folder containing help/sub,
 * writes wrapped HTML pages into it through Write, then builds a HelpParser over either one file
 * or a directory. The parser also takes a URL format and the site root. Each test calls Parse and
 * checks the returned dictionary, which is keyed by heading id. SetUp creates the folder and
 * TearDown removes it with everything written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using LiveHelp;

namespace HelpTest
{
    /// <summary>
    /// The parser's rules, on help pages that each test writes into a temporary site folder.
    /// </summary>
    [TestFixture]
    public class HelpParserRulesTest
    {
        string root;

        [SetUp]
        public void SetUp()
        {
            // The "N" format gives 32 hex digits without hyphens, so every test gets its own
            // folder and parallel or repeated runs never share files.
            root = Path.Combine(Path.GetTempPath(), "HelpParserRulesTest" + Guid.NewGuid().ToString("N"));
            // Creating help/sub also creates the root and help folders, so Write can place pages
            // in either without making directories.
            Directory.CreateDirectory(Path.Combine(root, "help", "sub"));
        }

        [TearDown]
        public void TearDown()
        {
            // The recursive flag deletes the written pages too; without it Delete throws on a
            // non-empty folder.
            Directory.Delete(root, true);
        }

        [Test]
        public void ParseFileKeepsNestedDivsAndSkipsHeadingWithoutDiv()
        {
            // The outer heading's div contains nested divs, so its content must end at the
            // matching close tag, not the first one, and must exclude the following "next" div.
            // The noDiv heading is followed by a p and is expected to produce no key.
            string file = Write("help/a.htm",
                "<h2 id=\"outer\">Outer</h2><div>one<div>two<div>three</div></div>four</div><div>next</div>\n" +
                "<h3 id=\"noDiv\">No div</h3><p>text</p>\n" +
                "<h3 id=\"later\">Later</h3><div>later</div>");

            Dictionary<string, HelpPiece> helpPieces = new HelpParser(file, "{0}", root).Parse();

            CollectionAssert.AreEquivalent(new[] { "outer", "later" }, helpPieces.Keys);
            Assert.AreEqual("<div>later</div>", helpPieces["later"].Content);
            Assert.AreEqual("<div>one<div>two<div>three</div></div>four</div>", helpPieces["outer"].Content);
        }

        [Test]
        public void DirectoryReadsSubfoldersOnlyWhenAskedAndAppliesFilter()
        {
            Write("help/a.htm", "<h2 id=\"a\">A</h2><div>a</div>");
            Write("help/c.txt", "<h2 id=\"c\">C</h2><div>c</div>");
            Write("help/sub/b.htm", "<h2 id=\"b\">B</h2><div>b</div>");
            string dir = Path.Combine(root, "help");

            // The same folder is parsed twice, differing only in the recursion flag. c.txt is
            // excluded by the *.htm filter in both cases, and sub/b.htm appears only in the
            // recursive parse.
            Dictionary<string, HelpPiece> flat = new HelpParser(dir, "*.htm", false, "{0}", root).Parse();
            Dictionary<string, HelpPiece> deep = new HelpParser(dir, "*.htm", true, "{0}", root).Parse();

            CollectionAssert.AreEquivalent(new[] { "a" }, flat.Keys);
            CollectionAssert.AreEquivalent(new[] { "a", "b" }, deep.Keys);
            // PageUrl is the file's path relative to the root, with forward slashes, substituted
            // into "{0}".
            Assert.AreEqual("/help/sub/b.htm", deep["b"].PageUrl);
        }

        [Test]
        public void TopicIdRepeatedAcrossFilesThrows()
        {
            Write("help/a.htm", "<h2 id=\"same\">A</h2><div>a</div>");
            Write("help/sub/b.htm", "<h2 id=\"same\">B</h2><div>b</div>");

            HelpParser parser = new HelpParser(Path.Combine(root, "help"), "*.htm", true, "{0}", root);

            // Both ids are "same", one in help and one in help/sub, so only the recursive parse
            // sees the clash and throws.
            Assert.Throws<ArgumentException>(() => parser.Parse());
        }

        [Test]
        public void PageUrlFollowsFormatAndIsNullOutsideRoot()
        {
            string file = Write("help/a.htm", "<h2 id=\"a\">A</h2><div>a</div>");

            // With a trailing slash on the root, the relative path still yields "/help/a.htm", so
            // "/site{0}?v=1" becomes "/site/help/a.htm?v=1". The "other" root does not contain the
            // file, so the topic is still parsed but gets no URL.
            HelpPiece inside = new HelpParser(file, "/site{0}?v=1", root + "/").Parse()["a"];
            HelpPiece outside = new HelpParser(file, "{0}", Path.Combine(root, "other")).Parse()["a"];

            Assert.AreEqual("/site/help/a.htm?v=1", inside.PageUrl);
            Assert.IsNull(outside.PageUrl);
        }

        /// <summary>
        /// Wraps the body in html and body tags and returns the full path. The target folder of
        /// relPath must already exist, which limits it to help or help/sub.
        /// </summary>
        string Write(string relPath, string body)
        {
            string path = Path.Combine(root, relPath);
            File.WriteAllText(path, "<html><body>\n" + body + "\n</body></html>");
            return path;
        }
    }
}
