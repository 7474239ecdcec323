<%@ Page Language="C#" %>
<%@ Register Assembly="LiveHelp" Namespace="LiveHelp" TagPrefix="lh" %>
<html>
<head runat="server"><title>ParseMode File and Directory</title></head>
<body>
    <form runat="server">
        <lh:LiveHelper runat="server" HelpId="innerTest" ParseMode="File" HelpHtmlPath="~/help/admin/import.htm" />
        <lh:LiveHelper runat="server" HelpId="helpInAnotherFile" ParseMode="Directory" />
    </form>
</body>
</html>
