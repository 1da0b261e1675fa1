/*
 * Renders a web part that shows a sequence of records and scrolls each one upward inside a clipped
 * box before moving to the next. The records come either from static text split on --SECTION-- or
 * from the items of a SharePoint list view. CreateChildControls checks the license and
 * configuration, builds the records as HTML pieces, and hands them to PrintChunks to become
 * numbered divs. AddJavaScript then emits the client script that animates them by those div ids,
 * optionally followed by previous, pause, play and next links. The settings are shared properties
 * edited through the tool part returned by GetToolParts.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.ComponentModel;

namespace GalvoRix
{
    [XmlRoot(Namespace = "GalvoRix")]
    [Category("GalvoRix.com")]
    [DisplayName("GalvoRix.com Active World Clock Web Part")]
    public class RalvaLia : WebPart
    {
        /// <summary>
        /// The member names double as the strings that the tool part's radio list and client script
        /// compare against, such as 'StaticText' and 'SPList'.
        /// </summary>
        public enum DataSourceEnum
        {
            StaticText,
            SPList
        }

        #region WebPart Properties

        /// <summary>
        /// Storage.Shared keeps each value in the shared web part settings, the same for every user
        /// rather than per-user personalization.
        /// </summary>
        [Browsable(true), Category("GalvoRix.com Active Scroll Web Part"), FriendlyName("Data Source"), WebPartStorage(Storage.Shared)]
        public DataSourceEnum DataSource
        {
            get;
            set;
        }

        [Browsable(true), Category("GalvoRix.com Active Scroll Web Part"), FriendlyName("Show User Controls"), WebPartStorage(Storage.Shared)]
        public bool ShowUserControls
        {
            get;
            set;
        }

        /// <summary>
        /// Delays are in milliseconds; values under 100, including 0 from an unparseable entry in
        /// the tool part, are raised to 100 when the script is written.
        /// </summary>
        [Browsable(true), Category("GalvoRix.com Active Scroll Web Part"), FriendlyName("Delay between records (mili-seconds)"), WebPartStorage(Storage.Shared)]
        public long DelayBetweenRecords
        {
            get;
            set;
        }

        [Browsable(true), Category("GalvoRix.com Active Scroll Web Part"), FriendlyName("Delay while scrolling one record (mili-seconds)"), WebPartStorage(Storage.Shared)]
        public long DelayWithinRecord
        {
            get;
            set;
        }

        [Browsable(true), Category("GalvoRix.com Active Scroll Web Part"), FriendlyName("Text"), WebPartStorage(Storage.Shared)]
        public string StaticText
        {
            get;
            set;
        }

        [Browsable(true), Category("GalvoRix.com Active Scroll Web Part"), FriendlyName("SharePoint List"), WebPartStorage(Storage.Shared)]
        public string SPListName
        {
            get;
            set;
        }

        [Browsable(true), Category("GalvoRix.com Active Scroll Web Part"), FriendlyName("SharePoint List View"), WebPartStorage(Storage.Shared)]
        public string SPListView
        {
            get;
            set;
        }

        /// <summary>
        /// Width and height are in pixels, and 0 omits that CSS dimension so the outer box takes
        /// its size from its content.
        /// </summary>
        [Browsable(true), Category("GalvoRix.com Active Scroll Web Part"), FriendlyName("Viewer Width"), WebPartStorage(Storage.Shared)]
        public int ViewerWidth
        {
            get;
            set;
        }

        [Browsable(true), Category("GalvoRix.com Active Scroll Web Part"), FriendlyName("Viewer Hiehgt"), WebPartStorage(Storage.Shared)]
        public int ViewerHeight
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Returns the standard WebPartToolPart first and the custom editor second, in that order.
        /// </summary>
        public override ToolPart[] GetToolParts()
        {
            ToolPart[] toolparts = new ToolPart[2];
            toolparts[0] = new WebPartToolPart();
            toolparts[1] = new GalvoRixActiveScrollToolPart();
            return toolparts;
        }

        /// <summary>
        /// GalvoRixScroll moves the current record one pixel up per tick until its bottom meets the
        /// outer box's bottom. A 300 px record in a 100 px box stops at top -200 after 200 ticks of
        /// DelayWithinRecord, then waits DelayBetweenRecords and shows the next index, wrapping to
        /// 0 after the last. The start-up calls at the end run as the script loads, so the divs
        /// from PrintChunks must already be on the page.
        /// </summary>
        protected void AddJavaScript()
        {
            // Page-level variables hold the state: index is the record shown, inc is the pixel
            // step per tick (-1 moves up), and timerIndex is the pending setTimeout handle cleared
            // by StopIndex, NextIndex and PrevIndex. Delays are clamped as written, e.g. 40
            // becomes 100 while 250 stays 250. PrevIndex from 0 jumps to GetMaxIndex, the last
            // existing id, and falls back to 0 when there are none, since GetMaxIndex then gives
            // -1.
            Controls.Add(new LiteralControl(
                @"
<script language='javascript' type='text/javascript'><!--
var inc = -1;
var index = 0;
var id = '" + this.ID + @"';
var timerIndex = 0;
var DelayWithinRecord = " + (DelayWithinRecord < 100 ? 100 : DelayWithinRecord) + @";
var DelayBetweenRecords = " + (DelayBetweenRecords < 100 ? 100 : DelayBetweenRecords) + @";
function GalvoRixScroll() {
    var ele = document.getElementById(id + '_Div_' + index);
    var outer = document.getElementById(id + '_Outer');
    if (ele != null && outer != null) {
        if (ele.style.top == '') ele.style.top = '0px';
        var newTop = (parseInt(ele.style.top.substring(0, ele.style.top.length - 2)) + inc);
        ele.style.top = newTop + 'px';
        if (newTop <= 0 - ele.offsetHeight + outer.offsetHeight) {
            if (IndexExists(index + 1)) {
                timerIndex = setTimeout('index++; ShowIndex(index); GalvoRixScroll();', DelayBetweenRecords);
            } else {
                timerIndex = setTimeout('index = 0; ShowIndex(index); GalvoRixScroll();', DelayBetweenRecords);
            }
        } else {
            timerIndex = setTimeout('GalvoRixScroll()', DelayWithinRecord);
        }
    }
}
function ShowIndex(index) {
    try {
        var counter = 0;
        var ele = document.getElementById(id + '_Div_' + counter);
        while (ele != null) {
            ele.style.display = 'none';
            ele.style.top = '0px';
            counter++;
            ele = document.getElementById(id + '_Div_' + counter);
        }
        if (IndexExists(index)) {
            document.getElementById(id + '_Div_' + index).style.display = 'block';
        }
    } catch(err) {
        alert(err.message);
    }
}
function StopIndex() {
    try {
        if (timerIndex != 0)
            clearTimeout(timerIndex);
        timerIndex = 0;
    } catch (err) {
    }
}
function StartIndex() {
    StopIndex();
    timerIndex = setTimeout('GalvoRixScroll()', 0);
}
function NextIndex() {
    if (IndexExists(index + 1)) {
        index++;
    } else {
        index = 0;
    }
    try {
        if (timerIndex != 0)
            clearTimeout(timerIndex);
    } catch (err) {
    }
    ShowIndex(index);
    timerIndex = setTimeout('GalvoRixScroll()', DelayBetweenRecords);
}
function PrevIndex() {
    if (IndexExists(index - 1)) {
        index--;
    } else {
        index = GetMaxIndex();
    }
    if (index == -1) index = 0;
    try {
        if (timerIndex != 0)
            clearTimeout(timerIndex);
    } catch (err) {
    }
    ShowIndex(index);
    timerIndex = setTimeout('GalvoRixScroll()', DelayBetweenRecords);
}
function GetMaxIndex() {
    var index = 0;
    while (IndexExists(index)) index++;
    return index - 1;
}
function IndexExists(index) {
    return document.getElementById(id + '_Div_' + index) != null;
}
ShowIndex(index);
timerIndex = setTimeout('GalvoRixScroll()', 0);
--></script>
                        "
            ));
        }

        /// <summary>
        /// Writes each non-blank record as a relatively positioned div inside an overflow-hidden
        /// outer div, so changing a div's top scrolls it within the clipped box.
        /// </summary>
        protected void PrintChunks(string text)
        {
            // RemoveEmptyEntries drops empty pieces, such as the one after a trailing separator,
            // but a piece of only spaces survives the split and is skipped below.
            string[] textParts = text.Split(new string[] { "--SECTION--" }, StringSplitOptions.RemoveEmptyEntries);
            int counter = 0;
            // Example: width 300 and height 0 give the style 'overflow: hidden; width: 300px; ',
            // leaving the height to the content.
            Controls.Add(new LiteralControl(@"
                        <div id='" + this.ID + @"_Outer' style='overflow: hidden; " + (ViewerWidth == 0 ? "" : "width: " + ViewerWidth + "px; ") + (ViewerHeight == 0 ? "" : "height: " + ViewerHeight + "px; ") + "'>" + @"
                        "));
            foreach (string part in textParts)
            {
                // counter advances only for kept pieces, so ids run 0, 1, 2 without gaps, and the
                // script's ShowIndex and IndexExists stop at the first missing id. For
                // "a--SECTION--  --SECTION--b" the ids are _Div_0 for a and _Div_1 for b.
                if (part.Trim() != "")
                {
                    // The piece is inserted as raw HTML, so static text may carry markup and list
                    // items arrive as prebuilt tables.
                    Controls.Add(new LiteralControl(@"
                                <div id='" + ID + @"_Div_" + counter + "' style='position: relative;'>" + @"
                                " + part + @"
                                </div>"));
                    ++counter;
                }
            }
            Controls.Add(new LiteralControl(@"
                        </div>
                        "));
        }

        /// <summary>
        /// Builds the output in a fixed order: records, then script, then the optional controls.
        /// Any exception, whether from the license check, a list or view lookup or a field, leads
        /// to a short message plus the ArkUI.Instance.PrintException output.
        /// </summary>
        protected override void CreateChildControls()
        {
            try
            {
                // A failed ValidateKey check becomes a LicenseException, so its message is shown
                // through the catch below instead of the records.
                if (!LicenseManager.Instance.ValidateKey("ActiveScrollWebPart"))
                {
                    throw new LicenseException("<strong><u>Your trial license has expired.</u> Please purchase a valid license from http://www.vendor.example/ if you wish to continue using this product.</strong>");
                }
                // Both StaticText and SPListName must be non-null whichever source is chosen.
                // ApplyChanges stores TextBox.Text and ListBox.SelectedValue, which are empty
                // strings rather than null, so a part saved once through the tool pane passes this
                // check.
                if (this.StaticText == null || this.SPListName == null)
                {
                    Controls.Add(new LiteralControl("<strong>You have not configured this web part yet. Please modify this web part's properties.</strong><br /><br />"));
                    return;
                }

                base.CreateChildControls();

                StringBuilder sb;
                SPList List;
                SPView ListView;
                
                switch (DataSource)
                {
                    case DataSourceEnum.SPList:
                        sb = new StringBuilder();
                        // The list and view are looked up by the stored titles, and these
                        // SharePoint indexers throw when no match exists, which the catch reports.
                        List = SPContext.Current.Web.Lists[SPListName];
                        ListView = List.Views[SPListView];
                        // Each item returned by the view becomes one table with one row per view
                        // field, followed by --SECTION--, so PrintChunks turns every item into its
                        // own record. The separator after the last item leaves an empty piece that
                        // the split removes.
                        foreach (SPListItem item in List.GetItems(ListView))
                        {
                            sb.Append("<table cellspacing='0' cellpadding='0' border='0' width='100%'>");
                            foreach (String field in ListView.ViewFields)
                            {
                                SPField F = List.Fields.GetFieldByInternalName(field);
                                // Field labels are HTML-encoded, while values come from
                                // GetFieldValueAsHtml, which returns HTML; the item is indexed by
                                // the field's display title.
                                sb.Append("<tr><td>" + SPHttpUtility.HtmlEncode(F.Title) + ": </td><td>" + F.GetFieldValueAsHtml(item[F.Title]) + "</td></tr>");
                            }
                            sb.Append("</table>");
                            sb.Append("--SECTION--");
                        }
                        PrintChunks(sb.ToString());
                        break;
                    case DataSourceEnum.StaticText:
                        PrintChunks(StaticText);
                        break;
                }
                AddJavaScript();
                // The links call the client functions emitted by AddJavaScript, and their images
                // are embedded resources resolved with GetWebResourceUrl against this type.
                if (this.ShowUserControls)
                {
                    this.Controls.Add(new LiteralControl(@"
                    <a href='javascript:PrevIndex();'><img border='0' alt='Previous record' src='" + this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "GalvoRix.prev.png") + @"' /></a>
                    <a href='javascript:StopIndex();'><img border='0' alt='Stop slideshow' src='" + this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "GalvoRix.pause.png") + @"' /></a>
                    <a href='javascript:StartIndex();'><img border='0' alt='Start slideshow' src='" + this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "GalvoRix.play.png") + @"' /></a>
                    <a href='javascript:NextIndex();'><img border='0' alt='Next record' src='" + this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "GalvoRix.next.png") + @"' /></a>
                    "));
                }
            }
            catch (Exception ex)
            {
                // Controls added before the failure stay in place ahead of this message.
                Controls.Add(new LiteralControl("<strong>Unable to render the web part. Please open properties and review the settings.</strong><br /><br />"));
                ArkUI.Instance.PrintException(this, ex);
            }
        }
    }
}
