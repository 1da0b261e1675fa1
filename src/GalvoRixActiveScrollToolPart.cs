/*
 * Builds the tool pane editor for the RalvaLia scroll web part. CreateChildControls loads the
 * part's current settings into several inputs: text boxes, a check box, a data-source radio list,
 * and two list boxes for a SharePoint list and one of its views. ApplyChanges writes the edited
 * values back onto the same part. Every read and write goes through MyWebPart, the web part
 * currently selected in the tool pane. Choosing a list posts back and refills the view box through
 * ctlSPListName_SelectedIndexChanged, while an emitted client script shows only the inputs that
 * belong to the chosen data source.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;

namespace GalvoRix
{
    class GalvoRixActiveScrollToolPart : ToolPart
    {
        /// <summary>
        /// These fields are assigned only in CreateChildControls and read in ApplyChanges, so
        /// applying changes depends on the child controls having been built first.
        /// </summary>
        protected TextBox ctlDelayWithinRecord;
        protected TextBox ctlDelayBetweenRecords;
        protected TextBox ctlViewerWidth, ctlViewerHeight;
        protected TextBox ctlStaticText;
        protected RadioButtonList ctlDataSource;
        protected ListBox ctlSPListName, ctlSPListView;
        protected CheckBox ctlShowUserControls;

        public GalvoRixActiveScrollToolPart()
        {
            this.Title = "GalvoRix.com Active Scroll Web Part";
        }

        /// <summary>
        /// Casts the tool pane's selected web part, and the cast throws InvalidCastException when
        /// that part is not a RalvaLia; RalvaLia.GetToolParts is what creates this tool part for
        /// it.
        /// </summary>
        protected RalvaLia MyWebPart
        {
            get
            {
                return (RalvaLia)ParentToolPane.SelectedWebPart;
            }
        }
        
        /// <summary>
        /// Builds the editor in display order: data source, size, delays, user-control check box,
        /// list and view pickers, static text, then the script that toggles them. Any exception,
        /// including SharePoint lookups, is caught and shown through ArkUI.Instance.PrintException,
        /// and controls added before the failure stay on the page.
        /// </summary>
        protected override void CreateChildControls()
        {
            try
            {
                base.CreateChildControls();

                ArkUI.Instance.AddJavaScript(this);

                ctlDataSource = ArkUI.Instance.AddRadioList(this, "ctlDataSource", MyWebPart.DataSource.ToString(), "Data Source", typeof(RalvaLia.DataSourceEnum), "Static Text", "SharePoint List");
                // Each radio item calls the client function OnClickDataSource with its own value,
                // e.g. 'SPList', which must match the strings tested in the script emitted at the
                // end of this method.
                foreach (ListItem item in ctlDataSource.Items)
                {
                    item.Attributes.Add("onclick", "OnClickDataSource('" + item.Value + "')");
                }

                // Design Time Settings
                ctlViewerWidth = new TextBox();
                // Each text box is filled from the stored setting by string concatenation, so a
                // width of 0 shows as "0" and ApplyChanges parses it back.
                ctlViewerWidth.ID = "ctlViewerWidth";
                ctlViewerWidth.Width = Unit.Pixel(50);
                ctlViewerWidth.Text = "" + MyWebPart.ViewerWidth;
                ctlViewerHeight = new TextBox();
                ctlViewerHeight.ID = "ctlViewerHeight";
                ctlViewerHeight.Width = Unit.Pixel(50);
                ctlViewerHeight.Text = "" + MyWebPart.ViewerHeight;
                this.Controls.Add(new LiteralControl("<table border='0' cellspacing='0' cellpadding='0' width='100%' style='white-space: nowrap;'><tr><td>Width (px): "));
                this.Controls.Add(ctlViewerWidth);
                this.Controls.Add(new LiteralControl("</td><td>Height (px): "));
                this.Controls.Add(ctlViewerHeight);
                this.Controls.Add(new LiteralControl("</td></tr></table><br />"));
                ctlDelayBetweenRecords = new TextBox();
                ctlDelayBetweenRecords.ID = "ctlDelayBetweenRecords";
                ctlDelayBetweenRecords.Width = Unit.Pixel(75);
                ctlDelayBetweenRecords.Text = "" + MyWebPart.DelayBetweenRecords;
                this.Controls.Add(new LiteralControl("Delay between records (ms): "));
                this.Controls.Add(ctlDelayBetweenRecords);
                ctlDelayWithinRecord = new TextBox();
                ctlDelayWithinRecord.ID = "ctlDelayWithinRecord";
                ctlDelayWithinRecord.Width = Unit.Pixel(75);
                ctlDelayWithinRecord.Text = "" + MyWebPart.DelayWithinRecord;
                this.Controls.Add(new LiteralControl("<br /><br />Delay within each record (ms): "));
                this.Controls.Add(ctlDelayWithinRecord);
                this.Controls.Add(new LiteralControl("<br /><br />"));
                ctlShowUserControls = new CheckBox();
                ctlShowUserControls.ID = "ctlShowUserControls";
                ctlShowUserControls.Checked = MyWebPart.ShowUserControls;
                ctlShowUserControls.Text = "Show user controls (prev, next, pause)";
                this.Controls.Add(ctlShowUserControls);
                this.Controls.Add(new LiteralControl("<br /><br />"));
                // The wrapper div ids are literal HTML rather than server control IDs, so the
                // client script can find ctlSPListName_Div and ctlSPListView_Div by exactly these
                // names.
                this.Controls.Add(new LiteralControl("<div id='ctlSPListName_Div'>Select List:<br />"));
                ctlSPListName = new ListBox();
                ctlSPListName.ID = "ctlSPListName";
                ctlSPListName.Width = Unit.Pixel(200);
                // AutoPostBack makes a list choice post the page back, which raises
                // ctlSPListName_SelectedIndexChanged to refill the view box.
                ctlSPListName.AutoPostBack = true;
                // Lists are added by title only, so item text and value are both the title, which
                // ApplyChanges saves as SPListName and RalvaLia uses to index Web.Lists.
                foreach (SPList list in SPContext.Current.Web.Lists)
                {
                    ctlSPListName.Items.Add(list.Title);
                }
                // ASP.NET's SelectedValue setter throws when the value matches no item, so a
                // stored name that no longer equals any list title ends up in the catch below; a
                // null setting just leaves nothing selected.
                ctlSPListName.SelectedValue = MyWebPart.SPListName;
                ctlSPListName.SelectedIndexChanged += new EventHandler(ctlSPListName_SelectedIndexChanged);
                this.Controls.Add(ctlSPListName);
                this.Controls.Add(new LiteralControl("</div><br />"));
                this.Controls.Add(new LiteralControl("<div id='ctlSPListView_Div'>"));
                ctlSPListView = new ListBox();
                ctlSPListView.ID = "ctlSPListView";
                ctlSPListView.Width = Unit.Pixel(200);
                ctlSPListView.AutoPostBack = true;
                // SelectedValue is an empty string when nothing is selected, so an unconfigured
                // part shows an empty view box until a list is picked.
                if (ctlSPListName.SelectedValue != null && ctlSPListName.SelectedValue != "")
                {
                    SPList list = SPContext.Current.Web.Lists[ctlSPListName.SelectedValue];
                    foreach (SPView view in list.Views)
                    {
                        // The view whose title equals the stored SPListView is added preselected,
                        // so the saved choice is shown when the pane is reopened.
                        if (view.Title == MyWebPart.SPListView)
                        {
                            ctlSPListView.Items.Add(new ListItem()
                            {
                                Value = view.Title,
                                Text = view.Title,
                                Selected = true
                            });
                        }
                        else
                        {
                            ctlSPListView.Items.Add(view.Title);
                        }
                    }
                }
                this.Controls.Add(new LiteralControl("Select View:<br />"));
                this.Controls.Add(ctlSPListView);
                this.Controls.Add(new LiteralControl("</div><br />"));
                ctlStaticText = ArkUI.Instance.AddParsedField(this, "ctlStaticText", "Text", null);
                ctlStaticText.Text = MyWebPart.StaticText;
                // The --SECTION-- marker is the separator RalvaLia.PrintChunks splits on, each
                // piece becoming one scrolled record.
                this.Controls.Add(new LiteralControl("HINT: use <strong>--SECTION--</strong> to separate multiple items within static text"));
                // The script hides all three divs and reshows only those for the chosen source;
                // the trailing call runs as the page loads, so the initial visibility follows the
                // stored DataSource.
                this.Controls.Add(new LiteralControl(@"
                    <script language='javascript' type='text/javascript'><!--
                    function OnClickDataSource(value) {
                        document.getElementById('ctlStaticText_Div').style.display = 'none';
                        document.getElementById('ctlSPListName_Div').style.display = 'none';
                        document.getElementById('ctlSPListView_Div').style.display = 'none';
                        if (value == 'StaticText') {
                            document.getElementById('ctlStaticText_Div').style.display = 'block';
                        }
                        if (value == 'SPList') {
                            document.getElementById('ctlSPListName_Div').style.display = 'block';
                            document.getElementById('ctlSPListView_Div').style.display = 'block';
                        }
                    }
                    OnClickDataSource('" + MyWebPart.DataSource.ToString() + @"');
                    --></script>
                "));
            }
            catch (Exception ex)
            {
                ArkUI.Instance.PrintException(this, ex);
            }
        }

        /// <summary>
        /// Runs on postback after a list is chosen: clears the previous list's views and lists the
        /// new one's, preselecting a view only if its title equals the saved SPListView.
        /// </summary>
        void ctlSPListName_SelectedIndexChanged(object sender, EventArgs e)
        {
            ctlSPListView.Items.Clear();
            SPList list = SPContext.Current.Web.Lists[ctlSPListName.SelectedValue];
            foreach (SPView view in list.Views)
            {
                if (view.Title == MyWebPart.SPListView)
                {
                    ctlSPListView.Items.Add(new ListItem()
                    {
                        Value = view.Title,
                        Text = view.Title,
                        Selected = true
                    });
                }
                else
                {
                    ctlSPListView.Items.Add(view.Title);
                }
            }
        }

        /// <summary>
        /// Copies every edited value onto the selected web part after the base class has applied
        /// its own changes.
        /// </summary>
        public override void ApplyChanges()
        {
            base.ApplyChanges();

            // Design Time Settings
            try
            {
                // Convert.ToInt32 throws on empty, non-numeric or out-of-range text such as "abc"
                // or "3000000000", and the setting is then saved as 0. A width or height of 0
                // leaves that dimension unset in RalvaLia.PrintChunks, and a delay of 0 is raised
                // to 100 ms by its script.
                MyWebPart.ViewerWidth = Convert.ToInt32(ctlViewerWidth.Text);
            }
            catch
            {
                MyWebPart.ViewerWidth = 0;
            }
            try
            {
                MyWebPart.ViewerHeight = Convert.ToInt32(ctlViewerHeight.Text);
            }
            catch
            {
                MyWebPart.ViewerHeight = 0;
            }
            // Static text is saved exactly as typed, separators included.
            MyWebPart.StaticText = ctlStaticText.Text;
            try
            {
                MyWebPart.DelayWithinRecord = Convert.ToInt32(ctlDelayWithinRecord.Text);
            }
            catch
            {
                MyWebPart.DelayWithinRecord = 0;
            }
            try
            {
                MyWebPart.DelayBetweenRecords = Convert.ToInt32(ctlDelayBetweenRecords.Text);
            }
            catch
            {
                MyWebPart.DelayBetweenRecords = 0;
            }
            MyWebPart.ShowUserControls = ctlShowUserControls.Checked;
            // Enum.Parse turns the radio value, e.g. "SPList", back into DataSourceEnum, and it
            // throws if the selected value names no member.
            MyWebPart.DataSource = (RalvaLia.DataSourceEnum)Enum.Parse(typeof(RalvaLia.DataSourceEnum), ctlDataSource.SelectedValue);
            // List and view are saved even when the source is StaticText, so switching back to
            // SPList later keeps them.
            MyWebPart.SPListName = ctlSPListName.SelectedValue;
            MyWebPart.SPListView = ctlSPListView.SelectedValue;
            // Adds another call to OnClickDataSource with the saved source, so after applying, the
            // pane shows the inputs for that source; the call relies on the function defined by
            // the script emitted in CreateChildControls.
            this.Controls.Add(new LiteralControl(@"
                <script language='javascript' type='text/javascript'><!--
                OnClickDataSource('" + MyWebPart.DataSource.ToString() + @"');
                --></script>
            "));
        }
    }
}
