// Stand-in for the sound library Slb (the sound driver SndDrv and its channel table AudioTable).
// There is no sound device here: the driver keeps what is asked of it (the BGM, the sound on each
// channel, the volumes, the waits) and plays nothing. As nothing sounds, a BGM played once (a
// jingle) is over at the next check, and the BGM it interrupted comes back.
using System.Collections.Generic;

namespace Slb
{
	public static class AudioTable
	{
		// Channel 0 carries the BGM; the sound effects use the others.
		public const int CH_BGM = 0;
	}

	public static class SndDrv
	{
		// Frames during which se_req is not asked (the game checks it); snd_drv_ctrl counts it down.
		public static int snd_req_wait;

		// Frames that the next requested BGM waits, besides its own wait.
		public static int req_wait;

		public static float bgm_vol { get; private set; } = 1f;
		public static float se_vol { get; private set; } = 1f;
		public static float voice_vol { get; private set; } = 1f;

		// The BGM requested, -1 for none; it starts when bgm_wait has run out.
		public static int bgm_no { get; private set; } = -1;
		public static int bgm_mode { get; private set; }
		public static int bgm_loop { get; private set; }
		public static int bgm_wait { get; private set; }
		public static bool bgm_playing => bgm_no != -1 && bgm_wait == 0;

		// The looping BGM that a jingle interrupted, -1 for none.
		static int bgm_back = -1;
		static int bgm_back_mode;

		// The sound last requested on each channel.
		static readonly Dictionary<int, int> se_no = new Dictionary<int, int>();

		public static int se_get(int ch) => se_no.TryGetValue(ch, out int no) ? no : -1;

		// A negative volume keeps the one set before.
		public static void vol_set(float bgm, float se, float voice)
		{
			if (bgm >= 0) bgm_vol = bgm;
			if (se >= 0) se_vol = se;
			if (voice >= 0) voice_vol = voice;
		}

		public static void se_req(int no, int ch) { se_no[ch] = no; }

		public static void se_stop(int ch)
		{
			se_no.Remove(ch);
			if (ch == AudioTable.CH_BGM) {
				bgm_no = -1;
				bgm_back = -1;
			}
		}

		public static void bgm_req(int no, int mode, int wait, int loop_flg)
		{
			if (loop_flg == 0 && bgm_loop != 0 && bgm_no != -1) {
				bgm_back = bgm_no;
				bgm_back_mode = bgm_mode;
			}
			bgm_no = no;
			bgm_mode = mode;
			bgm_loop = loop_flg;
			bgm_wait = wait + req_wait;
			req_wait = 0;
		}

		public static void jingle_play_chk()
		{
			if (bgm_playing && bgm_loop == 0 && bgm_back != -1) {
				bgm_req(bgm_back, bgm_back_mode, 0, 1);
				bgm_back = -1;
			}
		}

		// Once a frame.
		public static void snd_drv_ctrl()
		{
			if (snd_req_wait > 0) snd_req_wait--;
			if (bgm_wait > 0) bgm_wait--;
		}
	}
}
