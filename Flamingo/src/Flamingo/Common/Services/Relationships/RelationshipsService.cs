/*
 * Sends relationship requests to the API service, stamping each with the session id read from
 * ISession at call time and passing any failure through ServiceUtils.WrapException so callers see
 * its typed exceptions. UpdatePhonebook turns a PhoneBookDiff into string lists, and GetFriends
 * returns the server's friend list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Utils;
using static Flamingo.Common.Utils.PhoneBookUtils;
using Network.Services;

namespace Flamingo.Common.Services.Relationships
{
    public class RelationshipsService
    {
        readonly ISession _session;
        readonly RelationshipsApiService _relationshipsService;

        public RelationshipsService(ISession session, RelationshipsApiService relationshipsService)
        {
            _session = session;
            _relationshipsService = relationshipsService;
        }

        public async Task<Unit> UpdatePhonebook(PhoneBookDiff diff, CancellationToken cancellationToken)
        {
            // The full original phonebook is sent along with the added and removed phones, each
            // entry converted with its own ToString.
            var request = new Tango.API.Relationships.Data.UpdatePhonebookRequest
            {
                Phonebook = diff.OriginalPhonebook.Select(x => x.ToString()).ToList(),
                PhonesAdded = diff.PhonesAdded.Select(x => x.ToString()).ToList(),
                PhonesRemoved = diff.PhonesRemoved.Select(x => x.ToString()).ToList(),
                Session = _session.SessionId
            };

            await _relationshipsService.UpdatePhonebook(request).WrapException(ServiceUtils.WrapException);

            // Unit.Nothing gives callers a value-carrying task even though the response is
            // discarded.
            return Unit.Nothing;
        }

        /// <summary>
        /// Gets the friends.
        /// </summary>
        /// <returns>The friends.</returns>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<IList<string>> GetFriends(CancellationToken cancellationToken)
        {
            var request = new Tango.API.Relationships.Data.BaseRequest { Session = _session.SessionId };
            var response = await _relationshipsService.GetFriends(request).WrapException(ServiceUtils.WrapException);

            // The Items list from the response is returned directly rather than as a new list.
            return response.Items;
        }
    }
}
