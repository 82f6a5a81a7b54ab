/*
 * Exception with no message or data, thrown to stop an operation early.
 */
using System;

namespace Ixvizo.Threading
{
    public sealed class AsyncOperationCancelException : Exception
    {
        public AsyncOperationCancelException()
        {
        }
    }
}
