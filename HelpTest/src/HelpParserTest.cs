/*
 * Tests HelpParser against the HTML help files under the process's current directory. One test
 * parses a single file and one parses a whole directory, and each checks how many pieces come back
 * and the fields of one piece looked up by its id.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using LiveHelp;
using System.IO;

namespace HelpTest
{
    [TestFixture]
    public class HelpParserTest
    {

        /// <summary>
        /// 测试解析单个文件
        /// </summary>
        [Test]
        public void ParseFileTest()
        {
            string relFile = "help\\admin\\import.htm";
            // The file is passed as an absolute path built by GetFullPath, while
            // ParseDirectoryTest passes a relative directory name.
            HelpParser parser = new HelpParser(GetFullPath(relFile), "{0}", GetAppRootPath());
            Dictionary<string, HelpPiece> helpPieces = parser.Parse();

            Assert.AreEqual(3, helpPieces.Count);

            //具有标记名的
            LiveHelp.HelpPiece question = helpPieces["innerTest"];
            Assert.AreEqual("innerTest", question.Id);
            Assert.AreEqual("<div>另一个测试(内部).</div>", question.Content);
            // PageUrl uses forward slashes and a leading slash, though the input path uses
            // backslashes.
            Assert.AreEqual("/help/admin/import.htm", question.PageUrl);
            Assert.AreEqual("内部测试", question.Title);
        }

        /// <summary>
        /// 测试处理全目录
        /// </summary>
        [Test]
        public void ParseDirectoryTest()
        {
            string relDir = "help";
            HelpParser parser = new HelpParser(relDir, "*.htm",true, "{0}", GetAppRootPath());
            Dictionary<string, HelpPiece> helpPieces = parser.Parse();

            Assert.AreEqual(4, helpPieces.Count);

            //具有标记名的
            LiveHelp.HelpPiece question = helpPieces["helpInAnotherFile"];
            Assert.AreEqual("helpInAnotherFile", question.Id);
        }

        string GetAppRootPath()
        {
            // Both tests resolve paths from the working directory, so they only find the help
            // files when it holds the help folder.
            return Directory.GetCurrentDirectory();

        }
        string GetFullPath(string relPath)
        {
            string full = GetAppRootPath();
            // The separator is added only when missing, so "C:\app" and "C:\app\" both yield
            // "C:\app\help\admin\import.htm".
            if (!full.EndsWith("\\"))
                full += "\\";
            full += relPath;
            return full;
        }

    }
}
