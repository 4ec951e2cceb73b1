/*
 * Static helpers that hide the soft keyboard and load contact pictures through the contacts
 * provider. GetThumbnail reads the small photo blob stored with the contact and decodes it.
 * GetPhoto opens the full display photo as a stream and decodes that. Both return null when no
 * picture is found. Both parse contactId with long.Parse, so a non-numeric id throws
 * FormatException.
 */
using Android.Graphics;
using Android.Provider;
using Android.App;
using Android.Net;
using System.IO;
using Android.Content;
using Android.Views.InputMethods;

namespace Flamingo.Droid.Utils
{
    public class UIUtils
    {
        public UIUtils()
        {
        }

        public static void HideSoftKeyboard(Activity activity)
        {
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, HideSoftInputFlags.None);
        }

        public static Bitmap GetThumbnail(Activity activity, string contactId)
        {
            byte[] buffer = GetDrawableFromUri(activity, contactId);
            if (buffer == null)
            {
                return null;
            }

            return BitmapFactory.DecodeByteArray(buffer, 0, buffer.Length);
        }

        private static byte[] GetDrawableFromUri(Activity activity, string contactId)
        {
            // Appends the numeric id to the contacts URI, then the photo subdirectory, to address
            // that contact's stored photo.
            Android.Net.Uri contactUri = ContentUris.WithAppendedId(ContactsContract.Contacts.ContentUri, long.Parse(contactId));
            Android.Net.Uri photoUri = Android.Net.Uri.WithAppendedPath (contactUri, ContactsContract.Contacts.Photo.ContentDirectory);
            // Asks for a single column, so GetBlob(0) below reads exactly that column.
            var cursor = activity.ContentResolver.Query(photoUri, new string[] { "data15" }, null, null, null);
            if (cursor == null)
            {
                return null;
            }
            try
            {
                // Only the first row is read. An empty cursor or a null blob falls through to the
                // null return.
                if (cursor.MoveToFirst())
                {
                    byte[] thumbnailImageData = cursor.GetBlob(0);
                    if (thumbnailImageData != null)
                    {
                        return thumbnailImageData;
                    }
                }
            }
            finally
            {
                // Runs on every path, including the early return of the blob, so the cursor is
                // always closed.
                cursor.Close();
            }
            return null;
        }

        public static Bitmap GetPhoto(Activity activity, string contactId)
        {
            // A using block over a null stream is allowed, so the null case returns null without a
            // dispose call.
            using (Stream inputStream = DisplayPhoto(activity, long.Parse(contactId)))
                return inputStream == null ? null : BitmapFactory.DecodeStream(inputStream);
        }

        private static Stream DisplayPhoto(Activity activity, long contactId)
        {
            var contactUri = ContentUris.WithAppendedId(ContactsContract.Contacts.ContentUri, contactId);
            Android.Net.Uri photoUri = Android.Net.Uri.WithAppendedPath(contactUri, ContactsContract.Contacts.Photo.DisplayPhotoContentDirectory);
            try
            {
                // Any failure to open the display photo, such as a contact without one, is caught
                // below and turned into null.
                var fd = activity.ContentResolver.OpenAssetFileDescriptor(photoUri, "r");
                return fd.CreateInputStream();
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
