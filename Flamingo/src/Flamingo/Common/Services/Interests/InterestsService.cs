/*
 * Sends and withdraws interests toward a phone under the current session, reading the session id
 * from ISession on each call. Both methods send one request DTO through WrapException with
 * ServiceUtils.WrapException and resume off the captured context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Utils;
using Network.Services;
using Tango.API.Interests.Data;

namespace Flamingo.Common.Services.Interests
{
    public class InterestsService
    {
        private readonly ISession _session;
        private readonly InterestsApiService _interestsService;

        public InterestsService(ISession session, InterestsApiService interestsService)
        {
            _session = session;
            _interestsService = interestsService;
        }

        /// <summary>
        /// Sends an interest; Item1 is the interest, Item2 the new balance as the server wrote it.
        /// </summary>
        public async Task<Tuple<Interest, string>> Ping(string phone, string interestPeriodId, CancellationToken cancellationToken)
        {
            // The session id is read when the request is built, so a later login is picked up
            // without recreating the service.
            var request = new SendInterestRequest
            {
                Session = _session.SessionId,
                Phone = phone,
                InterestPeriodId = interestPeriodId
            };

            var result = await _interestsService.SendInterest(request)
                .WrapException(ServiceUtils.WrapException)
                .ConfigureAwait(continueOnCapturedContext: false);

            // The server's DTO is copied into Flamingo's own Interest, while NewBalance stays the
            // raw, unparsed string.
            return new Tuple<Interest, string>(new Interest(result.Interest), result.NewBalance);
        }

        public async Task<Unit> UnPing(string phone, CancellationToken cancellationToken)
        {
            var request = new RemoveInterestRequest { Session = _session.SessionId, Phone = phone };

            await _interestsService.RemoveInterest(request)
                .WrapException(ServiceUtils.WrapException)
                .ConfigureAwait(continueOnCapturedContext: false);

            // Unit.Nothing gives UnPing a result type, like Ping has.
            return Unit.Nothing;
        }
    }
}
