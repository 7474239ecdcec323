/*
 * An ASP.NET control that renders a link plus a hidden block holding the one help section chosen
 * by HelpId. Sections come from a dictionary that HelpParser builds from files under HelpHtmlPath.
 * That dictionary is kept in the application cache under a key built from the parse settings, so
 * files are parsed once per settings combination until the entry is evicted. OnPreRender adds the
 * embedded ibox script and stylesheet, and Render then reads Help twice to write the title, the
 * content and the page link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace LiveHelp
{
    public class LiveHelper : Control
    {
        string helpId;
        string helpHtmlPath = "~/help/";
        ParseMode parseMode = ParseMode.DirectoryAndDescendants;
        string helpUrlFormat = "{0}";
        string fileFilter = "*.htm";
        string text = "Help";

        [Category("Data"),
        Description("This specifies which help will be shown.")]
        public string HelpId
        {
            get { return helpId; }
            set { helpId = value; }
        }

        [Category("Data"), DefaultValue("Help")]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        [Category("HelpFiles"), DefaultValue(ParseMode.DirectoryAndDescendants),
         Description("Parse a file, Parse a directory, or Parse a directory and all its sub directories.")]
        public ParseMode ParseMode
        {
            get { return parseMode; }
            set { parseMode = value; }
        }

        [Category("HelpFiles"), DefaultValue("~/help/"),
        Description("The file or directory path where the help files are.")]
        public string HelpHtmlPath
        {
            get { return helpHtmlPath; }
            set { helpHtmlPath = value; }
        }

        [Category("HelpFiles"), DefaultValue("*.htm"),
        Description("When parsing files in directory, use this to filter files to parse.")]
        public string FileFilter
        {
            get { return fileFilter; }
            set { fileFilter = value; }
        }

        /// <summary>
        /// Throws ArgumentNullException when HelpId or HelpHtmlPath is empty, and
        /// KeyNotFoundException when no parsed heading has the id.
        /// </summary>
        public HelpPiece Help
        {
            get
            {
                if (string.IsNullOrEmpty(helpId) || string.IsNullOrEmpty(helpHtmlPath))
                    throw new ArgumentNullException("HelpId, HelpHtmlPath", "要使用LiveHelper,必须先设置这两个参数.");
                
                // The cache is shared by all pages, so controls with the same settings reuse one
                // dictionary.
                Dictionary<string, HelpPiece> result = Page.Cache[GetCacheKey()] as Dictionary<string, HelpPiece>;
                if (result == null)
                {
                    result = GetParsedResult();
                    Page.Cache[GetCacheKey()] = result;
                }
                return result[helpId];
            }
        }

        Dictionary<string, HelpPiece> GetParsedResult()
        {
            // MapPath turns a virtual path such as the default ~/help/ into a physical one; the
            // application's physical root is passed so page URLs come out relative to it.
            string realHelpHtmlPath = Page.Server.MapPath(helpHtmlPath);
            HelpParser parser;
            switch (parseMode)
            {
                case ParseMode.File:
                    parser = new HelpParser(realHelpHtmlPath, helpUrlFormat, Page.Request.PhysicalApplicationPath);
                    break;
                case ParseMode.Directory:
                    parser = new HelpParser(realHelpHtmlPath, fileFilter, false, helpUrlFormat, Page.Request.PhysicalApplicationPath);
                    break;
                default:
                    parser = new HelpParser(realHelpHtmlPath, fileFilter, true, helpUrlFormat, Page.Request.PhysicalApplicationPath);
                    break;
            }

            return parser.Parse();
        }

        /// <summary>
        /// HelpId is left out so one cached dictionary serves every id; with defaults the key is
        /// DirectoryAndDescendants:~/help/:*.htm:{0}.
        /// </summary>
        private string GetCacheKey()
        {
            return parseMode.ToString() + ":" + helpHtmlPath + ":" + fileFilter + ":" + helpUrlFormat;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientScriptManager csm = Page.ClientScript;
            csm.RegisterClientScriptResource(this.GetType(), "LiveHelp.ibox.js");

            // Page.Header is null unless the page has a server-side head element, so this step
            // needs one.
            HtmlLink css = new HtmlLink();
            css.Attributes.Add("type", "text/css");
            css.Attributes.Add("rel", "stylesheet");
            string csspath = csm.GetWebResourceUrl(this.GetType(), "LiveHelp.ibox.css");
            css.Attributes.Add("href", csspath);
            Page.Header.Controls.Add(css);
        }
        

        protected override void Render(HtmlTextWriter writer)
        {
            // The link's href targets the hidden div's id and carries rel="ibox", with the section
            // title as its title attribute.
            writer.Write(string.Format("<a href=\"#{0}\" rel=\"ibox\" title=\"{1}\">{2}</a>",
                ContentClientId(), Help.Title, text));
            // The div stays hidden and ends with a More... link to the section's source page URL.
            writer.Write(string.Format("<div id=\"{0}\" style=\"display:none\">{1}" +
                "<p style=\"text-align:right;\"><a href=\"{2}\">More...</a></p></div>",
                ContentClientId(), Help.Content, Help.PageUrl));
        }

        /// <summary>
        /// HelpId is used as is, so the element id is "help_" followed by the id.
        /// </summary>
        string ContentClientId()
        {
            return "help_" + HelpId;
        }

    }
}
