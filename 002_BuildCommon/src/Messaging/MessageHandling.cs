/*
 * Broadcasts a process-wide status message through a static event. Setting SystemMessage stores
 * the text and at once raises SystemMessageChanged on the calling thread with the new text wrapped
 * in SystemMessageChangedEventArgs.
 */
using System;

namespace Build.Common.Messaging
{
    public static class MessageHandling
    {
        public delegate void SystemMessageChangedHandler(SystemMessageChangedEventArgs e);

        private static string _systemMessage;

        /// <summary>
        /// Write-only: the stored text can be read only through the event arguments.
        /// </summary>
        public static string SystemMessage
        {
            set
            {
                _systemMessage = value;
                // Raised on every assignment, even when the text is unchanged or null.
                OnSystemMessageChanged(new SystemMessageChangedEventArgs(_systemMessage));
            }
        }

        /// Event that indicates changes in the system message
        public static event SystemMessageChangedHandler SystemMessageChanged;

        /// Raises the event for changes in the system message
        private static void OnSystemMessageChanged(SystemMessageChangedEventArgs systemMessageChangedEventArgs)
        {
            // With no subscribers the null-conditional call does nothing; otherwise each handler
            // runs before the setter returns.
            SystemMessageChanged?.Invoke(systemMessageChangedEventArgs);
        }
    }

    public class SystemMessageChangedEventArgs : EventArgs
    {
        private readonly string _systemMessage;

        public SystemMessageChangedEventArgs(string systemMessage)
        {
            _systemMessage = systemMessage;
        }

        public string SystemMessage
        {
            get { return _systemMessage; }
        }

    }
}
