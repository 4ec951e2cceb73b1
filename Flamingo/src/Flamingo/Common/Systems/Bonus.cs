/*
 * Converts a dashboard bonus from the API, whose fields arrive as strings, into a bonus type, an
 * availability time, a period and a balance.
 */
using System;
using Flamingo.Common.Utils;
using Tango.API.Dashboard.Data;

namespace Flamingo.Common.Systems
{
    public class Bonus
    {
        public Bonus(Tango.API.Dashboard.Data.Bonus bonus)
        {
            Type = GetTypeFromString(bonus.Type);
            // A null or empty availability is taken as DateTime.Now; a non-numeric value throws
            // from long.Parse, as it does for TimePeriod and Balance.
            AvalabilityDateTime = !string.IsNullOrEmpty(bonus.AvalabilityDateTime) ? StringUtils.FromUnixTime(long.Parse(bonus.AvalabilityDateTime)) : DateTime.Now;
            TimePeriod = !string.IsNullOrEmpty(bonus.TimePeriod) ? long.Parse(bonus.TimePeriod) : 0;
            Balance = string.IsNullOrEmpty(bonus.Balance) ? 0 : long.Parse(bonus.Balance);
        }

        public DateTime AvalabilityDateTime { get; set; }
        public long Balance { get; set; }
        public long TimePeriod { get; set; }
        public BonusType Type { get; set; }

        private static BonusType GetTypeFromString(string typeString)
        {
            // Matching ignores case, so "Daily" maps to Daily; a null type string throws.
            switch (typeString.ToLower())
            {
                case "facebook": return BonusType.Facebook;
                case "daily": return BonusType.Daily;
                default: return BonusType.Unknown;
            }
        }
    }
}
