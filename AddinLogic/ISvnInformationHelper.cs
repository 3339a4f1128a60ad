/*
 * Queries Subversion for a path's local and remote info, MIME type, needs-lock flag and disk
 * status.
 */
using Core;

namespace Addin.Logic
{
    using System;

    public interface ISvnInformationHelper
    {
        SvnRemoteInfoResult SvnGetRemoteInfo(String path);

        SvnInfoResult SvnGetInfo(String path);

        String SvnGetCurrentMimeType(String path);

        Boolean SvnGetCurrentNeedsLock(String path);

        DocumentStatus.DiskStatusEnum SvnGetDiskStatus(String path);
    }
}
