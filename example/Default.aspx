<%@ Page Language="C#" %>
<%@ Register Assembly="LiveHelp" Namespace="LiveHelp" TagPrefix="lh" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>LiveHelp example</title>
</head>
<body>
    <form runat="server">
        <p>Import your data. <lh:LiveHelper runat="server" HelpId="innerTest" /></p>
        <p>Export your records. <lh:LiveHelper runat="server" HelpId="helpInAnotherFile" Text="How do I export?" /></p>
    </form>
</body>
</html>
