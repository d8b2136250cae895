/*
 * Defines the exception raised when no sudoku can be found, with an optional message.
 */
using System;

namespace Projekt.Hry
{

    class SudokuNotFoundException : Exception
    {

        public SudokuNotFoundException()
            : base() { }

        public SudokuNotFoundException(String message)
            : base(message) { }

    }

}
