// Stand-in for SharePoint's server object model, the host that is not rebuilt here: sites, webs,
// lists, fields and items held in memory, with only the members that MyEditor and the example call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint.WebPartPages { }
namespace Microsoft.SharePoint.WebControls { }
namespace Microsoft.SharePoint.Administration { }

namespace Microsoft.SharePoint
{
    // The site and web of the current request; the host sets them as each request begins.
    public class SPContext
    {
        public static SPContext Current { get; set; }
        public SPSite Site { get; set; }
        public SPWeb Web { get; set; }
    }

    public class SPSite
    {
        private static readonly Dictionary<string, SPWeb> rootWebs = new Dictionary<string, SPWeb>();

        public SPSite(string url)
        {
            string path = new Uri(url).AbsolutePath.TrimEnd('/');
            ServerRelativeUrl = path == "" ? "/" : path;
            lock (rootWebs)
            {
                SPWeb web;
                if (!rootWebs.TryGetValue(url, out web)) rootWebs[url] = web = new SPWeb();
                RootWeb = web;
            }
        }

        public string ServerRelativeUrl { get; private set; }
        public SPWeb RootWeb { get; private set; }
        public SPWeb OpenWeb() { return RootWeb; }
        public void Dispose() { }
    }

    public class SPWeb
    {
        public SPListCollection Lists { get; } = new SPListCollection();
        public void Dispose() { }
    }

    public class SPListCollection : List<SPList>
    {
        public SPList this[string title]
        {
            get { return Find(l => l.Title == title) ?? throw new ArgumentException("List '" + title + "' does not exist at this site."); }
        }

        // A new list has the built-in Title field and the fields named here.
        public SPList Add(string title, params string[] fieldNames)
        {
            SPList list = new SPList { Title = title };
            list.Fields[SPBuiltInFieldId.Title] = new SPField { InternalName = "Title" };
            foreach (string name in fieldNames) list.Fields[Guid.NewGuid()] = new SPField { InternalName = name };
            Add(list);
            return list;
        }
    }

    public class SPList
    {
        public string Title { get; set; }
        public SPFieldCollection Fields { get; } = new SPFieldCollection();
        public SPListItemCollection Items { get; } = new SPListItemCollection();
    }

    public class SPFieldCollection : Dictionary<Guid, SPField>
    {
        public bool ContainsField(string name) { return Values.Any(f => f.InternalName == name); }
    }

    public class SPField
    {
        public string InternalName { get; set; }
    }

    public class SPListItemCollection : List<SPListItem> { }

    // An item's values by field internal name.
    public class SPListItem : Dictionary<string, object> { }

    public static class SPBuiltInFieldId
    {
        public static readonly Guid Title = Guid.NewGuid();
    }
}
