/*
 * Stores one received message as a row, with sender number, text, time and a notification flag.
 * Values are set only through the constructor; the parameterless constructor meets the new()
 * constraint that FlamingoDB's DeleteItem and ClearTable require.
 */
using System;
using Flamingo.Data.BL.Contracts;
using SQLite.Net.Attributes;

namespace Flamingo.Data.BL
{
    public class IncomingMessage : BusinessEntityBase
    {
        /// <summary>
        /// Indexed because FlamingoDB filters and counts messages by From.
        /// </summary>
        [Indexed]
        public long From { get; private set; }
        public string Message { get; private set; }

        public DateTime Time { get; private set; }
        public bool Notification { get; private set; }

        public IncomingMessage(){}

        public IncomingMessage(string message, long from, DateTime time, bool notification)
        {
            Message = message;
            From = from;
            Time = time;
            Notification = notification;
        }
    }
}
