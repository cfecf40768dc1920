<%@ Page Language="C#" %>
<%@ Import Namespace="CyriZo" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="System.Reflection" %>
<%@ Import Namespace="System.Web.UI.WebControls.WebParts" %>
<script runat="server">
// Example host in SharePoint's place: a site with poll lists, the AESurvey web part's stored
// settings, and the tool pane that shows the web part's editor.
static readonly SPSite site = new SPSite("http://localhost/");
static readonly SPWeb subWeb = new SPWeb();
static readonly SPList rootPolls = AddPolls(site.RootWeb.Lists.Add("QuickPolls", "StartDate", "Expires"), "Favourite colour", "Best weekday", "Lunch place");
static readonly SPList subPolls = AddPolls(subWeb.Lists.Add("QuickPolls"), "Team outing");
static readonly AESurvey webPart = new AESurvey { PollID = 1 };
EditorPart editor;

static SPList AddPolls(SPList list, params string[] titles)
{
    foreach (string title in titles) list.Items.Add(new SPListItem { ["Title"] = title });
    return list;
}

// The page lives in the sub web; the editor gets the fields that an editor zone sets.
protected override void OnInit(EventArgs e)
{
    SPContext.Current = new SPContext { Site = site, Web = subWeb };
    editor = webPart.CreateEditorParts()[0];
    SetField("webPartToEdit", webPart);
    SetField("zone", this);
    SetField("display", true);
    Pane.Controls.Add(editor);
    base.OnInit(e);
}

void SetField(string name, object value)
{
    typeof(EditorPart).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, value);
}

void Page_Load(object sender, EventArgs e)
{
    if (IsPostBack) return;
    editor.SyncChanges();
    ListName.Text = webPart.ListName;
    PollID.Text = webPart.PollID.ToString();
}

void OK_Click(object sender, EventArgs e)
{
    editor.ApplyChanges();
    webPart.ListName = ListName.Text;
    webPart.PollID = int.Parse(PollID.Text);
    Response.Redirect(Request.RawUrl);
}
</script>
<html>
<body>
<form runat="server">
<h3><%= editor.Title %></h3>
<asp:PlaceHolder ID="Pane" runat="server" />
<p>ListName <asp:TextBox ID="ListName" runat="server" /> PollID <asp:TextBox ID="PollID" runat="server" /></p>
<asp:Button ID="OK" Text="OK" OnClick="OK_Click" runat="server" />
<p>Poll held: <%= HttpUtility.HtmlEncode(webPart.PollName) %></p>
</form>
</body>
</html>
