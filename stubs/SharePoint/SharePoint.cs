// Stand-in for SharePoint's object model (Microsoft.SharePoint, Microsoft.SharePoint.Utilities), which can't be
// had here: a site that the host sets as SPContext.Current, its lists, their items, views and fields.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        public static SPContext Current { get; set; }
        public SPWeb Web { get; set; }
    }

    public class SPWeb
    {
        public SPTitledCollection<SPList> Lists { get; } = new SPTitledCollection<SPList>();
    }

    public abstract class SPTitled
    {
        public string Title { get; set; }
    }

    /// <summary>Enumerates its members and looks them up by title.</summary>
    public class SPTitledCollection<T> : KeyedCollection<string, T> where T : SPTitled
    {
        protected override string GetKeyForItem(T item)
        {
            return item.Title;
        }
    }

    public class SPList : SPTitled
    {
        public List<SPListItem> Items { get; } = new List<SPListItem>();
        public SPTitledCollection<SPView> Views { get; } = new SPTitledCollection<SPView>();
        public SPFieldCollection Fields { get; } = new SPFieldCollection();

        /// <summary>The items that the view selects, in its order.</summary>
        public List<SPListItem> GetItems(SPView view)
        {
            return (view.Query == null ? Items : view.Query(Items)).ToList();
        }
    }

    /// <summary>An item's values by field title.</summary>
    public class SPListItem : Dictionary<string, object>
    {
    }

    public class SPView : SPTitled
    {
        /// <summary>The internal names of the fields that the view shows.</summary>
        public List<string> ViewFields { get; } = new List<string>();

        /// <summary>Stands in for the view's query and row limit: filters, sorts and limits the list's items; null selects all.</summary>
        public Func<IEnumerable<SPListItem>, IEnumerable<SPListItem>> Query { get; set; }
    }

    public class SPField : SPTitled
    {
        public string InternalName { get; set; }

        public string GetFieldValueAsHtml(object value)
        {
            return Utilities.SPHttpUtility.HtmlEncode(value == null ? "" : value.ToString());
        }
    }

    public class SPFieldCollection : SPTitledCollection<SPField>
    {
        public SPField GetFieldByInternalName(string internalName)
        {
            return this.First(f => f.InternalName == internalName);
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPHttpUtility
    {
        public static string HtmlEncode(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }
    }
}
