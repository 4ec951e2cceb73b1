/*
 * Wraps a single phone number of a contact together with the state the app tracks for it: the
 * active Interest, any in-flight ping task, friend status, last use and colour. The status
 * properties are computed from Interest and PingTask and are never stored. Two factories build
 * special entries that do not come from the address book.
 */
using System;
using System.Threading.Tasks;

using Flamingo.Common.Services.Interests;
using Flamingo.Common.Utils;

namespace Flamingo.Common.Contacts
{
    public class InterestContact
    {
        public InterestContact(string id, string name, Phone phone, bool hasImage)
        {
            Id = id;
            Name = name;
            Phone = phone;
            HasImage = hasImage;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public Phone Phone { get; private set; }

        public Interest Interest { get; set; }

        public Task PingTask { get; set; }

        public bool HasImage { get; private set; }

        public bool IsFlamingoFriend { get; set;}

        public DateTime? LastUsedTime { get; set; }

        public string AssociatedColorHex { get; set; }
        
        public bool IsSystemContact { get; private set; }

        public bool IsUnknownContact { get; private set; }

        /// <summary>
        /// Expired and pinged are exclusive whenever an Interest is present, and both are false
        /// when it is absent.
        /// </summary>
        public bool IsExpired
        {
            get { return Interest != null && Interest.Expired;}
        }

        public bool IsPinged
        {
            get { return Interest != null && !Interest.Expired; }
        }

        /// <summary>
        /// Connection comes straight from the Interest and ignores whether the Interest has
        /// expired.
        /// </summary>
        public bool IsConnected
        {
            get { return Interest != null && Interest.Connected; }
        }

        public bool HasTaskInProgress
        {
            get { return PingTask != null; }
        }

        /// <summary>
        /// True only when there is neither an Interest nor a pending PingTask.
        /// </summary>
        public bool IsNeverPinged
        {
            get { return Interest == null && !HasTaskInProgress; }
        }

        /// <summary>
        /// Builds uppercase initials from the space-separated words of Name. Empty pieces from
        /// repeated spaces are skipped, so "ab  cd" gives "AC".
        /// </summary>
        public string ShortName
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return string.Empty;
                }
                var result = string.Empty;
                var names = Name.Split(' ');
                foreach(var name in names)
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        result += name.Replace(" ", string.Empty).Substring(0, 1);
                    }
                }
                return result.ToUpper();
            }
        }

        /// <summary>
        /// Every read builds a new instance with fixed id and phone, so two reads are never the
        /// same reference, which matters for reference-based checks such as Recent.Contains.
        /// </summary>
        public static InterestContact SystemContact
        {
            get
            {
                return new InterestContact("system-7788", "Gonzo", new Phone("-7788", string.Empty, string.Empty), false)
                {
                    IsSystemContact = true
                };
            }
        }

        /// <summary>
        ///     Create unknown flamingo friend. It's not a real system contact; its id is derived from the phone.
        /// </summary>
        public static InterestContact CreateUnknownFlamingoFriend(string phone)
        {
            // With phone "12345" the result has id "friend-12345", an empty Name and therefore an
            // empty ShortName, and the phone as both E164 and display number.
            if (string.IsNullOrEmpty(phone))
            {
                throw new ArgumentException("Phone can not be null or empty.");
            }
            return new InterestContact("friend-" + phone, string.Empty, new Phone(phone, phone, string.Empty), false)
                       {
                           IsFlamingoFriend = true, 
                           IsUnknownContact = true           
                       };
        }
    }
}
