/*
 * Callback types for state-change notices flagged by isStart, and for exceptions.
 */
using System;

namespace App.DataAccess
{
    public delegate void StateChangedHandler(bool isStart, object args);

    public delegate void ErrorHandler(Exception ex);
}
