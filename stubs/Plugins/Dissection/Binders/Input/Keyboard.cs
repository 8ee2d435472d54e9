// Stand-in for the Dissection plugin's keyboard binders: the properties are saved to and loaded from the step's AML.
namespace BelveNex.Plugins.Dissection.Binders.Input
{
    public class SendKeystrokesBinder : GenericBinder
    {
        /// <summary>
        /// The keystrokes to send: typed text, or the marker of one special key (see SendKeystrokesActivity).
        /// </summary>
        public string Keystrokes { get; set; }
    }

    public class HoldKeyBinder : GenericBinder
    {
        public bool HoldShift { get; set; }
        public bool HoldCtrl { get; set; }
        public bool HoldAltGr { get; set; }
        public bool HoldAlt { get; set; }
        public bool HoldWinKey { get; set; }
    }

    public class ReleaseKeyBinder : GenericBinder
    {
        public bool ReleaseShift { get; set; }
        public bool ReleaseCtrl { get; set; }
        public bool ReleaseAltGr { get; set; }
        public bool ReleaseAlt { get; set; }
        public bool ReleaseWinKey { get; set; }
    }
}
