/*
 * Holds one chat message: its text, send time, kind, and the moment from which its on-screen
 * display time is counted.
 */
using Android.Runtime;
using System;

namespace Flamingo.Droid
{
    public class ChatMessage
    {
        public enum MessageType
        {
            Incoming,
            Outgoing,
            Notification
        }

        public ChatMessage(string text, DateTime date) : this(text, date, MessageType.Incoming)
        {
        }

        public ChatMessage(string text, DateTime date, MessageType type)
        {
            Text = text;
            DateSent = date;
            Type = type;
            // Incoming messages start their viewing clock when constructed; outgoing and
            // notification messages start it at their send time.
            StartedViewingAt = Type == MessageType.Incoming ? DateTime.Now : DateSent;
        }

        public MessageType Type { get; set; }
        public string Text { get; set; }
        public DateTime StartedViewingAt { get; set; }
        public DateTime DateSent { get; set; }

    }
}
