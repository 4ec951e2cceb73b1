/*
 * Holds dashboard state (balance, friend count and daily bonus) alongside the dashboard service,
 * request facade and local notification provider passed to its constructor.
 */
using System.Collections.Generic;
using Flamingo.Common.Facades;
using Flamingo.Common.Notifications;
using Flamingo.Common.Services.Dashboard;
using Flamingo.Common.Utils;

namespace Flamingo.Common.Systems
{
    /// <summary>
    /// Nothing sets Balance, FriendsCount, DailyBonus or _bonuses yet, so they keep their default
    /// values: 0 and null.
    /// </summary>
    public class DashboardSystem
    {
        DashboardService _dashboardService;
        RequestFacade _requestFacade;
        ILocalNotificationProvider _notificationProvider;

        /// <summary>
        /// Private setters mean only this class can change these values; other code can only read
        /// them.
        /// </summary>
        public long Balance { get; private set; }
        public long FriendsCount { get; private set; }

        /// <summary>
        /// Kept private; unlike DailyBonus it is not exposed.
        /// </summary>
        IList<Bonus> _bonuses;

        public Bonus DailyBonus { get; private set; }

        public DashboardSystem(DashboardService dashboardService, RequestFacade requestFacade, ILocalNotificationProvider notificationProvider)
        {
            _dashboardService = dashboardService;
            _requestFacade = requestFacade;
            _notificationProvider = notificationProvider;
        }
    }
}
