using System.Web.UI.WebControls.WebParts;

namespace CyriZo
{
    // The poll web part; its settings are edited in the tool pane through MyEditor.
    public class AESurvey : WebPart
    {
        public static string licenseInfo = "";

        // A configured root URL; when set, the poll list is read from the root web of that site.
        public static string rootURL
        {
            get { return System.Configuration.ConfigurationSettings.AppSettings["AEQP_RootURL"]; }
        }

        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public string ListName { get; set; } = "QuickPolls";

        // Names the poll's vote log file.
        [Personalizable(PersonalizationScope.Shared), WebBrowsable]
        public int PollID { get; set; }

        [Personalizable(PersonalizationScope.Shared)]
        public string PollName { get; set; }

        public override EditorPartCollection CreateEditorParts()
        {
            return new EditorPartCollection(new EditorPart[] { new MyEditor { ID = ID + "_MyEditor" } });
        }
    }
}
