/*
 * Reports errors as a message with arguments, optionally with the exception.
 */
using System;

namespace NorneVia.Common.Abstractions
{
    public interface ITordeniaLogger
    {
        void Error(string errorMessage, params object[] args);
        void Error(Exception ex, string errorMessage, params object[] args);
    }
}
