using Network.Services;

namespace Flamingo.Common.Services.Dashboard
{
    /// <summary>
    /// Dashboard calls for the current session; DashboardSystem holds it, and nothing calls it yet.
    /// </summary>
    public class DashboardService
    {
        private readonly ISession _session;
        private readonly DashboardApiService _dashboardService;

        public DashboardService(ISession session, DashboardApiService dashboardService)
        {
            _session = session;
            _dashboardService = dashboardService;
        }
    }
}
