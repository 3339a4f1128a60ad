/*
 * Checks the RTF text that AutoMH builds for every outcome of the listed automata and for every
 * SvnToolResult, so an enum value without its message fails here. Headlines are RTF: \b and \b0
 * turn bold on and off, and \line breaks the line.
 */
using System;
using Addin.Logic;
using Addin.Logic.Automata;
using Addin.Resources;
using Core.Exceptions;
using Xunit;

namespace AddinLogic.Tests
{
    public class MessageTests
    {
        [Fact]
        public void EveryResultOfEveryAutomatonHasItsMessage()
        {
            // Each operation paired with its automaton's Result enum; only the pairs listed here
            // are checked.
            var automata = new[]
            {
                Tuple.Create(MH.Op.CopyLink, typeof(CopyLinkAuto.Result)),
                Tuple.Create(MH.Op.ShowLog, typeof(ShowLogAuto.Result)),
                Tuple.Create(MH.Op.Commit, typeof(CommitAuto.Result)),
                Tuple.Create(MH.Op.Update, typeof(UpdateAuto.Result)),
                Tuple.Create(MH.Op.UpdateDocumentFolder, typeof(UpdateDocumentFolderAuto.Result)),
                Tuple.Create(MH.Op.ResolveConflicts, typeof(ResolveConflictsAuto.Result)),
                Tuple.Create(MH.Op.Revert, typeof(RevertAuto.Result)),
                Tuple.Create(MH.Op.Cleanup, typeof(CleanupAuto.Result)),
                Tuple.Create(MH.Op.GetLock, typeof(GetLockAuto.Result)),
                Tuple.Create(MH.Op.ReleaseLock, typeof(ReleaseLockAuto.Result)),
                Tuple.Create(MH.Op.ToggleNeedsLock, typeof(ToggleNeedsLockAuto.Result)),
                Tuple.Create(MH.Op.StealLock, typeof(StealLockAuto.Result)),
            };
            foreach (var automaton in automata)
            {
                foreach (object result in Enum.GetValues(automaton.Item2))
                {
                    // Values named Unknown are exempt from the check.
                    if (result.ToString() == "Unknown")
                        continue;
                    string message = AutoMH.GetMessage(automaton.Item1, result);
                    // Names starting with "Success" expect the completed headline with
                    // GetOperationName(op, true); every other name expects the "Cannot perform"
                    // headline with false.
                    string headline = result.ToString().StartsWith("Success")
                        ? string.Format(@"\b '{0}' operation completed successfully. \b0 \line ", MH.GetOperationName(automaton.Item1, true))
                        : string.Format(@"\b Cannot perform '{0}' operation. \b0 \line ", MH.GetOperationName(automaton.Item1, false));
                    Assert.StartsWith(headline, message);
                }
            }
            // Beyond the headline, two results are checked for their exact closing sentence.
            Assert.EndsWith("Document is already locked by you.", AutoMH.GetMessage(MH.Op.GetLock, GetLockAuto.Result.ErrorDocumentIsAlreadyLockedByMe));
            Assert.EndsWith("Document was not locked.", AutoMH.GetMessage(MH.Op.ReleaseLock, ReleaseLockAuto.Result.ErrorDocumentWasNotLocked));
        }

        [Fact]
        public void EverySubversionFailureCoreReportsHasItsMessage()
        {
            foreach (SvnToolResult result in Enum.GetValues(typeof(SvnToolResult)))
            {
                // Every failure code is checked under get lock, with no exception passed.
                if (result != SvnToolResult.Unknown)
                    Assert.StartsWith(@"\b Cannot perform 'get lock' operation.", AutoMH.GetMessage(MH.Op.GetLock, result, null));
            }
            Assert.EndsWith("Document is locked by somebody else.", AutoMH.GetMessage(MH.Op.GetLock, SvnToolResult.DocumentIsLocked, null));
            Assert.Contains("Locking error occurs.", AutoMH.GetMessage(MH.Op.GetLock, SvnToolResult.LockError, null));
            // For Unexpected, the exception's message follows "Internal error:" on a new RTF line.
            Assert.Contains(@"Internal error:\line svn: E000001", AutoMH.GetMessage(MH.Op.Commit, SvnToolResult.Unexpected, new Exception("svn: E000001")));
        }

        [Theory]
        [InlineData(@"C:\repo\new\report.docx")]
        [InlineData(@"C:\lines\budget.xlsx")]
        public void APathInAMessageReadsBackAsItWas(string path)
        {
            // Both paths hold backslash sequences such as "\lines" and "\new" that read like RTF
            // control words; the round trip through FormatPath and StripRtfToPlainText must give
            // the path back unchanged.
            Assert.Equal(path, Utils.RtfHelper.StripRtfToPlainText(Utils.RtfHelper.FormatPath(path)));
        }
    }
}
