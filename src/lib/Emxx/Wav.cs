using System;
using System.IO;
using System.Media;
using System.Threading;

namespace Emxx {
	/// <summary>
	///   Plays WAV files without holding up the caller
	/// </summary>
	public class Wav {

		// Plays file on a thread of its own, stopped once its length has passed:
		// with no sound device, Mono's SoundPlayer spins on until it is stopped
		public static void Play(string file) {
			if(!File.Exists(file)) return;
			byte[] wav = File.ReadAllBytes(file);
			// Length plus 100 ms: 88200 bytes at a byte rate of 44100 gives 2100 ms.
			int ms = (int)(100 + wav.Length * 1000L / BitConverter.ToInt32(wav, 28)); // byte rate
			SoundPlayer p = new SoundPlayer(new MemoryStream(wav));
			Thread t = new Thread(p.PlaySync);
			Thread stop = new Thread(delegate() {
				while(!t.Join(ms)) p.Stop();
			});
			// Background, so neither thread keeps the process alive.
			t.IsBackground = stop.IsBackground = true;
			t.Start();
			stop.Start();
		}
	}
}
