// Stand-in for the exceptions of the SharpSvn library (a Windows mixed-mode assembly Mono cannot
// load): the "svn: E155004: ..." lines of the svn program become these, with Subversion's own
// error numbers.
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SharpSvn
{
    /// <summary>Subversion's error numbers (svn_error_codes.h); any other number is kept as is.</summary>
    public enum SvnErrorCode
    {
        SVN_ERR_ENTRY_NOT_FOUND = 150000,
        SVN_ERR_WC_OBSTRUCTED_UPDATE = 155000,
        SVN_ERR_WC_LOCKED = 155004,
        SVN_ERR_WC_NOT_WORKING_COPY = 155007,
        SVN_ERR_WC_BAD_ADM_LOG = 155009,
        SVN_ERR_FS_PATH_ALREADY_LOCKED = 160035,
        SVN_ERR_FS_LOCK_EXPIRED = 160041,
        SVN_ERR_FS_OUT_OF_DATE = 160042,
        SVN_ERR_RA_NOT_AUTHORIZED = 170001,
        SVN_ERR_RA_NOT_LOCKED = 170007,
        SVN_ERR_RA_DAV_REQUEST_FAILED = 175002,
        SVN_ERR_CLIENT_MISSING_LOCK_TOKEN = 195013,
        SVN_ERR_CLIENT_NO_VERSIONED_PARENT = 195015,
        SVN_ERR_BASE = 200000,
        SVN_ERR_UNVERSIONED_RESOURCE = 200005,
        SVN_ERR_ILLEGAL_TARGET = 200009,
        SVN_ERR_CANCELLED = 200015
    }

    public class SvnException : Exception
    {
        static readonly Regex Problem = new Regex(@"^\w+: (?:warning: )?[EW](\d+): ", RegexOptions.Multiline);

        public SvnException(string message, SvnErrorCode code) : base(message) { SvnErrorCode = code; }

        public SvnErrorCode SvnErrorCode { get; private set; }

        /// <summary>
        /// Throws when the program failed or reported a problem. The program prints the chain of
        /// errors outermost first, and for several targets ends with a summary (E200009/E200000)
        /// after the per-target warnings, so the exception carries the innermost reported cause.
        /// </summary>
        internal static void ThrowIfFailed(int exitCode, string errorText)
        {
            var codes = Problem.Matches(errorText).Cast<Match>().Select(m => (SvnErrorCode)int.Parse(m.Groups[1].Value)).ToList();
            if (exitCode == 0 && codes.Count == 0)
                return;
            var causes = codes.Where(c => c != SvnErrorCode.SVN_ERR_ILLEGAL_TARGET && c != SvnErrorCode.SVN_ERR_BASE).ToList();
            var code = (causes.Count > 0 ? causes : codes).DefaultIfEmpty().Last();
            // "Connection refused" is errno 111 here; the Windows library reports it as 730061
            // (APR's system-error base 720000 + WSAECONNREFUSED 10061).
            throw Create((int)code == 111 ? (SvnErrorCode)730061 : code, errorText.Trim());
        }

        internal static SvnException Create(SvnErrorCode code, string message)
        {
            switch (code)
            {
                case SvnErrorCode.SVN_ERR_CANCELLED: return new SvnOperationCanceledException(message, code);
                case SvnErrorCode.SVN_ERR_WC_OBSTRUCTED_UPDATE: return new SvnObstructedUpdateException(message, code);
                case SvnErrorCode.SVN_ERR_WC_LOCKED: return new SvnWorkingCopyLockException(message, code);
                case SvnErrorCode.SVN_ERR_FS_OUT_OF_DATE: return new SvnFileSystemOutOfDateException(message, code);
                case SvnErrorCode.SVN_ERR_RA_NOT_AUTHORIZED: return new SvnAuthorizationException(message, code);
                case SvnErrorCode.SVN_ERR_CLIENT_MISSING_LOCK_TOKEN: return new SvnClientMissingLockTokenException(message, code);
                case SvnErrorCode.SVN_ERR_CLIENT_NO_VERSIONED_PARENT: return new SvnClientNoVersionedParentException(message, code);
                case SvnErrorCode.SVN_ERR_UNVERSIONED_RESOURCE: return new SvnInvalidNodeKindException(message, code);
            }
            // Otherwise by category: Subversion numbers its errors in blocks of 5000.
            switch ((int)code / 5000)
            {
                case 29: return new SvnInvalidNodeKindException(message, code);   // node kind
                case 30: return new SvnEntryException(message, code);            // entry
                case 31: return new SvnWorkingCopyException(message, code);      // working copy
                case 32:                                                          // file system: locks
                    if (code >= SvnErrorCode.SVN_ERR_FS_PATH_ALREADY_LOCKED && code <= SvnErrorCode.SVN_ERR_FS_LOCK_EXPIRED)
                        return new SvnFileSystemLockException(message, code);
                    break;
                case 34: case 35: case 36: case 42: case 46:                      // ra, ra_dav, ra_local, ra_svn, ra_serf
                    return new SvnRepositoryIOException(message, code);
                case 44: return new SvnAuthorizationException(message, code);    // authz
            }
            return new SvnException(message, code);
        }
    }

    public class SvnOperationCanceledException : SvnException { public SvnOperationCanceledException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnWorkingCopyException : SvnException { public SvnWorkingCopyException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnWorkingCopyLockException : SvnException { public SvnWorkingCopyLockException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnObstructedUpdateException : SvnException { public SvnObstructedUpdateException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnFileSystemOutOfDateException : SvnException { public SvnFileSystemOutOfDateException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnFileSystemLockException : SvnException { public SvnFileSystemLockException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnAuthorizationException : SvnException { public SvnAuthorizationException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnRepositoryIOException : SvnException { public SvnRepositoryIOException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnClientNoVersionedParentException : SvnException { public SvnClientNoVersionedParentException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnClientMissingLockTokenException : SvnException { public SvnClientMissingLockTokenException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnInvalidNodeKindException : SvnException { public SvnInvalidNodeKindException(string m, SvnErrorCode c) : base(m, c) { } }
    public class SvnEntryException : SvnException { public SvnEntryException(string m, SvnErrorCode c) : base(m, c) { } }
}
