/*
 * Reads HTML help files and turns each h2, h3 or h4 heading that has an id and is followed
 * directly by a div into a HelpPiece keyed by that id. The constructor fixes one of three modes,
 * and Parse dispatches on it. The directory modes run the per-file parser on each file matching
 * the filter and, in the descendant mode, recurse into subfolders, merging all results into one
 * dictionary. Each piece also gets a page URL built from its file's path below the root path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace LiveHelp
{
    public class HelpParser
    {
        string path;
        string filter;
        ParseMode parseMode;
        string urlFormat;
        string rootPath;

        /// <summary>
        /// Builds a parser for a directory; parseSubFolders selects whether subdirectories are
        /// walked too. rootPath must not be null, since its ending is checked.
        /// </summary>
        public HelpParser(string dirPath, string filter, bool parseSubFolders, string urlFormat, string rootPath)
        {
            path = dirPath;
            this.filter = filter;
            parseMode = parseSubFolders ? ParseMode.DirectoryAndDescendants : ParseMode.Directory;
            this.urlFormat = urlFormat;
            // The trailing separator is dropped so the path GetUrl cuts out keeps its leading
            // separator, e.g. "\help\a.htm" becomes "/help/a.htm".
            if (rootPath.EndsWith(@"\") || rootPath.EndsWith("/")) rootPath = rootPath.Substring(0, rootPath.Length - 1);
            this.rootPath = rootPath;
        }

        /// <summary>
        /// Builds a parser for a single file; filter stays null, which only the directory path
        /// would read.
        /// </summary>
        public HelpParser(string filePath, string urlFormat, string rootPath)
        {
            path = filePath;
            parseMode = ParseMode.File;
            this.urlFormat = urlFormat;
            if (rootPath.EndsWith(@"\") || rootPath.EndsWith("/")) rootPath = rootPath.Substring(0, rootPath.Length - 1);
            this.rootPath = rootPath;
        }

        public Dictionary<string, HelpPiece> Parse()
        {
            switch (parseMode)
            {
                case ParseMode.File:
                    return ParseFile();
                case ParseMode.Directory:
                    return ParseDirectory();
                default:
                    return ParseDirectory(true);
            }
        }
        Dictionary<string, HelpPiece> ParseDirectory(bool parseSubFolders)
        {
            return ParseDirectory(path, parseSubFolders);
        }
        /// <summary>
        /// Files in this directory are merged before subdirectories; because merging uses Add, an
        /// id found in two files throws ArgumentException instead of overwriting.
        /// </summary>
        Dictionary<string, HelpPiece> ParseDirectory(string path, bool parseSubFolders)
        {
            Dictionary<string, HelpPiece> result = new Dictionary<string, HelpPiece>();
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            
            // GetFiles(filter) returns only files directly in this directory; descending into
            // subfolders is done by the recursion below.
            foreach (FileInfo fileInfo in dirInfo.GetFiles(filter))
            {
                MergeDictionary<string, HelpPiece>(result, ParseFile(fileInfo.FullName));
            }

            if (parseSubFolders)
            {
                foreach (DirectoryInfo subDirInfo in dirInfo.GetDirectories())
                {
                    MergeDictionary<string, HelpPiece>(result, ParseDirectory(subDirInfo.FullName, parseSubFolders));
                }
            }

            return result; 
        }

        Dictionary<string, HelpPiece> ParseDirectory()
        {
            return ParseDirectory(false);
        }

        Dictionary<string, HelpPiece> ParseFile()
        {
            return ParseFile(path);
        }

        /// <summary>
        /// Reads the whole file, then for each qualifying heading looks for the content block that
        /// starts right after it.
        /// </summary>
        Dictionary<string, HelpPiece> ParseFile(string path)
        {
            // Matches an h2, h3 or h4 start tag with whitespace after the tag name and an id in
            // double quotes, then heading text containing no '<', closed by the same tag through
            // the back-reference; leading whitespace is kept out of Title.
            Regex titleRegex = new Regex(@"<(?'Tag'h[234])
    \s[^>]*
    id=""(?'Id'[^""]*)""
    [^>]*>
        \s*(?'Title'[^<]*)\s*
</\k'Tag'>", RegexOptions.IgnorePatternWhitespace);
            // Anchored at the start of the text after the heading, so only whitespace may sit
            // between the heading and the div. Open is a balancing group: each inner <div> pushes
            // a capture and each </div> pops one, and the conditional fails while captures remain,
            // so the final </div> can match only once every inner div has been closed.
            Regex contentRegex = new Regex(@"^\s*<div[^>]*>                 #最外层的<div>
  (
    (
      (?'Open'<div[^>]*>)  #碰到了<div>，在黑板上写一个Open
      .*?                  #匹配<div>后面的内容
    )*
    (
      (?'-Open'</div>)     #碰到了</div>，擦掉一个Open
      .*?                  #匹配</div>后面不是括号的内容
    )*
    .*?                    #最外层的<div></div>间的其它内容
  )*
  (?(Open)(?!))            #在遇到最外层的</div>前面，判断黑板上还有没有没擦掉的Open；如果还有，则匹配失败
</div>                     #最外层的</div>", RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

            string html;
            using (StreamReader sr = new StreamReader(path))
            {
                html = sr.ReadToEnd();
            }

            Dictionary<string, HelpPiece> result = new Dictionary<string, HelpPiece>();
            // The guard means GetUrl is computed only for files that have at least one heading.
            if (titleRegex.IsMatch(html))
            {
                // GetUrl returns null for a file outside the root path, so PageUrl can be null.
                string pageUrl = GetUrl(path);
                foreach (Match title in titleRegex.Matches(html))
                {
                    // The content search starts just past the heading's closing tag; the stored
                    // content includes the outer div tags.
                    string behindTitle = html.Substring(title.Index + title.Length);
                    Match content = contentRegex.Match(behindTitle);
                    if (content.Success)
                    {
                        HelpPiece help = new HelpPiece();
                        help.Id = title.Groups["Id"].Value;
                        help.Title = title.Groups["Title"].Value;
                        help.Content = content.Value;
                        help.PageUrl = pageUrl;
                        // Two headings with the same id in one file make Add throw
                        // ArgumentException.
                        result.Add(help.Id, help);
                    }
                    else
                    {
                        // A heading without a following div is skipped; later headings are still read.
                        continue;
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// The prefix test ignores case; backslashes become forward slashes before the remainder
        /// fills {0} in urlFormat, so with the "{0}" format the URL is just the relative path.
        /// </summary>
        string GetUrl(string fullPath)
        {
            if (fullPath.StartsWith(rootPath, StringComparison.InvariantCultureIgnoreCase))
            {
                string nonRootPath = fullPath.Substring(rootPath.Length);
                return string.Format(urlFormat, nonRootPath.Replace(@"\", "/"));
            }
            return null;
        }

        /// <summary>
        /// Copies each entry of dictionary into result with Add, so a key already in result throws
        /// ArgumentException, and entries copied before it stay in result.
        /// </summary>
        public static void MergeDictionary<TKey, TVal>(Dictionary<TKey,TVal> result, Dictionary<TKey, TVal> dictionary)
        {
            foreach (TKey key in dictionary.Keys)
            {
                result.Add(key, dictionary[key]);
            }
        }
    }

}
