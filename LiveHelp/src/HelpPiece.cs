/*
 * Holds one parsed help section: the heading id used as its key, the heading text, the raw HTML of
 * the div that follows, and the URL of its page.
 */
namespace LiveHelp
{
    public class HelpPiece
    {
        private string id;
        private string title;
        private string content;
        private string pageUrl;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public string PageUrl
        {
            get { return pageUrl; }
            set { pageUrl = value; }
        }
        public string Content
        {
            get { return content; }
            set { content = value; }
        }
    }
}
