<%@ Page Language="C#" Inherits="ODContainment.WebForm1" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>WebForm1</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
