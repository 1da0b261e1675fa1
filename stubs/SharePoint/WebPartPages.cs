// Stand-in for SharePoint's web part pages (Microsoft.SharePoint.WebPartPages), which can't be had here:
// the web part base, the tool pane with its tool parts, and the attributes that mark stored properties.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebPartPages
{
    public abstract class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        public abstract ToolPart[] GetToolParts();

        // Mono's WebParts.WebPart.Direction is not implemented, so the tag is rendered without it.
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
        }
    }

    public class ToolPane : Panel
    {
        public WebPart SelectedWebPart { get; set; }
    }

    public class ToolPart : Panel
    {
        public string Title { get; set; }

        public ToolPane ParentToolPane
        {
            get { return Parent as ToolPane; }
        }

        public virtual void ApplyChanges()
        {
        }

        // Like SharePoint's tool pane: the child controls exist before the page loads posted values.
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }
    }

    public class WebPartToolPart : ToolPart
    {
    }

    public enum Storage
    {
        None,
        Shared
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class WebPartStorageAttribute : Attribute
    {
        public WebPartStorageAttribute(Storage storage)
        {
            Storage = storage;
        }

        public Storage Storage { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string name)
        {
        }
    }
}
