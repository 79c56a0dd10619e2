// Stand-in for the phone's Microsoft.Phone.Tasks.WebBrowserTask: with no network, showing a page opens nothing.
using System;

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        /// <summary>
        /// Does nothing here; the phone's task opens Uri in the browser.
        /// </summary>
        public void Show()
        {
        }
    }
}
