/*
 * Exercises the shared library without the UI: input validation, LoginManager and SerialManager
 * calls, the SyncHelper database sync, and the status mappings on the models. Each test starts
 * from Stand.Reset. Stand.Token supplies an access token, while Stand.Data and Stand.Lock read the
 * server's records; Stand.Data given a callback changes them. Repository is the local store the
 * sync fills and the tests inspect.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using _jalmeVio.SQL;
using Fed.Constants;
using Fed.Helpers;
using Fed.Managers;
using Fed.Models;
using Fed.Models.ServerResponses;
using Fed.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        public LibraryTests()
        {
            Stand.Reset();
        }

        [Fact]
        public void Validations_GiveTheMessageOfTheFirstRuleBroken()
        {
            string message;
            // Whitespace and null both count as an empty email, and a domain without a dot is
            // invalid; surrounding spaces do not stop a valid address. Passwords must have 6 to 20
            // characters, so 21 fails and 20 passes.
            Assert.False(Validations.EmailValidation("   ", out message));
            Assert.Equal(Messages.EmptyEmailMessage, message);
            Assert.False(Validations.EmailValidation(null, out message));
            Assert.Equal(Messages.EmptyEmailMessage, message);
            Assert.False(Validations.EmailValidation("user@example", out message));
            Assert.Equal(Messages.InvalidEmailMessage, message);
            Assert.True(Validations.EmailValidation(" user@example.com ", out message));

            Assert.False(Validations.PasswordValidation("", out message));
            Assert.Equal(Messages.EmptyPasswordMessage, message);
            Assert.False(Validations.PasswordValidation("12345", out message));
            Assert.Equal(Messages.InvalidPasswordMessage, message);
            Assert.False(Validations.PasswordValidation(new string('x', 21), out message));
            Assert.True(Validations.PasswordValidation(new string('x', 20), out message));

            Assert.False(Validations.ResetPasswordValidation(" ", out message));
            Assert.Equal(Messages.EmptyNewPasswordMessage, message);
            Assert.False(Validations.ResetPasswordValidation("12345", out message));
            Assert.Equal(Messages.InvalidPasswordMessage, message);
        }

        [Fact]
        public async Task LoginManager_SignsInAndOutAndResetsPasswords()
        {
            var manager = new LoginManager();
            var login = await manager.LoginAsync("manager@storage.test", "secret12");
            Assert.True(login.IsSuccess);

            var wrong = await manager.LoginAsync("manager@storage.test", "secret13");
            // A wrong password is expected to give 401, and a disabled account 403 with the
            // not-authorized message.
            Assert.Equal(401, wrong.StatusCode);
            Assert.False(wrong.IsSuccess);
            Stand.Disable("former@storage.test");
            var disabled = await manager.LoginAsync("former@storage.test", "secret12");
            Assert.Equal(403, disabled.StatusCode);
            Assert.Equal(Messages.NotAuthorizedMessage, disabled.Message);

            // LockServer's exchange-token replaces the account's Token with a new one, so the old
            // token is refused with 401. Logout then nulls Token, so the exchanged token is
            // refused as well.
            var exchanged = await manager.ExchangeTokenAsync(login.Data.AccessToken);
            Assert.True(exchanged.IsSuccess);
            Assert.Equal(401, (await new SerialManager().SyncAsync(login.Data.AccessToken)).StatusCode);
            Assert.True((await manager.LogoutAsync(exchanged.Data.AccessToken)).IsSuccess);
            Assert.Equal(401, (await new SerialManager().SyncAsync(exchanged.Data.AccessToken)).StatusCode);

            Assert.False((await manager.ForgotPasswordAsync("nobody@storage.test")).IsSuccess);
            // A known address gets a ResetToken written onto the first account, which the test
            // reads back from the server data.
            Assert.True((await manager.ForgotPasswordAsync("manager@storage.test")).Data.Success);
            var resetToken = (string)Stand.Data()["Accounts"][0]["ResetToken"];
            Assert.True((await manager.ResetPasswordAsync(resetToken, "newpass1")).IsSuccess);
            // LockServer clears ResetToken after a successful reset, so reusing the token is
            // refused and the manager is expected to report the link-expired message.
            Assert.Equal(Messages.LinkExpiredMessage, (await manager.ResetPasswordAsync(resetToken, "newpass2")).Message);
            Assert.True((await manager.LoginAsync("manager@storage.test", "newpass1")).IsSuccess);
        }

        [Fact]
        public async Task SerialManager_PagesPushesReportsOnboardsAndLogs()
        {
            var token = await Stand.Token();
            var serialManager = new SerialManager();
            // LockServer pages the onboarded locks by LockID. With three locks and two per page,
            // page 1 gives locks 1 and 2, and since 1*2 < 3 nextPage is 2. Page 2 skips two and
            // gives lock 3; 2*2 = 4 is not below 3, so nextPage is null. Lock 3 is the one
            // returned to the dropbox, which makes it the only report.
            var first = await serialManager.SyncAsync(token, null, 1, 2);
            Assert.Equal(new[] { 1, 2 }, first.Data.Locks.Select(x => x.LockID));
            Assert.Equal(2, first.Data.nextPage);
            var second = await serialManager.SyncAsync(token, null, 2, 2);
            Assert.Equal(new[] { 3 }, second.Data.Locks.Select(x => x.LockID));
            Assert.Null(second.Data.nextPage);
            Assert.Equal(3, second.Data.Reports.Single().LockID);

            var edit = new SerialCodeDetailsModel { LockID = 2, FacilityID = 1, SecondaryLockStatus = 1005, UnitNumber = "B1" };
            // Without page arguments numPerPage is 0, so LockServer answers with just the edited
            // locks, after copying status and unit number onto the stored one.
            var pushed = await serialManager.SyncAsync(token, new[] { edit }.ToList());
            Assert.Equal(1005, pushed.Data.Locks.Single().SecondaryLockStatus);
            Assert.Equal("B1", (string)Stand.Lock(2)["UnitNumber"]);

            var report = new SyncReportSendToModel { userId = 1, locks = new[] { new SyncReportListModel { LockID = 3, UpdateSecondaryLockStatusTo = 1001 } }.ToList() };
            // A nonzero UpdateSecondaryLockStatusTo rewrites the stored status; a zero would leave
            // lock 3 unchanged.
            Assert.True((await serialManager.EmailReportSyncAsync(token, new[] { report }.ToList())).IsSuccess);
            Assert.Equal(1001, (int)Stand.Lock(3)["SecondaryLockStatus"]);

            // NEW00004 is lock 4, known but not yet onboarded, and facility 2 exists, so it
            // activates with its unlock code. UNKNOWN1 matches no lock and comes back inactive.
            var onboard = await serialManager.ActivateLockSyncAsync(token, new[] { new OnboardLock { SerialCode = "NEW00004", FacilityID = 2 }, new OnboardLock { SerialCode = "UNKNOWN1", FacilityID = 2 } }.ToList());
            Assert.Equal(new[] { true, false }, onboard.Data.Locks.Select(x => x.Active));
            Assert.Equal("4567", onboard.Data.Locks[0].UnlockCode);
            Assert.Equal(2, (int)Stand.Lock(4)["FacilityID"]);

            Assert.True((await serialManager.LogRevealLockCombination(token, new[] { new Lock { LockID = 1, SerialCode = "NS000001" } }.ToList())).IsSuccess);
            Assert.Equal(1, (int)Stand.Data()["Reveals"].Single()["LockID"]);
        }

        [Fact]
        public async Task RestAPI_HonoursCancellation()
        {
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            // The token is cancelled before the call, so the request must fail with a cancellation
            // exception; ThrowsAnyAsync also accepts subclasses such as TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => new LoginManager().LoginAsync("manager@storage.test", "secret12", cancelled));
        }

        [Fact]
        public async Task FirstSync_FillsEveryTableAcrossPages()
        {
            // Adds 5000 onboarded locks (IDs 100 to 5099) to the three already onboarded, enough
            // to force the sync across several pages, so 5003 locks must arrive locally.
            Stand.Data(data => ((JArray)data["Locks"]).Add(Enumerable.Range(100, 5000).Select(x => new JObject { ["LockID"] = x, ["SerialCode"] = "BULK" + x, ["FacilityID"] = 1, ["SecondaryLockStatus"] = 1001, ["Status"] = 1 })));
            var result = await SyncHelper.SyncDatabaseAsync(await Stand.Token(), true);
            Assert.NotEmpty(result.SyncTime);
            Assert.True(result.AssignVacant);
            Assert.Equal(5003, Repository.Find<Lock>().Count);
            Assert.Equal(new[] { "A1", "A2", "B1" }, Repository.FindOne<Facility>(x => x.FacilityID == 1).UnitNumbers);
            Assert.Equal(new[] { 1, 2 }, Repository.FindOne<User>(x => x.UserId == 1).FacilityIDs);
            Assert.Equal(3, Repository.Find<Report>().Single().LockID);
        }

        [Fact]
        public async Task LaterSync_PushesStoredEditsAndAppliesTheAnswer()
        {
            var token = await Stand.Token();
            await SyncHelper.SyncDatabaseAsync(token, true);
            // A second sync with nothing stored to push is expected to return an empty SyncTime.
            Assert.Empty((await SyncHelper.SyncDatabaseAsync(token)).SyncTime);
            Stand.StoreEdit(2, 1005, "B1");

            // The stored edit is pushed and its queue row removed, and the server's answer
            // overwrites the local copy of lock 2.
            var result = await SyncHelper.SyncDatabaseAsync(token);
            Assert.NotEmpty(result.SyncTime);
            Assert.Equal(1005, (int)Stand.Lock(2)["SecondaryLockStatus"]);
            Assert.Empty(Repository.Find<SerialCodeDetailsModel>());
            Assert.Equal(3, Repository.Find<Lock>().Count);
            Assert.Equal("B1", Repository.FindOne<Lock>(x => x.LockID == 2).UnitNumber);
        }

        [Fact]
        public async Task StoredReports_AreSentFirstAndCleared()
        {
            // Both rows share RecordID 7, which ties the list entry to its report details.
            Repository.InsertOrReplace(new SyncReportDetailsModel { RecordID = 7, UserID = 1, FacilityID = 2 });
            Repository.InsertOrReplace(new SyncReportListModel { RecordID = 7, LockID = 3, FacilityID = 2, UpdateSecondaryLockStatusTo = 1007 });

            var result = await SyncHelper.SyncDatabaseAsync(await Stand.Token(), true);
            Assert.NotEmpty(result.SyncTime);
            // The stored report must be sent before the data is pulled. It sets lock 3 to 1007 and
            // logs an email, so lock 3 is no longer a dropbox return and no Report row comes back.
            Assert.Equal(1007, (int)Stand.Lock(3)["SecondaryLockStatus"]);
            Assert.Equal(3, (int)Stand.Data()["Emails"].Single()["Locks"][0]["LockID"]);
            Assert.Empty(Repository.Find<SyncReportDetailsModel>());
            Assert.Empty(Repository.Find<SyncReportListModel>());
            Assert.Empty(Repository.Find<Report>());
        }

        [Fact]
        public async Task Sync_RefusedOrOffline_KeepsStoredEdits()
        {
            var token = await Stand.Token();
            Stand.StoreEdit(2, 1005, "B1");
            var previous = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                // The offline attempt must fail with an empty SyncTime and keep the stored edit
                // for later.
                Assert.Empty((await SyncHelper.SyncDatabaseAsync(token, true)).SyncTime);
            }
            finally
            {
                WebRequest.DefaultWebProxy = previous;
            }

            Stand.Disable();
            var refused = await SyncHelper.SyncDatabaseAsync(token);
            // A refused sync must keep the stored edit locally, and lock 2 must keep 1004 on the
            // server.
            Assert.Empty(refused.SyncTime);
            Assert.Equal(Messages.NotAuthorizedMessage, refused.ErrorMessage);
            Assert.Single(Repository.Find<SerialCodeDetailsModel>());
            Assert.Equal(1004, (int)Stand.Lock(2)["SecondaryLockStatus"]);
        }

        [Fact]
        public void StatusMapping_AgreesEverywhere()
        {
            // Range(1001, 8) covers codes 1001 to 1008, plus 0; each code's label must convert
            // back to the same code and read the same on Lock and Report.
            foreach (var code in Enumerable.Range(1001, 8).Append(0))
            {
                var label = new Lock { SecondaryLockStatus = code }.StatusLabel;
                Assert.Equal(code, StatusHelper.NameToCodeConverter(label));
                Assert.Equal(label, new Report { SecondaryLockStatus = code }.StatusLabel);
            }

            // A lock with status 1003 shows no unit number even when one is stored.
            Assert.Equal(string.Empty, new Lock { SecondaryLockStatus = 1003, UnitNumber = "101" }.UnitNumberString);
            Assert.Equal("A2", new Lock { SecondaryLockStatus = 1004, UnitNumber = "A2" }.UnitNumberString);
            Assert.Equal("Lock deactivated.", new Lock { Status = 1 }.Message);
            Assert.Contains("non-payment", new Lock { Status = 2 }.Message);
            Assert.Equal(new Lock { Status = 5 }.Message, new LockModel { Status = 5 }.Message);

            // Nothing counts unless IsChanged is set. Available outranks lost (1001), lost
            // outranks in use (1002), in use with damage gives 1006 and damage alone 1007.
            Assert.Equal(0, new Report { IsAvailable = true }.UpdateSecondaryLockStatusTo);
            Assert.Equal(1001, new Report { IsChanged = true, IsAvailable = true, IsLost = true }.UpdateSecondaryLockStatusTo);
            Assert.Equal(1002, new Report { IsChanged = true, IsLost = true, InUse = true }.UpdateSecondaryLockStatusTo);
            Assert.Equal(1006, new Report { IsChanged = true, InUse = true, IsDamaged = true }.UpdateSecondaryLockStatusTo);
            Assert.Equal(1007, new Report { IsChanged = true, IsDamaged = true }.UpdateSecondaryLockStatusTo);
            Assert.Equal(0, new Report { IsChanged = true }.UpdateSecondaryLockStatusTo);
        }
    }
}
