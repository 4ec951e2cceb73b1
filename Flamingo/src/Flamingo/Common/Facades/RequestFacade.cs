/*
 * Runs server requests through a shared retry and error-translation loop. Subclasses supply the
 * recovery and notification hooks.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Services.Auth;
using Flamingo.Common.Services.Dashboard;

namespace Flamingo.Common.Facades
{
    public abstract class RequestFacade
    {
        protected readonly AuthFacade AuthFacade;

        protected RequestFacade(AuthFacade authFacade)
        {
            AuthFacade = authFacade;
        }

        /// <summary>
        /// Loops until the task succeeds. A lost session triggers Reconnect and an invalid install
        /// triggers Reinstall, then the task runs again. There is no retry limit, so only
        /// cancellation or a non-recoverable error ends the loop. Other failures call their hook
        /// and come out as OperationCanceledException, except TooManyRegistrationAttemptsException,
        /// which is rethrown as is.
        /// </summary>
        public async Task<T> Execute<T>(Func<Task<T>> task, CancellationToken cancellationToken)
        {
            do
            {
                Func<Task> recovery;
                try
                {
                    return await task();
                }
                catch (SessionLostException)
                {
                    recovery = () => Reconnect(cancellationToken);
                }
                catch (UnauthorizedException ex)
                {
                    HandleUnauthorizedAccess();
                    throw new OperationCanceledException("Unauthorized access exception...", ex);
                }
                catch (InvalidInstallException)
                {
                    recovery = () => Reinstall(cancellationToken);
                }
                catch (NotEnoughBalanceException)
                {
                    HandleNotEnoughBalance();
                    throw new OperationCanceledException("Not enough balance, sorry...");
                }
                catch (BonusIsNotAvailableException)
                {
                    throw new OperationCanceledException("No bonus at this time, sorry...");
                }
                catch (TooManyRegistrationAttemptsException)
                {
                    // This catch comes before the generic handler, so the original exception
                    // reaches the caller instead of being wrapped.
                    throw;
                }
                catch (WebException ex)
                {
                    HandleNoInternetAccess();
                    throw new OperationCanceledException("No internet access...", ex);
                }
                catch (Exception ex)
                {
                    LogUnhandledExcception(ex);
                    throw new OperationCanceledException("Unhandled request exception.", ex);
                }
                // Checked only before a recovery step, so a cancelled token stops the retries
                // without attempting Reconnect or Reinstall.
                cancellationToken.ThrowIfCancellationRequested();
                // The recovery runs outside the try, so any exception it throws propagates
                // unwrapped and ends the loop.
                await recovery();
            } while (true);
        }

        protected abstract Task Reconnect(CancellationToken cancellationToken);

        protected abstract Task Reinstall(CancellationToken cancellationToken);

        protected abstract void HandleNoInternetAccess();

        protected abstract void HandleNotEnoughBalance();

        protected abstract void HandleUnauthorizedAccess();

        protected abstract void LogUnhandledExcception(Exception ex);
    }
}
