using UnityEngine;

// The program's globals. The program sets them when it starts; nothing else fills them.
public static partial class Glb
{
	public static bool japan;

	public static int screen_width;

	public static class Wk
	{
		// The running gameSystem.
		public static gameSystem game_system;

		// The main camera (the name is spelled as the code spells it).
		public static Camera main_camear;

		public static TouchParticle touch_particle;

		// play_movie raises it when it starts a movie.
		public static int mv_req_flg;

		// Nonzero has movies stretched to fill the screen instead of cropped.
		public static int mv_nexus_flg;
	}
}
