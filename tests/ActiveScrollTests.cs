/*
 * Tests a scrolling web part with xUnit: its rendering, its tool part's form, the form's apply
 * step and its error output. Form builds a site, a tool pane and a page around the part as
 * SharePoint would. The site sits in the static SPContext.Current, which Form resets on each call.
 * Output goes through Render, and list choices are compared as strings via Values.
 */
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalvoRix;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using Xunit;

public class ActiveScrollTests
{
    // Behind the licence check: the web part's own rendering steps, called directly.
    class Behind : RalvaLia
    {
        /// <summary>
        /// Calls the part's chunk printing and script steps directly, past the licence check, then
        /// renders the result.
        /// </summary>
        public string Show(string text)
        {
            PrintChunks(text);
            AddJavaScript();
            return ActiveScrollTests.Render(this);
        }
    }

    static string Render(Control control)
    {
        StringWriter text = new StringWriter();
        control.RenderControl(new HtmlTextWriter(text));
        return text.ToString();
    }

    static string[] Values(ListControl list)
    {
        // A selected item gets a leading star, so a checked SPList reads "*SPList".
        return list.Items.Cast<ListItem>().Select(i => (i.Selected ? "*" : "") + i.Value).ToArray();
    }

    // The site that SharePoint would hand in, and the tool part in its tool pane, as SharePoint holds it.
    static ToolPart Form(RalvaLia part, bool site = true)
    {
        // Cleared first so a site left by an earlier test cannot leak in; with site false it stays
        // null.
        SPContext.Current = null;
        if (site)
        {
            SPWeb web = new SPWeb();
            // Each list gets two views, "All Items" and its name plus " View", e.g. "Tasks View".
            foreach (string name in new[] { "News", "Tasks" })
            {
                SPList list = new SPList { Title = name };
                list.Views.Add(new SPView { Title = "All Items" });
                list.Views.Add(new SPView { Title = name + " View" });
                web.Lists.Add(list);
            }
            SPContext.Current = new SPContext { Web = web };
        }
        ToolPane pane = new ToolPane { SelectedWebPart = part };
        // Index 0 is SharePoint's own tool part and index 1 is this part's form, as the tool-part
        // test asserts.
        ToolPart tool = part.GetToolParts()[1];
        pane.Controls.Add(tool);
        new Page { EnableEventValidation = false }.Controls.Add(pane);
        // Called only for its side effect: the lookup makes the tool part create its child
        // controls now.
        tool.FindControl("ctlDataSource");
        return tool;
    }

    [Fact]
    public void PageShowsTheLicenceRefusal()
    {
        RalvaLia part = new RalvaLia { ID = "Scroll", StaticText = "text", SPListName = "" };
        new Page().Controls.Add(part);
        // As in Form, the lookup only forces the child controls to be built before rendering.
        part.FindControl("none");
        // ValidateKey returns false, so the output holds the refusal notice and no section div.
        string html = Render(part);
        Assert.Contains("Unable to render the web part.", html);
        Assert.Contains("<strong><u>Your trial license has expired.</u>", html);
        Assert.DoesNotContain("Scroll_Div_0", html);
    }

    [Fact]
    public void StaticTextScrollsNonBlankSectionsInASizedBox()
    {
        Behind part = new Behind { ID = "S", ViewerWidth = 300, DelayWithinRecord = 5, DelayBetweenRecords = 2000 };
        // The text splits at each --SECTION-- into three pieces. The blank middle piece is
        // dropped, so only S_Div_0 and S_Div_1 appear. A DelayWithinRecord of 5 is written as 100,
        // while 2000 passes unchanged, and with no height set the style holds only the width.
        string html = part.Show("<b>one</b>--SECTION--  --SECTION--two");
        Assert.Contains("<div id='S_Outer' style='overflow: hidden; width: 300px; '>", html);
        Assert.Matches("<div id='S_Div_0' style='position: relative;'>\\s*<b>one</b>\\s*</div>", html);
        Assert.Matches("<div id='S_Div_1' style='position: relative;'>\\s*two\\s*</div>", html);
        Assert.DoesNotContain("S_Div_2", html);
        Assert.Contains("var id = 'S';", html);
        Assert.Contains("var DelayWithinRecord = 100;", html);
        Assert.Contains("var DelayBetweenRecords = 2000;", html);
    }

    [Fact]
    public void ToolPartsAreSharePointsAndTheOwn()
    {
        ToolPart[] parts = new RalvaLia().GetToolParts();
        Assert.Equal(2, parts.Length);
        Assert.IsType<WebPartToolPart>(parts[0]);
        Assert.Equal("GalvoRix.com Active Scroll Web Part", parts[1].Title);
    }

    [Fact]
    public void FormShowsTheCurrentSettings()
    {
        RalvaLia part = new RalvaLia
        {
            DataSource = RalvaLia.DataSourceEnum.SPList, ViewerWidth = 300, ViewerHeight = 0, DelayBetweenRecords = 2000,
            DelayWithinRecord = 40, ShowUserControls = true, SPListName = "Tasks", SPListView = "Tasks View", StaticText = "a--SECTION--b"
        };
        ToolPart tool = Form(part);
        // Each setting given above should come back as the form's initial value, including the
        // checked list and view.
        Assert.Equal(new[] { "StaticText", "*SPList" }, Values((ListControl)tool.FindControl("ctlDataSource")));
        Assert.Equal(new[] { "300", "0", "2000", "40", "a--SECTION--b" },
            new[] { "ctlViewerWidth", "ctlViewerHeight", "ctlDelayBetweenRecords", "ctlDelayWithinRecord", "ctlStaticText" }
                .Select(id => ((TextBox)tool.FindControl(id)).Text));
        Assert.True(((CheckBox)tool.FindControl("ctlShowUserControls")).Checked);
        Assert.Equal(new[] { "News", "*Tasks" }, Values((ListControl)tool.FindControl("ctlSPListName")));
        Assert.Equal(new[] { "All Items", "*Tasks View" }, Values((ListControl)tool.FindControl("ctlSPListView")));
        string html = Render(tool);
        Assert.Matches("<div id='ctlStaticText_Div'>Text:<br />\\s*<textarea[^>]*id=\"ctlStaticText\"", html);
        Assert.Contains("OnClickDataSource('SPList');", html);
    }

    [Fact]
    public void ChoosingAListRefillsItsViews()
    {
        ToolPart tool = Form(new RalvaLia { SPListName = "Tasks", SPListView = "All Items" });
        ListBox lists = (ListBox)tool.FindControl("ctlSPListName");
        // Selecting News and raising the change event, as a postback would, refills the view list
        // with News's views, with "All Items" checked.
        lists.SelectedValue = "News";
        ((IPostBackDataHandler)lists).RaisePostDataChangedEvent();
        Assert.Equal(new[] { "*All Items", "News View" }, Values((ListControl)tool.FindControl("ctlSPListView")));
    }

    [Fact]
    public void ApplyPutsTheFormIntoTheProperties()
    {
        RalvaLia part = new RalvaLia { ViewerWidth = 300, SPListName = "Tasks" };
        ToolPart tool = Form(part);
        ((TextBox)tool.FindControl("ctlViewerWidth")).Text = "wide";
        ((TextBox)tool.FindControl("ctlViewerHeight")).Text = "120";
        ((TextBox)tool.FindControl("ctlDelayWithinRecord")).Text = "50";
        ((TextBox)tool.FindControl("ctlDelayBetweenRecords")).Text = "3000";
        ((TextBox)tool.FindControl("ctlStaticText")).Text = "one--SECTION--two";
        ((CheckBox)tool.FindControl("ctlShowUserControls")).Checked = true;
        ((ListControl)tool.FindControl("ctlDataSource")).SelectedValue = "SPList";
        ((ListControl)tool.FindControl("ctlSPListName")).SelectedValue = "News";
        ((ListControl)tool.FindControl("ctlSPListView")).SelectedValue = "Tasks View";
        // "wide" cannot be parsed, so ViewerWidth ends at 0 rather than keeping 300. The delays
        // come back as longs, and "Tasks View" is stored as posted even though the list is now
        // News.
        tool.ApplyChanges();
        Assert.Equal(new object[] { 0, 120, 50L, 3000L, "one--SECTION--two", true, RalvaLia.DataSourceEnum.SPList, "News", "Tasks View" },
            new object[] { part.ViewerWidth, part.ViewerHeight, part.DelayWithinRecord, part.DelayBetweenRecords, part.StaticText,
                part.ShowUserControls, part.DataSource, part.SPListName, part.SPListView });
    }

    [Fact]
    public void FormPrintsAnErrorWhileBuildingIt()
    {
        // Without a site the list picker fails while being built, and its exception message is
        // printed right after the "Select List:" title.
        ToolPart tool = Form(new RalvaLia(), site: false);
        Assert.Contains("Select List:<br />Object reference not set to an instance of an object", Render(tool));
    }
}
