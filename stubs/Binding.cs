// Stand-in for the native plugin bridge `Binding` (the device-side plugin of the store, points,
// tamper check, news, support mail, network, device model and Xperia Play checks). There is no
// store here: nothing is bought, no points are added, the point dialog never opens. The tamper
// check cannot verify this install, so it reports it as not verified. The device answers as a
// phone without a network, news, mail or game pad. Requests that would open something native go
// to the console.
using System.Runtime.InteropServices;
using UnityEngine;

public static class Binding
{
	// host: the state that the game's calls leave.
	public static bool exe_open { get; private set; }
	public static bool plugin_open { get; private set; }
	public static bool news_open { get; private set; }
	public static int point_max { get; private set; }
	// The balance that the game last pushed.
	public static int point { get; private set; }

	public static string package_name => "com.example.game";

	public static void exe_plugin_init() { exe_open = true; }

	public static void exe_plugin_end() { exe_open = false; }

	public static void priritec_plugin_init() { plugin_open = true; }

	public static void priritec_plugin_reset() { plugin_open = true; }

	public static void priritec_plugin_end() { plugin_open = false; }

	// Nothing is ever bought here.
	public static bool priritec_buy_item_chk(string item_id) => false;

	public static void priritec_point_buy(int item, int trial)
	{
		Debug.Log("Binding.priritec_point_buy: there is no store here, nothing is bought (item " + item + ", trial " + trial + ")");
	}

	public static void priritec_point_chk()
	{
		Debug.Log("Binding.priritec_point_chk: there is no store here, nothing to restore");
	}

	// -1: the point dialog is closed; the store never opens it.
	public static int priritec_point_dialog() => -1;

	public static void priritec_point_max_set(int max) { point_max = max; }

	// Points bought since the last call: none, as nothing can be bought.
	public static int user_priritec_point_add_get(int mode) => 0;

	public static int user_priritec_point_get() => point;

	public static void user_priritec_point_update(int point_now) { point = point_now; }

	// Nonzero: the install is not verified. Nothing here can check the resources or the device.
	public static int crack_chk() => 1;

	public static int xplay_chk() => 0;

	public static int xplay_key_chk() => 0;

	public static bool netWorkCheck() => false;

	// There is no phone model here: the machine's system stands for it.
	public static string model_name_get() => RuntimeInformation.OSDescription;

	public static void otoiawase_req(string app_id)
	{
		Debug.Log("Binding.otoiawase_req: there is no mail here, support contact not sent (" + app_id + ")");
	}

	// The news view opens, but with no network it has no news to show.
	public static void news_req(int x, int y)
	{
		news_open = true;
		Debug.Log("Binding.news_req: there is no network here, the news view at (" + x + "," + y + ") shows no news");
	}

	public static void news_release() { news_open = false; }

	public static void news_release2() { news_open = false; }
}
