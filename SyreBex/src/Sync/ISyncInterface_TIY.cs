using SyreBex.BindingModels;
using System;
using System.Threading.Tasks;

namespace SyreBex.Sync
    {
    //-------------------------------------------------------------------------------

    /// <summary>
    /// <para>Defines the synchronisation interface for <see cref="TIY_SavedTuneBindingModel"/> types.</para>
    /// </summary>
    public interface ISyncInterface_TIY
        {
        /// <summary>
        /// <para>Synchronses the specified <see cref="TIY_SavedTuneBindingModel"/> data with the server.</para>
        /// </summary>
        /// <param name="savedTune">The <see cref="TIY_SavedTuneBindingModel"/> specify which data to synchronise with the server.</param>
        /// <returns>Returns a <see cref="ValueTuple&lt;bool, string, TimeSpan&gt;"/> for indicating the synchronisation result.</returns>
        Task<(bool, string, TimeSpan)> Sync(TIY_SavedTuneBindingModel savedTune);
        }

    //-------------------------------------------------------------------------------

    }
