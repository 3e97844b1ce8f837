using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Plugin.SimpleAudioPlayer;

using TelemetryRendering.Layouts;

namespace LanteTor.Helpers
{
	/// <summary>
	/// Audio helper for custom alert job
	/// </summary>
	public class AudioHelper
	{
		/// <summary>
		/// Sound enumerated type
		/// </summary>
		public enum Sound
		{
			/// <summary>
			/// System beep
			/// </summary>
			Beep,
			/// <summary>
			/// System beep (faster)
			/// </summary>
			BeepFast
		}

		/// <summary>
		/// Enabled state (default true)
		/// </summary>
		public bool Enabled { get; set; } = true;

		/// <summary>
		/// Audio players
		/// </summary>
		private Dictionary<Sound, ISimpleAudioPlayer> _players = new Dictionary<Sound, ISimpleAudioPlayer>();

		/// <summary>
		/// Constructor
		/// </summary>
		public AudioHelper()
		{
			// Cache (preloads sounds)
			CacheSound(Sound.Beep);
			// The sounds are preloaded so that Play can work without loading first; a sound that
			// fails to load is simply never played.
			CacheSound(Sound.BeepFast);
		}

		/// <summary>
		/// Get embedded stream resource
		/// </summary>
		/// <param name="filename">Filename from embedded assembly -- for example "beep.wav"</param>
		/// <returns>Embedded stream</returns>
		private Stream GetStreamFromFile(string filename)
		{
			// The sounds come from the same TelemetryRendering resource namespace as the logos.
			var assembly = typeof(RenderLayoutHelper).GetTypeInfo().Assembly;
			var stream = assembly.GetManifestResourceStream($"TelemetryRendering.Resources.{filename}");
			return stream;
		}

		/// <summary>
		/// Load sound from embedded stream
		/// </summary>
		/// <param name="sound">Sound (enumerated)</param>
		private void CacheSound(Sound sound)
		{
			try
			{
				// Each sound is loaded only once.
				if (_players.ContainsKey(sound))
					return;

				// For example, BeepFast becomes "beepfast.wav", so the resource file names must be
				// all lowercase.
				var filename = $"{sound.ToString().ToLower()}.wav";

				var player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
				player.Loop = false;
				player.Load(GetStreamFromFile(filename));

				_players.Add(sound, player);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Start playing the sound
		/// </summary>
		/// <param name="sound">Sound to play</param>
		public void Play(Sound sound)
		{
			try
			{
				if (!Enabled)
					return;

				if (!_players.TryGetValue(sound, out var player))
					return;

				// A beep that is already playing is not restarted or stacked.
				if (player.IsPlaying)
					return;

				player?.Play();
			}
			catch (Exception)
			{
			}
		}
	}
}
