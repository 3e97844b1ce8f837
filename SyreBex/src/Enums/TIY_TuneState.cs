/*
 * Tracks how far a TIY tune has progressed, from NotStarted (0) through InProgress to Completed
 * (2).
 */
namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

    public enum TIY_TuneState
        {
        NotStarted = 0,
        InProgress = 1,
        Completed = 2,
        }

    //-------------------------------------------------------------------------------

    }
