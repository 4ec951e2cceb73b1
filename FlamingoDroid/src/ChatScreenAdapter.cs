/*
 * Supplies rows for a chat list, drawing each message as a bubble that fades over fifteen seconds
 * and then asking listeners to remove it. GetView shows either the outgoing or the incoming half
 * of a shared row layout and fills in the text. It sets progress and transparency from the time
 * elapsed since the message's StartedViewingAt. The caller's message list is stored as given, so
 * Count and the indexer see the owner's later changes. The fade only advances when the list asks
 * for views again.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Flamingo.Common.Contacts;

namespace Flamingo.Droid
{
    public class ChatScreenAdapter : BaseAdapter<ChatMessage>
    {
        /// <summary>
        /// Defaults to an empty handler so GetView can raise it without a null check; raised for a
        /// message whose fifteen-second display window has passed.
        /// </summary>
        public event Action<ChatMessage> MessageNeedsToBeRemoved = _ => { };

        private readonly IList<ChatMessage> _messages; 
        private readonly Activity _context;
        private readonly InterestContact _contact;

        public ChatScreenAdapter(Activity context, IList<ChatMessage> messages, InterestContact contact)
        {
            _context = context;
            _messages = messages;
            _contact = contact;
        }

        public override long GetItemId(int position)
        {
            // Position doubles as the id, so an id follows the slot, not the message, when earlier
            // messages are removed.
            return position;
        }

        public override int Count
        {
            get { return _messages.Count; }
        }

        public override ChatMessage this[int index]
        {
            get { return _messages[index]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            // Guards against a position past the current end of the list; the recycled view is
            // returned as is, which may be null.
            if (position >= _messages.Count)
                return view;

            var value = _messages[position];
            if (view == null)
                view = _context.LayoutInflater.Inflate(Resource.Layout.ChatItemRow, null);

            LinearLayout messageContent;
            TextView textView;
            ProgressBar progressBar;
            
            // Every row holds both bubbles; one is shown and the other hidden on each bind because
            // a recycled row keeps the previous message's visibility.
            if(value.Type == ChatMessage.MessageType.Outgoing)
            {
                view.FindViewById<RelativeLayout>(Resource.Id.outgoing_container).Visibility = ViewStates.Visible;
                view.FindViewById<RelativeLayout>(Resource.Id.incoming_container).Visibility = ViewStates.Gone;

                messageContent = view.FindViewById<LinearLayout>(Resource.Id.outgoing_content);
                textView = view.FindViewById<TextView>(Resource.Id.outgoing_text);
                progressBar = view.FindViewById<ProgressBar>(Resource.Id.outgoing_progressbar);
            } 
            else 
            {
                // Incoming and notification messages both use the incoming bubble.
                view.FindViewById<RelativeLayout>(Resource.Id.outgoing_container).Visibility = ViewStates.Gone;
                view.FindViewById<RelativeLayout>(Resource.Id.incoming_container).Visibility = ViewStates.Visible;

                messageContent = view.FindViewById<LinearLayout>(Resource.Id.incoming_content);
                textView = view.FindViewById<TextView>(Resource.Id.incoming_text);
                progressBar = view.FindViewById<ProgressBar>(Resource.Id.incoming_progressbar);
            }

            textView.Text = value.Text;

            if (value.Type == ChatMessage.MessageType.Incoming)
            {
                textView.Gravity = GravityFlags.Left;
                progressBar.Visibility = ViewStates.Visible;

                // Milliseconds since the viewing clock started; after 15000 the message is past
                // its window.
                var milisecondsViewing = (DateTime.Now - value.StartedViewingAt).TotalMilliseconds;
                if (milisecondsViewing <= 15000)
                {
                    // Progress is given in raw milliseconds, from 0 up to 15000.
                    progressBar.Progress = (int)milisecondsViewing;
                    // Alpha falls linearly from 255 to 55 across the window: at 7500 ms it is 255
                    // - 100 = 155, and at 15000 ms it is 255 - 200 = 55, so the bubble never
                    // becomes fully transparent.
                    var alpha = (int)(255 - milisecondsViewing / 75);

                    messageContent.SetBackgroundColor(Color.Argb(alpha, 54, 54, 54));
                    textView.SetTextColor(Color.Argb(alpha, 255, 255, 255));
                }
                else
                {
                    // Removal is left to subscribers of MessageNeedsToBeRemoved; this path sets no
                    // colours or progress for the row.
                    MessageNeedsToBeRemoved(value);
                }
            }
            else if (value.Type == ChatMessage.MessageType.Outgoing)
            {   
                textView.Gravity = GravityFlags.Right;
                progressBar.Visibility = ViewStates.Visible;

                // Same timing and fade as the incoming branch; only the colour and the right
                // alignment differ.
                var milisecondsViewing = (DateTime.Now - value.StartedViewingAt).TotalMilliseconds;
                if (milisecondsViewing <= 15000)
                {
                    progressBar.Progress = (int)milisecondsViewing;
                    var alpha = (int)(255 - milisecondsViewing / 75);

                    messageContent.SetBackgroundColor(Color.Argb(alpha, 71, 153, 111));
                    textView.SetTextColor(Color.Argb(alpha, 255, 255, 255));
                }
                else
                {
                    MessageNeedsToBeRemoved(value);
                }
            }
            else if (value.Type == ChatMessage.MessageType.Notification)
            {
                textView.Gravity = GravityFlags.Left;
                // Invisible rather than Gone keeps the bar's space in the layout.
                progressBar.Visibility = ViewStates.Invisible;

                var milisecondsViewing = (DateTime.Now - value.StartedViewingAt).TotalMilliseconds;
                if (milisecondsViewing <= 15000)
                {
                    var alpha = (int)(255 - milisecondsViewing / 75);

                    // The colour depends on whether the chat's contact is the system contact, not
                    // on the message itself.
                    messageContent.SetBackgroundColor(_contact.IsSystemContact ?
                                                  Color.Argb(alpha, 27, 197, 208) :
                                                  Color.Argb(alpha, 229, 114, 98));
                    textView.SetTextColor(Color.Argb(alpha, 255, 255, 255));
                } else {
                    MessageNeedsToBeRemoved(value);
                }
            }

            return view;
        }
    }
}
