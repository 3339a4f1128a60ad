/*
 * Exception type that adds nothing to Exception.
 */
using System;

namespace Addin.Logic
{
    public class SaveCancelledException : Exception
    {
    }
}
