namespace Elderix
{
    //IObjectWithSite.SetSite half of DialBHO: hooks the browser events to the page scan
    public partial class DialBHO
    {
        /// <summary>
        /// Internet Explorer passes its browser object when it loads the helper and null when it
        /// unloads it. The handlers are attached to the browser given and removed from it again on
        /// unload.
        /// </summary>
        public int SetSite(object site)
        {
            if (site != null)
            {
                browser = (SHDocVw.WebBrowser)site;
                browser.DocumentComplete += new SHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
                browser.DownloadComplete += new SHDocVw.DWebBrowserEvents2_DownloadCompleteEventHandler(this.OnDownloadComplete);
            }
            else if (browser != null)
            {
                browser.DocumentComplete -= new SHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
                browser.DownloadComplete -= new SHDocVw.DWebBrowserEvents2_DownloadCompleteEventHandler(this.OnDownloadComplete);
                browser = null;
            }
            return 0;
        }
    }
}
