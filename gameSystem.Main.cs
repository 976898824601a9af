using UnityEngine;

// The Unity messages of the game. gameSystem sits on the main camera's GameObject beside the
// Camera and the EULA helper: Start wires the program's globals and runs the game's init, and
// each Update runs one game tick, from the frame's requests to their flush.
public partial class gameSystem : MonoBehaviour
{
	private bool map_res_read_started;

	void Start()
	{
		Glb.japan = true;
		Glb.screen_width = 960;		// the layout width the drawing code centres on
		Glb.Wk.game_system = this;
		Glb.Wk.main_camear = camera;
		Glb.Wk.touch_particle = gameObject.AddComponent<TouchParticle>();

		set_screen_size();
		game_sys_init();
		GetComponent<priritecEulaUnity>().eulaInit();
	}

	void Update()
	{
		not_flip_cnt_ctrl();
		req_init();
		g2d_req_init(layer_zoom[cam_layer]);
		game_exec();
		req_flush(1);
		req_end();
		Project3D.FieldManager.Update();

		// The coroutines that the game asks for by flags: the map load (coroutine_pha 1 until it
		// ends at 0) and the download (coroutine_make_flg 5, once per file): the named file of
		// file_down_set is the version text, else the data file of data_download_idx.
		if (coroutine_pha == 1 && !map_res_read_started) {
			map_res_read_started = true;
			StartCoroutine(coroutine_map_res_read(gameLibWork));
		} else if (coroutine_pha == 0) {
			map_res_read_started = false;
		}
		if (coroutine_make_flg == 5) {
			coroutine_make_flg = 0;
			StartCoroutine(gameLibWork.download_file_name != null ? coroutine_ver_download(gameLibWork) : coroutine_data_download(gameLibWork));
		}
		// The status screens' portrait that menu_stat_img_set asks for (chr | 160): the character's
		// bust-up is loaded into image 79, and their draws stop waiting for it.
		if (menu_stat_img_set_flg != 0) {
			set_bup_chr(gameLibWork, menu_stat_img_set_flg & 31, 79);
			menu_stat_img_set_flg = 0;
		}
	}

	void OnApplicationPause(bool pause)
	{
		GSYS.OnApplicationPauseSub(pause);
	}
}
