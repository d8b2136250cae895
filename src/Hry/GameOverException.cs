/*
 * Declares an exception type whose constructors only pass an optional message to Exception.
 */
using System;

namespace Projekt.Hry
{
    class GameOverException : Exception
    {
        public GameOverException()
            : base()
        {
        }
        public GameOverException(string message)
            : base(message)
        {
        }

    }
}
