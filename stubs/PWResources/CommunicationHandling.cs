// Replacement of the maker's PWResources library: the message object of the two processes and its Base64 strings.
using System;
using System.Collections.Generic;
using System.Text;

namespace PWResources.CommunicationHandling
{
    public class EventHandlingObject
    {
        public enum EventType
        {
            ADDTAB, BANKINGMODE, BRINGTOFRONT, CHANGETITLE, CHANGEURL, CLOSE, CREATENEWTAB, DELETEPROXY,
            DESTROYBROWSER, DOWNLOAD_DELETION, DOWNLOAD_UILIST_REFRESH_CANCEL, FULLSCREEN, LOADINGSTATE,
            LOADRESOURCE, NEW_DOWNLOAD, NEW_DOWNLOAD_ALARM, OFF_TOPMOST, ON_TOPMOST, PING_IF_RECTANGLE_CHANGED,
            PRINT, READ_FORMS_WINDOW_HANDLE, SENDMESSAGEBOX, SENDTOBACK, SENDWHITELIST, SENDWINDOWHANDLE,
            SETPROXY, SETTAB, SETVISIBILITY, WHITELISTFAVORITESLINKS, WINDOW_SIZECHANGED,
            cmdBack, cmdForward, cmdStopLoading
        }

        public EventType eventType;
        public Dictionary<string, object> keyValues;

        public EventHandlingObject(EventType eventType, Dictionary<string, object> keyValues = null)
        {
            this.eventType = eventType;
            this.keyValues = keyValues ?? new Dictionary<string, object>();
        }
    }

    public static class Base64
    {
        public static string GetBase64FromString(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        public static string GetStringFromBase64(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
