<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="System.Reflection" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebPartPages" %>
<%@ Import Namespace="GalvoRix" %>
<script runat="server">
    // SharePoint's part and no more: a small site, the web part with the settings the host keeps
    // (Application state), and its tool parts in a tool pane with an Apply button.
    RalvaLia part;
    ToolPane pane;

    static SPList List(string title, string[] fields, params string[] items)
    {
        SPList list = new SPList { Title = title };
        SPView all = new SPView { Title = "All Items" }, first = new SPView { Title = "First two, only " + fields[0], Query = rows => rows.Take(2) };
        foreach (string field in fields)
        {
            SPField spField = new SPField { Title = field, InternalName = field.Replace(" ", "_x0020_") };
            list.Fields.Add(spField);
            all.ViewFields.Add(spField.InternalName);
        }
        first.ViewFields.Add(fields[0]);
        list.Views.Add(all);
        list.Views.Add(first);
        foreach (string values in items)
        {
            SPListItem item = new SPListItem();
            string[] value = values.Split('|');
            for (int i = 0; i < fields.Length; i++) item[fields[i]] = value[i];
            list.Items.Add(item);
        }
        return list;
    }

    static IEnumerable<PropertyInfo> Stored()
    {
        foreach (PropertyInfo property in typeof(RalvaLia).GetProperties())
        {
            WebPartStorageAttribute storage = (WebPartStorageAttribute)Attribute.GetCustomAttribute(property, typeof(WebPartStorageAttribute));
            if (storage != null && storage.Storage != Storage.None) yield return property;
        }
    }

    protected void Page_Init(object sender, EventArgs e)
    {
        SPWeb web = new SPWeb();
        web.Lists.Add(List("Announcements", new[] { "Title", "Body" },
            "Office closed|The office is closed on Friday.", "New starters|Welcome to Ann & Bob <the new team>."));
        web.Lists.Add(List("Tasks", new[] { "Title", "Due Date", "Status" },
            "Write report|2026-12-18|Open", "Book room|2026-12-15|Done", "Plan party|2026-12-20|Open"));
        SPContext.Current = new SPContext { Web = web };
        part = new RalvaLia { ID = "ActiveScroll" };
        foreach (PropertyInfo property in Stored())
        {
            if (Application[property.Name] != null) property.SetValue(part, Application[property.Name], null);
        }
        Zone.Controls.Add(part);
        pane = new ToolPane { SelectedWebPart = part };
        foreach (ToolPart tool in part.GetToolParts())
        {
            tool.GroupingText = tool.Title;
            pane.Controls.Add(tool);
        }
        Tools.Controls.Add(pane);
    }

    // Mono indents a text area's text like its tag, and each Apply would keep the indent: no indent.
    protected override HtmlTextWriter CreateHtmlTextWriter(TextWriter writer)
    {
        return new HtmlTextWriter(writer, "");
    }

    protected void Apply_Click(object sender, EventArgs e)
    {
        foreach (ToolPart tool in pane.Controls) tool.ApplyChanges();
        foreach (PropertyInfo property in Stored()) Application[property.Name] = property.GetValue(part, null);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Active Scroll web part</title></head>
<body>
    <form runat="server">
        <table width="100%"><tr>
            <td valign="top"><asp:PlaceHolder ID="Zone" runat="server" /></td>
            <td valign="top" width="320"><asp:PlaceHolder ID="Tools" runat="server" />
                <asp:Button ID="Apply" runat="server" Text="Apply" OnClick="Apply_Click" /></td>
        </tr></table>
    </form>
</body>
</html>
