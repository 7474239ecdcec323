using System.Web.UI;

// LiveHelper registers these two; WebResource.axd serves them from this assembly.
[assembly: WebResource("LiveHelp.ibox.js", "text/javascript")]
[assembly: WebResource("LiveHelp.ibox.css", "text/css")]
