/*
 * Drives the account lifecycle against AuthService and keeps its results in AppSettings and
 * Session. Install stores the phone and the returned install id. Verify and Login both need that
 * install id, and Login stores the resulting session id. The three state properties only check
 * whether those stored strings are non-empty.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Services.Auth;
using Flamingo.Common.Settings;
using Flamingo.Common.Utils;

namespace Flamingo.Common.Facades
{
    public class AuthFacade
    {
        private readonly AppSettings _settings;
        private readonly AuthService _authService;
        private readonly Session _session;

        public AuthFacade(AppSettings setting, AuthService authService, Session session)
        {
            _settings = setting;
            _authService = authService;
            _session = session;
        }

        public bool IsInstalled
        {
            get { return !string.IsNullOrEmpty(_settings.InstallId); }
        }

        public bool IsSessionValid
        {
            get { return !string.IsNullOrEmpty(_session.SessionId); }
        }

        /// <summary>
        /// Checks the same session id as IsSessionValid, so the two always agree.
        /// </summary>
        public bool IsVerified
        {
            get { return !string.IsNullOrEmpty(_session.SessionId); }
        }

        public async Task Login(CancellationToken cancellationToken)
        {
            _session.SessionId = await _authService.Login(_settings.InstallId, cancellationToken);
        }

        /// <summary>
        /// The phone is saved before the await, so if the service call throws, the new phone stays
        /// stored while InstallId keeps its old value. Unit is returned so the call can be wrapped
        /// by RequestFacade.Execute.
        /// </summary>
        public async Task<Unit> Install(string phone, CancellationToken cancellationToken)
        {
            _settings.Phone = phone;
            _settings.InstallId = await _authService.Install(phone, _settings.InstallReferrer, cancellationToken);
            return Unit.Nothing;
        }

        /// <summary>
        /// Returns the service's tuple unchanged and stores nothing in settings or session.
        /// </summary>
        public async Task<Tuple<Boolean, int>> Verify(int code, CancellationToken cancellationToken)  
        {
            return await _authService.ConfirmateBySms(_settings.InstallId, code, cancellationToken);
        }

        /// <summary>
        /// Uses the caller's install id and leaves the settings and the session unchanged.
        /// </summary>
        public async Task<Unit> Uninstall(string installId, CancellationToken cancellationToken)
        {
            await _authService.Uninstall(installId, cancellationToken);
            return Unit.Nothing;
        }
    }
}
