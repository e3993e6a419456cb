/*
 * Lazily walks an exception's InnerException chain and yields each nested exception from the
 * outermost inward. The parent itself is never yielded, and a parent without an inner exception
 * yields nothing.
 */
using System;
using System.Collections.Generic;

namespace AcarsLib.Utils
{
    public class ExceptionHelper
    {
        public static IEnumerable<Exception> InnerExceptionIterator(Exception parent)
        {
            var sourceException = parent;

            for (;;)
                if (sourceException.InnerException != null)
                {
                    sourceException = sourceException.InnerException;
                    yield return sourceException;
                }
                else
                {
                    yield break;
                }
        }
    }
}
