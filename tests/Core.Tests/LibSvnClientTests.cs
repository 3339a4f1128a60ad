using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Core;
using Core.Exceptions;
using Utils;
using Xunit;

namespace Core.Tests
{
    /// <summary>A repository made by LibSvnClient.CreateRepository in a temp folder, and checkouts of it.</summary>
    sealed class Repo : IDisposable
    {
        /// <summary>
        /// Unique per instance, so separate runs do not share a folder.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "coretests-" + Guid.NewGuid().ToString("N"));
        // The add-in's client (owner window, the login user) and one with another user's credential.
        public readonly LibSvnClient Mine = new LibSvnClient((IWin32Window)null);
        public readonly LibSvnClient Bob = new LibSvnClient(new NetworkCredential("bob", ""));
        /// <summary>
        /// Collects notifications from the helpers and from tests' own calls, such as the Added
        /// notice for b.txt in the update test.
        /// </summary>
        public readonly List<NotificationArgs> Notices = new List<NotificationArgs>();
        /// <summary>
        /// Receives each call's out flag; its value is not read.
        /// </summary>
        bool cancelled;

        public Repo()
        {
            Directory.CreateDirectory(Dir);
            Mine.CreateRepository(Path.Combine(Dir, "repo"));
        }

        public string Checkout(LibSvnClient client, string name)
        {
            string wc = Path.Combine(Dir, name);
            client.Checkout(new Uri(Path.Combine(Dir, "repo")).AbsoluteUri, wc);
            return wc;
        }

        /// <summary>Checks out "one", adds and commits a.txt with the given text; returns its path.</summary>
        public string CommittedFile(string text)
        {
            // Uses the checkout "one", so a test calls this once and makes any other checkout
            // under another name.
            string file = Path.Combine(Checkout(Mine, "one"), "a.txt");
            File.WriteAllText(file, text);
            Mine.AddToSvn(file, Never, out cancelled);
            // a.txt becomes revision 1, which later asserts rely on.
            Commit(Mine, file, "first");
            return file;
        }

        public void Commit(LibSvnClient client, string path, string message)
        {
            client.Commit(path, message, Never, out cancelled, Notices.Add);
        }

        public SvnInfoResult Info(LibSvnClient client, string path)
        {
            return client.GetInfo(path, false, Never, out cancelled, Notices.Add);
        }

        public static bool Never() { return false; }

        public void Dispose()
        {
            // The recursive delete removes the repository and all checkouts.
            Directory.Delete(Dir, true);
        }
    }

    public class LibSvnClientTests
    {
        bool cancelled;

        static SvnToolResult Refusal(System.Action action)
        {
            // Fails unless the action throws exactly SvnToolException, then returns its ErrorCode
            // for the test to compare.
            return Assert.Throws<SvnToolException>(action).ErrorCode;
        }

        [Fact]
        public void AddSchedulesAFileAndCommitLogsItsMessage()
        {
            using (var repo = new Repo())
            {
                string file = Path.Combine(repo.Checkout(repo.Mine, "one"), "a.txt");
                File.WriteAllText(file, "text");
                var unversioned = repo.Info(repo.Mine, file);
                // Before the add, the file is unversioned inside a versioned folder.
                Assert.True(unversioned.IsNotVersioned.Value && unversioned.IsParentFolderUnderSvn);

                repo.Mine.AddToSvn(file, Repo.Never, out cancelled);
                Assert.True(repo.Info(repo.Mine, file).ScheduledToAddToSvn);
                // Quotes, a newline, a backslash and $HOME must reach the log unchanged.
                repo.Commit(repo.Mine, file, "say \"hi\"\n\\ $HOME");

                var log = repo.Mine.Log(file, 10, Repo.Never, out cancelled, repo.Notices.Add);
                Assert.Equal("say \"hi\"\n\\ $HOME", log.Single().Message);
                Assert.Equal(1, log[0].Revision);
                Assert.Equal(1, repo.Info(repo.Mine, file).Revision);
            }
        }

        [Fact]
        public void UpdateBringsAnotherWorkingCopysChangesAndReportsThem()
        {
            using (var repo = new Repo())
            {
                string file = repo.CommittedFile("one");
                // Bob checks out revision 1 before Mine commits revision 2.
                string other = repo.Checkout(repo.Bob, "two");
                File.WriteAllText(file, "two");
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(file), "b.txt"), "new");
                repo.Mine.AddToSvn(Path.Combine(Path.GetDirectoryName(file), "b.txt"), Repo.Never, out cancelled);
                // Committing the folder sends the a.txt edit and the added b.txt as one revision,
                // 2.
                repo.Commit(repo.Mine, Path.GetDirectoryName(file), "second");

                Assert.True(repo.Bob.GetRemoteInfo(Path.Combine(other, "a.txt"), Repo.Never, out cancelled, repo.Notices.Add).IsRemoteUpdated.Value);
                // Update returns the new revision as a string, and its notices report b.txt as
                // Added in Bob's copy.
                Assert.Equal("2", repo.Bob.Update(other, Repo.Never, out cancelled, repo.Notices.Add));
                Assert.Equal("two", File.ReadAllText(Path.Combine(other, "a.txt")));
                Assert.Contains(repo.Notices, n => n.Status == OperationStatus.Added && n.FileName == Path.Combine(other, "b.txt"));
            }
        }

        [Fact]
        public void CancellingStopsTheOperation()
        {
            using (var repo = new Repo())
            {
                string file = repo.CommittedFile("one");
                // A cancel query that always answers true makes the update stop with
                // UserCancelledOperation.
                Assert.Equal(SvnToolResult.UserCancelledOperation,
                    Refusal(() => repo.Mine.Update(file, () => true, out cancelled, repo.Notices.Add)));
            }
        }

        [Fact]
        public void RefusedConnectionIsReportedAsSuch()
        {
            using (var repo = new Repo())
            {
                // Nothing is expected to listen on loopback port 1, so the connection is refused.
                Assert.Equal(SvnToolResult.ConnectionFailed,
                    Refusal(() => repo.Mine.Checkout("svn://127.0.0.1:1/repo", Path.Combine(repo.Dir, "one"))));
            }
        }

        [Fact]
        public void LockRefusesAnotherUsersCommitAndLock()
        {
            using (var repo = new Repo())
            {
                string file = repo.CommittedFile("one");
                string other = Path.Combine(repo.Checkout(repo.Bob, "two"), "a.txt");
                // Mine's lock, with the comment "editing", blocks both Bob's commit (LockError)
                // and his own lock (DocumentIsLocked).
                repo.Mine.GetLock(file, false, "editing", Repo.Never, out cancelled, repo.Notices.Add);
                Assert.True(repo.Info(repo.Mine, file).IsFileLocked);

                File.WriteAllText(other, "bob's");
                Assert.Equal(SvnToolResult.LockError, Refusal(() => repo.Commit(repo.Bob, other, "bob")));
                Assert.Equal(SvnToolResult.DocumentIsLocked,
                    Refusal(() => repo.Bob.GetLock(other, false, null, Repo.Never, out cancelled, repo.Notices.Add)));
            }
        }

        [Fact]
        public void StealLockTakesTheLockOver()
        {
            using (var repo = new Repo())
            {
                string file = repo.CommittedFile("one");
                string other = Path.Combine(repo.Checkout(repo.Bob, "two"), "a.txt");
                repo.Mine.GetLock(file, false, null, Repo.Never, out cancelled, repo.Notices.Add);

                // true steals the lock, so Bob can then commit, and Mine's release of the lock it
                // no longer holds fails with LockError.
                repo.Bob.GetLock(other, true, null, Repo.Never, out cancelled, repo.Notices.Add);
                Assert.Equal("bob", repo.Info(repo.Bob, other).LockOwner);
                File.WriteAllText(other, "bob's");
                repo.Commit(repo.Bob, other, "bob");
                Assert.Equal(SvnToolResult.LockError, Refusal(() => repo.Mine.ReleaseLock(file, false, Repo.Never, out cancelled, repo.Notices.Add)));
            }
        }

        [Fact]
        public void NeedsLockPropertyIsSetReadAndDeleted()
        {
            using (var repo = new Repo())
            {
                string file = repo.CommittedFile("one");
                string value;
                // Deleting a property that is absent is allowed, so this runs before any set.
                repo.Mine.DeletePropertyIfExists(file, "svn:needs-lock");
                repo.Mine.SetPropertyValue(file, "svn:needs-lock", "*");
                repo.Mine.GetPropertyValue(file, "svn:needs-lock", out value);
                Assert.Equal("*", value);
                Assert.True(repo.Info(repo.Mine, file).PropertiesModified);

                repo.Mine.DeletePropertyIfExists(file, "svn:needs-lock");
                repo.Mine.GetPropertyValue(file, "svn:needs-lock", out value);
                // After the delete, GetPropertyValue yields null rather than a value.
                Assert.Null(value);
            }
        }

        [Fact]
        public void RevertRestoresTheCommittedText()
        {
            using (var repo = new Repo())
            {
                string file = repo.CommittedFile("one");
                File.WriteAllText(file, "changed");
                Assert.True(repo.Info(repo.Mine, file).IsModified);

                repo.Mine.Revert(file, Repo.Never, out cancelled);
                Assert.Equal("one", File.ReadAllText(file));
                Assert.False(repo.Info(repo.Mine, file).IsModified);
            }
        }

        [Fact]
        public void ExportWritesAnOlderRevision()
        {
            using (var repo = new Repo())
            {
                string file = repo.CommittedFile("one");
                File.WriteAllText(file, "two");
                repo.Commit(repo.Mine, file, "second");

                // The target folder ends with a separator; Export returns the written file's path,
                // here Dir plus a.txt, holding revision 1's text.
                string to = repo.Mine.Export(file, repo.Dir + Path.DirectorySeparatorChar, 1, Repo.Never, out cancelled, repo.Notices.Add);
                Assert.Equal(Path.Combine(repo.Dir, "a.txt"), to);
                Assert.Equal("one", File.ReadAllText(to));
            }
        }

        [Fact]
        public void ConcurrentEditsConflictUntilMarkedResolved()
        {
            using (var repo = new Repo())
            {
                string file = repo.CommittedFile("one");
                string other = Path.Combine(repo.Checkout(repo.Bob, "two"), "a.txt");
                File.WriteAllText(file, "mine");
                repo.Commit(repo.Mine, file, "mine");
                File.WriteAllText(other, "bob's");
                // Bob's copy is still at revision 1, so his commit is refused as out of date.
                Assert.Equal(SvnToolResult.DocumentOutOfDate, Refusal(() => repo.Commit(repo.Bob, other, "bob")));

                repo.Bob.Update(other, Repo.Never, out cancelled, repo.Notices.Add);
                var conflicted = repo.Info(repo.Bob, other);
                Assert.True(conflicted.IsConflicted.Value);
                // ConflictedMineFile holds Bob's local text and ConflictedNewFile the
                // repository's.
                Assert.Equal("bob's", File.ReadAllText(conflicted.ConflictedMineFile));
                Assert.Equal("mine", File.ReadAllText(conflicted.ConflictedNewFile));
                // While the file is conflicted the commit is refused with DocumentInConflict;
                // MarkAsResolved clears that, and the commit then goes through.
                Assert.Equal(SvnToolResult.DocumentInConflict, Refusal(() => repo.Commit(repo.Bob, other, "bob")));

                repo.Bob.MarkAsResolved(other);
                Assert.False(repo.Info(repo.Bob, other).IsConflicted.Value);
                repo.Commit(repo.Bob, other, "bob");
            }
        }
    }
}
