/*
 * Thrown when Subversion info yields an empty file URI.
 */
using System;

namespace Addin.Logic
{
    public class EmptySvnFileUriException : Exception
    {
        public EmptySvnFileUriException()
            : base("Empty svn file URI.")
        { }
    }
}
