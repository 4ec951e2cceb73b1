/*
 * Runs ping and unping requests for interests through RequestFacade, then records the outcome: a
 * ping updates the session balance and logs a "Pings" analytics event, while an unping logs only
 * the event.
 */
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Analytics.GoogleAnalytics;
using Flamingo.Common.Facades;
using Flamingo.Common.Services.Interests;
using Flamingo.Common.Utils;

namespace Flamingo.Common.Systems
{
    public class InterestsSystem
    {
        readonly InterestsService _interestsService;
        readonly RequestFacade _requestFacade;
        readonly Session _session;
        readonly IAnalyticsService _googleAnalytics;

        public InterestsSystem(InterestsService interestsService, RequestFacade requestFacade, Session session,
            IAnalyticsService googleAnalytics)
        {
            _interestsService = interestsService;
            _requestFacade = requestFacade;
            _session = session;
            _googleAnalytics = googleAnalytics;
        }

        public async Task<Interest> Ping(string phone, string interestPeriodId, CancellationToken token)
        {
            // The result is a pair: Item1 is the Interest and Item2 the new balance as a string.
            // If Execute throws, neither the balance nor analytics is touched.
            var result = await _requestFacade.Execute(() => _interestsService.Ping(phone, interestPeriodId, token), token);
            // long.Parse throws on a non-numeric balance, after the request has completed and
            // before the event is logged.
            _session.Balance = long.Parse(result.Item2);
            _googleAnalytics.LogEvent("Pings", "Ping");
            return result.Item1;
        }

        public async Task UnPing(string phone, CancellationToken token)
        {
            await _requestFacade.Execute(() => _interestsService.UnPing(phone, token), token);
            _googleAnalytics.LogEvent("Pings", "Unping");
        }
    }
}
