/*
 * Builds the edit-mode panel for the survey web part. It shows a header, a link to a per-poll CSV
 * log when that file exists, any license text, and a drop-down filled with the titles of the items
 * in the configured list. CreateChildControls must build the panel first, so both other methods
 * call EnsureChildControls. SyncChanges copies the part's saved poll name into the drop-down, and
 * ApplyChanges writes the chosen value back; the drop-down is the state they share.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI;
using Microsoft.SharePoint;
using System.Web.UI.WebControls;
using System.Security.Principal;
using System.Xml.Serialization;
using System.IO;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Administration;
using System.Globalization;

namespace CyriZo
{
    public class MyEditor : System.Web.UI.WebControls.WebParts.EditorPart
    {
        protected override void CreateChildControls()
        {
            this.Controls.Add(new LiteralControl("AE Survey Web Part<br>&copy; 2024 <a href='http://www.vendor.example/sharepoint' title='Vendor Sharepoint Homepage'>EXAMPLE SOFTWARE LTD</a>"));
        	this.Controls.Add(new LiteralControl("<br><span style='color:gray'>Version 1.4.16</span>"));
        	this.Controls.Add(new LiteralControl("&nbsp;<a href='http://www.vendor.example/apps/page.asp?Q=5792' target=_blank>(Details..)</a>"));

            // Tracing is on only when the query string has AEtrace=1; it adds the exception
            // message to the error shown below.
            bool bTrace = (System.Web.HttpContext.Current.Request.QueryString["AEtrace"] == "1");
            bool bLogSiteCollection = (System.Configuration.ConfigurationSettings.AppSettings["AEQP_LogSiteCollection"] == "1");

            string sLogFilename = "";
            if (bLogSiteCollection)
            {
            	// The site collection's server-relative path becomes part of the file name, with
            	// slashes turned to dashes; /sites/hr gives -sites-hr, so the file is
            	// AESurveyLog{PollID}-sites-hr.csv.
            	sLogFilename = SPContext.Current.Site.ServerRelativeUrl.Replace("/", "-");
            }
        	// Each poll has its own log file in the _layouts folder, keyed by the part's PollID.
        	string sLOG_FILE = System.Web.HttpContext.Current.Server.MapPath("~/_layouts") + "/AESurveyLog" + ((AESurvey)this.WebPartToEdit).PollID + sLogFilename + ".csv";

            if (System.IO.File.Exists(sLOG_FILE))
            {
                // The ticks value makes each rendered link URL different, so the browser fetches
                // the log again instead of showing a cached copy.
                long nTicks = DateTime.Now.Ticks;
                string sLogURL = "/_layouts/AESurveyLog" + ((AESurvey)this.WebPartToEdit).PollID + sLogFilename + ".csv?c=" + nTicks;
                this.Controls.Add(new LiteralControl("<br><a href='" + sLogURL + "' target=_blank>Open Log File</a>"));
            }
            
            if (AESurvey.licenseInfo != "")
            {
                this.Controls.Add(new LiteralControl("<br/><font color=green>" + AESurvey.licenseInfo + "</font>"));
            }

            this.Title = "Quick Poll Settings";
            this.Controls.Add(
                new LiteralControl("<div style='margin-top:8px; margin-left:1px; margin-bottom:3px' class='UserSectionHead'>Select Poll<br></div>"));

            pollCombo = new DropDownList();
            pollCombo.CssClass = "UserInput";
            pollCombo.Attributes.Add("style", "margin-bottom:6px");
            pollCombo.Width = new Unit("176px", CultureInfo.InvariantCulture);
            // Fill in the pollCombo with the poll titles...
            SPSite spSite = null;
            SPWeb webSite = null;
            try
            {
                string sCompleteListName = ((AESurvey)this.WebPartToEdit).ListName;
                bool bWebSiteWide = false;
                // A name ending in /scope=site is looked up in the current web instead of the root
                // web, and the suffix is removed before the lookup.
                if (sCompleteListName.EndsWith("/scope=site")) {
                    bWebSiteWide = true;
                    sCompleteListName = sCompleteListName.Replace("/scope=site", "");
                }
	            // A configured root URL overrides both scopes and opens a new site, which the
	            // finally block disposes; the context site and web are not disposed.
	            if (!string.IsNullOrEmpty(AESurvey.rootURL)) {
					spSite =  new SPSite(AESurvey.rootURL);
	                webSite = spSite.OpenWeb();
	            } else if (bWebSiteWide) {
					spSite = SPContext.Current.Site;
					webSite = SPContext.Current.Web;
				} else {
					spSite = SPContext.Current.Site;
					webSite = spSite.RootWeb;
	            }
                string sListName = sCompleteListName;

                // Text from the first colon on is dropped, so 'Polls:extra' looks up the list
                // 'Polls'.
                if (sListName.Contains(":"))
                {
                  sListName = sListName.Substring(0, sListName.IndexOf(":"));
                }

                SPList list = webSite.Lists[sListName];
                SPListItemCollection items = list.Items;
                string sFieldName = list.Fields[SPBuiltInFieldId.Title].InternalName;

                foreach (SPListItem item in items)
                {
                    pollCombo.Items.Add(item[sFieldName].ToString());
                }

				// add dynamic polls if option is available...
				if ((list.Fields.ContainsField("StartDate")) && (list.Fields.ContainsField("Expires")))
				{
   					// The 'dynamic' entry is offered only when the list has both a StartDate and
   					// an Expires field.
   					pollCombo.Items.Add("dynamic");
	            }	

                // The drop-down joins the panel only when the lookup succeeds; on failure it still
                // exists but is not shown.
                this.Controls.Add(pollCombo);
            }
            catch (Exception ex)
            {
                // ListName was not found...ignore...
                this.Controls.Add(new LiteralControl("<br/><font color=red><b>'QuickPolls'</b> List not found!</font>"));
                if (bTrace) this.Controls.Add(new LiteralControl("<br/>" + AESurvey.rootURL + ":" + ex.Message));
            }
            finally
            {
                // A site opened from the root URL is this part's own, so it is released here.
                if (!string.IsNullOrEmpty(AESurvey.rootURL)) { webSite?.Dispose(); spSite?.Dispose(); }
            }

            base.CreateChildControls();

            // Marking the children as created keeps the EnsureChildControls calls in SyncChanges
            // and ApplyChanges from rebuilding the panel.
            ChildControlsCreated = true;
        }

        // SyncChanges adds settings to dropdownlist from Web Part...
        public override void SyncChanges()
        {
            EnsureChildControls();
            // A saved poll that is not among the items, for example one removed from the list, is
            // left unselected, as setting it would throw.
            if (pollCombo.Items.FindByValue(((AESurvey)this.WebPartToEdit).PollName) != null)
                pollCombo.SelectedValue = ((AESurvey)this.WebPartToEdit).PollName;
        }

        // ApplyChanges returns settings back to Survey Web Part...
        public override bool ApplyChanges()
        {
            // If the drop-down has no items, SelectedValue is an empty string, and that is stored
            // as the poll name.
            EnsureChildControls();
            ((AESurvey)this.WebPartToEdit).PollName = pollCombo.SelectedValue;
            // Returning true reports the edit as applied.
            return true;
        }

		// Controls...
        private DropDownList pollCombo;
    }
}
