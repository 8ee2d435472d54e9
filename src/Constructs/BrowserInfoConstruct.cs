using BelveNex.Plugins.Dissection.Shelob;

namespace BelveNex.Recorder.Core.Constructs
{
    /// <summary>
    /// This class acts as an information conduit for our browser that we are recording.
    /// This is just an instance of our data (basically data binding), we don't use any additional functions.
    /// </summary>
    public class BrowserInfoConstruct
    {
        /// <summary>
        /// Gets and sets our browser window handle
        /// </summary>
        public nint WindowHandle { get; set; }

        /// <summary>
        /// Gets and sets our browser session .exe name
        /// </summary>
        public string SessionName { get; set; }

        /// <summary>
        /// As needed, gets and sets our WebDriver server URL.
        /// This might be an empty string if we're simply capturing into an existing browser.
        /// </summary>
        public string WebDriverServiceUrl { get; set; }

        /// <summary>
        /// Gets and sets our browser type (Chrome, Firefox, etc.)
        /// </summary>
        public BrowserType BrowserType { get; set; }

        /// <summary>
        /// As needed, gets and sets our Session ID that our WebDriver revolves around.
        /// </summary>
        public string SeleniumSessionID { get; set; }

        /// <summary>
        /// The xml string representation of the Web tabs
        /// </summary>
        public string SessionTabInfo { get; set; }
    }
}
