namespace Flamingo.Common.Analytics
{
    /// <summary>
    /// Exposes install attribution data and launch tracking. Call InstallationInfoIsReady before
    /// relying on GetInstallationInfo.
    /// </summary>
    public interface IAppsFlyerService
    {
        /// <summary>
        /// Инфо об установке
        /// </summary>
        /// <returns>Инфо об установке</returns>
        InstallationInfo GetInstallationInfo();

        /// <summary>
        /// Готова ли инфа об установке?
        /// </summary>
        /// <returns>True, если готова</returns>
        bool InstallationInfoIsReady();

        /// <summary>
        /// Считает факт запуска приложения
        /// </summary>
        void TrackAppLaunch();

        /// <summary>
        /// Возвращает идентификатор сессии в аналитике.
        /// </summary>
        string AppsFlyerUid { get; }
    }
}
