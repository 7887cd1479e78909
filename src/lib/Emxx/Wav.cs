using System;
using System.IO;
using System.Media;

namespace Emxx {
	/// <summary>
	///   Plays WAV files without holding up the caller
	/// </summary>
	public class Wav {

		public static void Play(string file) {
			if(!File.Exists(file)) return;
			new SoundPlayer(file).Play();
		}
	}
}
