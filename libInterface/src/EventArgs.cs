using System;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace libInterface
{
    /// <summary>
    /// Card-wide events. The PIN results ucPinHandling reports are the same events as the
    /// ones PinHandling passes on: a login, a wrong PIN, a PIN unblocked by init, reset or change.
    /// </summary>
    public enum ControlCode
    {
        WaitCursor,
        DefaultCursor,
        /// <summary>The plug-in table was saved.</summary>
        pluginConfigChanged,
        /// <summary>Reload the plug-in in Params "PLUGIN" and select its node "NODE".</summary>
        ReloadCard,
        ControlPinLogin,
        ControlPinWrong,
        ControlPinLocked,
        ControlPinUnLock,
        PinSucess = ControlPinLogin,
        PinError = ControlPinWrong,
        PinInitSuccsess = ControlPinUnLock,
        PinChangeSuccess = ControlPinUnLock
    }

    /// <summary>
    /// Image of a notification; the Image_ names are spellings of the same two.
    /// </summary>
    public enum NotifyImages
    {
        OK,
        Error,
        Info,
        Image_OK = OK,
        Image_Fail = Error
    }

    /// <summary>
    /// Asks the host to show this control in its plug-in panel (null clears it).
    /// </summary>
    public class UserControlChangedArgs : EventArgs
    {
        public UserControlChangedArgs(UserControl uc)
        {
            Control = uc;
        }

        public UserControl Control { get; }
    }

    /// <summary>
    /// A card-wide event. Params is null for the cursor and config events; PIN events carry
    /// PLUGIN, READER, AID (the application's folder name, which names PinHandling's node),
    /// PINID, PINNAME and GLOBALPIN ("True"/"False").
    /// </summary>
    public class GlobalCardControlArgs : EventArgs
    {
        public GlobalCardControlArgs(ControlCode code, NameValueCollection parameters)
        {
            Event = code;
            Params = parameters;
        }

        public ControlCode Event { get; }

        public NameValueCollection Params { get; }

        public static GlobalCardControlArgs ReloadCardControlCode(string plugInName, string nodeName)
        {
            return new GlobalCardControlArgs(ControlCode.ReloadCard, new NameValueCollection { { "PLUGIN", plugInName }, { "NODE", nodeName } });
        }

        public static GlobalCardControlArgs PinLogin(string plugIn, string reader, string appName, string pinId, string pinName, bool globalPin)
        {
            return pinEvent(ControlCode.ControlPinLogin, plugIn, reader, appName, pinId, pinName, globalPin);
        }

        public static GlobalCardControlArgs PinLocked(string plugIn, string reader, string appName, string pinId, string pinName, bool globalPin)
        {
            return pinEvent(ControlCode.ControlPinLocked, plugIn, reader, appName, pinId, pinName, globalPin);
        }

        public static GlobalCardControlArgs PinWrongTry(string plugIn, string reader, string appName, string pinId, string pinName, bool globalPin)
        {
            return pinEvent(ControlCode.ControlPinWrong, plugIn, reader, appName, pinId, pinName, globalPin);
        }

        public static GlobalCardControlArgs PinUnLocked(string plugIn, string reader, string appName, string pinId, string pinName, bool globalPin)
        {
            return pinEvent(ControlCode.ControlPinUnLock, plugIn, reader, appName, pinId, pinName, globalPin);
        }

        private static GlobalCardControlArgs pinEvent(ControlCode code, string plugIn, string reader, string appName, string pinId, string pinName, bool globalPin)
        {
            return new GlobalCardControlArgs(code, new NameValueCollection {
                { "PLUGIN", plugIn }, { "READER", reader }, { "AID", appName },
                { "PINID", pinId }, { "PINNAME", pinName }, { "GLOBALPIN", globalPin.ToString() } });
        }
    }

    /// <summary>
    /// A notification for the host to show for Timeout milliseconds.
    /// </summary>
    public class NotifyShowEventArgs : EventArgs
    {
        public NotifyShowEventArgs(string title, string[] lines, NotifyImages image, int timeoutMs)
        {
            Title = title;
            Lines = lines;
            Image = image;
            Timeout = timeoutMs;
        }

        public string Title { get; }

        public string[] Lines { get; }

        public NotifyImages Image { get; }

        public int Timeout { get; }
    }
}
