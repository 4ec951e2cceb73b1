/*
 * Builds each service's root from the server URL and the stage set through SetStage. Each property
 * computes its string on every read, so the environment variable and stage are looked up anew each
 * time.
 */
using System;

namespace Network.Api
{
    /// <summary>
    /// Service roots: server URL + "/" + stage + "/" + service. The server URL is read from the
    /// FLAMINGO_SERVER_URL environment variable.
    /// </summary>
    public static class NetworkConfig
    {
        private const string DefaultServerUrl = "http://localhost:5080";

        private static string _stage;

        public static void SetStage(string stage)
        {
            _stage = stage;
        }

        public static string ServerUrl
        {
            // A trailing slash is trimmed, so exactly one slash comes before the stage.
            get { return (Environment.GetEnvironmentVariable("FLAMINGO_SERVER_URL") ?? DefaultServerUrl).TrimEnd('/'); }
        }

        public static string AuthorizationServiceUri => ServiceUri("authorization");
        public static string MessagingServiceUri => ServiceUri("messaging");
        public static string InterestsServiceUri => ServiceUri("interests");
        public static string RelationshipsApiServiceUri => ServiceUri("relationships");
        public static string PushApiServiceUri => ServiceUri("push");
        public static string DashboardApiServiceUri => ServiceUri("dashboard");

        private static string ServiceUri(string service)
        {
            // If no stage is set, the null _stage concatenates as empty, leaving an empty path
            // segment.
            return ServerUrl + "/" + _stage + "/" + service;
        }
    }
}
