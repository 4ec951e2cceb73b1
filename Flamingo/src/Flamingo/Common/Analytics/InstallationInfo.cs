namespace Flamingo.Common.Analytics
{

    /// <summary>
    /// Анализ установок
    /// </summary>
    public class InstallationInfo
    {

        /// <summary>
        /// Attribution status as delivered with the install data.
        /// </summary>
        public string AfStatus;

        /// <summary>
        /// Message that accompanies AfStatus.
        /// </summary>
        public string AfMessage;

        /// <summary>
        /// media_source
        /// </summary>
        public string MediaSource;

        /// <summary>
        /// campaign
        /// </summary>
        public string Campaign;

        /// <summary>
        /// click_id
        /// </summary>
        public string ClickId;

        /// <summary>
        /// af_siteid
        /// </summary>
        public string AfSiteid;

        /// <summary>
        /// af_sub1
        /// </summary>
        public string AfSub1;

        /// <summary>
        /// af_sub2
        /// </summary>
        public string AfSub2;

        /// <summary>
        /// af_sub3
        /// </summary>
        public string AfSub3;

        /// <summary>
        /// af_sub4
        /// </summary>
        public string AfSub4;

        /// <summary>
        /// af_sub5
        /// </summary>
        public string AfSub5;

        /// <summary>
        /// click_time
        /// </summary>
        public string ClickTime;

        /// <summary>
        /// install_time
        /// </summary>
        public string InstallTime;

        /// <summary>
        /// Agency
        /// </summary>
        public string Agency;

        /// <summary>
        /// is_fb
        /// </summary>
        public string IsFb;

        /// <summary>
        /// Adgroup
        /// </summary>
        public string Adgroup;

        /// <summary>
        /// AdgroupId
        /// </summary>
        public string AdgroupId;

        /// <summary>
        /// CampaignId
        /// </summary>
        public string CampaignId;

        /// <summary>
        /// Adset
        /// </summary>
        public string Adset;

        /// <summary>
        /// AdsetId
        /// </summary>
        public string AdsetId;

        /// <summary>
        /// AdId
        /// </summary>
        public string AdId;

    }

}
