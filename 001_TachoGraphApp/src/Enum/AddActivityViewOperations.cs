/*
 * Selects whether the activity view adds a new entry or edits one.
 */
using System;

namespace TachoGraphApp.Enum
{
    public enum AddActivityViewOperations
    {
        Add,
        Edit
    }
}
