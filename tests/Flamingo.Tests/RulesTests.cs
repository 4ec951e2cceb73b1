/*
 * Tests three pieces of client logic by their results alone. ServiceUtils.WrapException turns a
 * server error body into a typed exception, RequestFacade.Execute reacts to each exception type,
 * and ByteUtils.DevideByteArray splits a byte array. Execute is driven through TestFacade, whose
 * overridden hooks record a word in Calls instead of doing real work, so each assertion compares
 * that list with the hooks expected to fire.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.MessageProcessing;
using Flamingo.Common.Services;
using Flamingo.Common.Services.Auth;
using Flamingo.Common.Services.Dashboard;
using Flamingo.Common.Utils;
using Network.Api;
using Xunit;

namespace Flamingo.Tests
{
    public class RulesTests
    {
        [Fact]
        public void WrapExceptionMapsEachCodeAndTheFirstMatchWins()
        {
            // Each pair is an error code as the server sends it and the exception type it must
            // become; the last entry stands for any unknown code, which must fall back to
            // AppException.
            var codes = new[]
            {
                Tuple.Create("E_SESSION_EXPIRED", typeof(SessionLostException)),
                Tuple.Create("E_LOGIN_FAILED", typeof(InvalidInstallException)),
                Tuple.Create("E_UNAUTHORIZED", typeof(UnauthorizedException)),
                Tuple.Create("E_INVALID_VERIFICATION_CODE", typeof(InvalidVerificationCodeException)),
                Tuple.Create("E_NOT_ENOUGH_BALANCE", typeof(NotEnoughBalanceException)),
                Tuple.Create("E_BONUS_IS_NOT_AVALABLE", typeof(BonusIsNotAvailableException)),
                Tuple.Create("E_TO_MANY_REGISTRATION_ATTEMPS", typeof(TooManyRegistrationAttemptsException)),
                Tuple.Create("E_SOMETHING_ELSE", typeof(AppException)),
            };
            foreach (var code in codes)
            {
                // The body is JSON such as {"error":"E_LOGIN_FAILED"}, and the wrapped exception's
                // message must still carry the code.
                var wrapped = ServiceUtils.WrapException(new ServerException("{\"error\":\"" + code.Item1 + "\"}"));
                Assert.IsType(code.Item2, wrapped);
                Assert.Contains(code.Item1, wrapped.Message);
            }

            // With two codes in one message, text order does not decide: E_SESSION_EXPIRED wins
            // though written second, so WrapException checks codes in its own fixed order, with
            // session loss and failed login before the others.
            Assert.IsType<SessionLostException>(ServiceUtils.WrapException(new ServerException("E_UNAUTHORIZED E_SESSION_EXPIRED")));
            Assert.IsType<InvalidInstallException>(ServiceUtils.WrapException(new ServerException("E_NOT_ENOUGH_BALANCE E_LOGIN_FAILED")));
            // Any exception that is not a ServerException comes back as the same instance,
            // unwrapped.
            var other = new IOException("disk");
            Assert.Same(other, ServiceUtils.WrapException(other));
        }

        [Fact]
        public async Task ExecuteRecoversFromLostSessionOrInstallAndCancelsOnOtherErrors()
        {
            var facade = new TestFacade(null);
            var runs = 0;
            // The first run yields and then throws, so the failure arrives asynchronously; Execute
            // calls Reconnect and runs the delegate again, which returns 2.
            Assert.Equal(2, await facade.Execute(async () => { await Task.Yield(); if (++runs == 1) throw new SessionLostException("s"); return runs; }, CancellationToken.None));
            runs = 0;
            // Here the returned task is already faulted; InvalidInstallException leads to
            // Reinstall and a second run that returns 2.
            Assert.Equal(2, await facade.Execute(() => ++runs == 1 ? Task.FromException<int>(new InvalidInstallException("i")) : Task.FromResult(runs), CancellationToken.None));
            // Calls is not cleared between the two Execute calls, so it holds one hook from each
            // in order.
            Assert.Equal(new[] { "reconnect", "reinstall" }, facade.Calls);

            // Each exception must end as OperationCanceledException, and the paired word is the
            // only hook it may fire; null means BonusIsNotAvailableException fires none.
            var cancelling = new[]
            {
                Tuple.Create((Exception)new UnauthorizedException("u"), "unauthorized"),
                Tuple.Create((Exception)new NotEnoughBalanceException("b"), "balance"),
                Tuple.Create((Exception)new BonusIsNotAvailableException("n"), (string)null),
                Tuple.Create((Exception)new WebException("w"), "internet"),
                Tuple.Create((Exception)new InvalidOperationException("x"), "unhandled"),
            };
            foreach (var c in cancelling)
            {
                facade.Calls.Clear();
                await Assert.ThrowsAsync<OperationCanceledException>(() => facade.Execute(() => Task.FromException<int>(c.Item1), CancellationToken.None));
                Assert.Equal(c.Item2 == null ? new string[0] : new[] { c.Item2 }, facade.Calls);
            }

            facade.Calls.Clear();
            var tooMany = new TooManyRegistrationAttemptsException("t");
            // TooManyRegistrationAttemptsException is not turned into a cancellation: the same
            // instance reaches the caller and no hook fires.
            Assert.Same(tooMany, await Assert.ThrowsAsync<TooManyRegistrationAttemptsException>(() => facade.Execute(() => Task.FromException<int>(tooMany), CancellationToken.None)));
            Assert.Empty(facade.Calls);
        }

        [Fact]
        public void DevideByteArrayCutsIntoPartsOfAtMostTheSize()
        {
            // 300 bytes cut at 128 give 128, 128 and 44, and joining the parts again must give
            // back the input bytes in order.
            var data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var parts = ByteUtils.DevideByteArray(data, 128);
            Assert.Equal(new[] { 128, 128, 44 }, parts.Select(p => p.Length));
            Assert.Equal(data, parts.SelectMany(p => p));

            // A length that is an exact multiple gives one part, with no empty trailing part.
            Assert.Single(ByteUtils.DevideByteArray(new byte[128], 128));
            // When the size exceeds the length, the input array itself is returned as the only
            // part.
            Assert.Same(data, Assert.Single(ByteUtils.DevideByteArray(data, 301)));
            // Empty input yields a single empty part rather than no parts.
            Assert.Empty(Assert.Single(ByteUtils.DevideByteArray(new byte[0], 116)));
        }
    }
}
