/*
 * Downloads data files from the URL in download_url, checks a hash file and a version text, and
 * parses that text into the ver_data entries. The same partial class also runs the map-load phase,
 * the iCade settings screen and a set of ueki timers. coroutine_data_download fetches a hash file
 * and then ten parts, one after another. It keeps a resume counter in sys_save so an interrupted
 * run starts at the first part not yet stored. When all parts are in, down_file_write_link joins
 * them and chk_md5 compares the result with the hash file. The coroutines report through the
 * shared fields data_download_end_flg and data_download_progress_add, and pha_map_load steps
 * map_img_free and map_img_set through their stages over several frames.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Def = gameSystem;

public partial class gameSystem
{
    /// <summary>
    /// Deadline of the current WWW request, checked against DateTime.Now each frame; during a part
    /// download it is moved to 1.5 s ahead whenever more bytes arrive.
    /// </summary>
    private DateTime photon_www_time_out;
    private int www_load_size;
    /// <summary>
    /// Set to 500 on each download frame and to 600 when coroutine_data_download ends.
    /// </summary>
    private int never_sleep;
    /// <summary>
    /// Stage that the next map_img_set call loads, stepped by pha_map_load from
    /// Glb.Def.IMG_MAP_SET_FONT up to Glb.Def.IMG_MAP_SET_HIJYOU.
    /// </summary>
    private int map_img_set_cnt;
    // files to download by data_download_idx: the sound bundles data00.bin (BGM) and data02.bin (voice)
    // that get_bgm_bundle_name / get_bvoice_bundle_name open; and the extension of data file NN
    private int[] data_download_tbl = new int[]{ 0, 2 };
    /// <summary>
    /// Indexed by the file number taken from data_download_tbl (0 or 2), so it needs at least three
    /// entries.
    /// </summary>
    private string[] download_file_ext_tbl = new string[]{ "bin", "bin", "bin" };
    // iCade settings: rows 0-2 at sys_save[101-103]: the iCade on/off (two choices) and the buttons of
    // actions 0 and 1 (sys_save[102], [103]: one choice showing the button, 4-11)
    private sbyte[] icade_opt_idx_cnt = new sbyte[]{ 2, 1, 1 };
    /// <summary>
    /// sys_save slots of the three rows; selOpt_selOptNum_set subtracts the base 101 from them to
    /// get app.selOpt.
    /// </summary>
    private sbyte[] icade_opt_syssave_idx = new sbyte[]{ 101, 102, 103 };
    /// <summary>
    /// Row type: 0 is a row of choices whose pick is written to sys_save when the cursor moves
    /// across it; 1 only shows the stored value as a button name.
    /// </summary>
    private sbyte[] icade_opt_typ_tbl = new sbyte[]{ 0, 1, 1 };
    /// <summary>
    /// Row labels drawn when Glb.japan is set; eng_icade_opt_str holds the same rows otherwise.
    /// </summary>
    private string[] icade_opt_str = new string[]{ "iCade", "決定", "キャンセル" };
    private string[] eng_icade_opt_str = new string[]{ "iCade", "OK", "Cancel" };
    /// <summary>
    /// Indexed by the stored button value minus 4, so values 4 to 11 map to entries 0 to 7.
    /// </summary>
    private string[] icade_opt_btn_str = new string[]{ "ボタン4", "ボタン5", "ボタン6", "ボタン7", "ボタン8", "ボタン9", "ボタン10", "ボタン11" };
    private string[] eng_icade_opt_btn_str = new string[]{ "Button 4", "Button 5", "Button 6", "Button 7", "Button 8", "Button 9", "Button 10", "Button 11" };
    // the download server's base URL, ending in "/": the setting DOWNLOAD_URL; without it the boot downloads nothing
    private string download_url = Environment.GetEnvironmentVariable("DOWNLOAD_URL");
    // the server's names of data file NN: <dl_fname>NN_hs.bin (its hash) and <dl_fname>NN_001.dat to _010.dat (its parts)
    private string dl_fname = "data";
    /// <summary>
    /// data_download_end_flg is the result the coroutines leave: 0 while parts are being fetched, 1
    /// done, 2 failed, 3 a local file could not be written. data_download_idx picks the entry of
    /// data_download_tbl to fetch.
    /// </summary>
    private int data_download_end_flg, data_download_idx, data_download_max, data_download_retry_cnt;
    /// <summary>
    /// data_download_progress_add is a percentage from 0 to 100; data_download_progress_time_out
    /// counts frames without progress in coroutine_data_chk.
    /// </summary>
    private int data_download_progress, data_download_progress_add, data_download_progress_time_out;
    private float data_download_progress_keep;
    /// <summary>
    /// When nonzero, chk_md5 reports a match as soon as both files exist, without reading them.
    /// </summary>
    private int data_download_hash_chk_flg;
    /// <summary>
    /// Set true by icade_config_init; when the settings screen is left it follows sys_save[101].
    /// </summary>
    private bool icade_active;

    /// <summary>
    /// Runs as a Unity coroutine and yields one frame per wait. The hash file comes first with a
    /// fixed 10 s limit. The parts follow, each with 15 s to start and then at most 1.5 s between
    /// byte changes. On return, data_download_end_flg is 1 only if all ten parts were stored,
    /// joined and matched the hash file.
    /// </summary>
    public IEnumerator coroutine_data_download(GameLib app)
    {
        string url = download_url;
        int err_brk = 0;
        bool time_out_flg = false;
        string path;
        // storage_mode 1 stores files under sdcard_path; any other value stores them under
        // mem_path.
        if (storage_mode == 1)
        {
            path = sdcard_path;
        }
        else
        {
            path = mem_path;
        }
        // Keeps the screen awake for the whole download; it is set again on every waiting frame.
        never_sleep = 500;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Example: with data_download_idx 1, data_download_tbl gives 2, and "{1, 2:d2}" pads it to
        // "02", so the request is dl_fname + "02_hs.bin".
        string fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx]);
        // The local copy always uses the literal prefix "data", whatever dl_fname holds.
        string local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_tbl[data_download_idx]);
        // local_fname names the parts below; the hash file keeps its name for chk_md5.
        string hash_fname = local_fname;
        www_load_size = 0;
        // This deadline is not extended while the hash file loads, so the whole file must arrive
        // within 10 s.
        photon_www_time_out = DateTime.Now;
        photon_www_time_out = photon_www_time_out.AddSeconds(10);
        WWW www = new WWW(url + fname);
        // Yields a frame until the request finishes or the deadline passes; an error also ends the
        // request and counts as done.
        while (!www.isDone && !time_out_flg)
        {
            if (DateTime.Compare(photon_www_time_out, DateTime.Now) < 0)
            {
                time_out_flg = true;
            }
            never_sleep = 500;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            yield return 0;
        }
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if (www.error == null && !time_out_flg)
        {
            // down_file_write sets data_download_end_flg to 3 if the write throws, which the next
            // test checks.
            down_file_write(path + local_fname, www.bytes);
            if (data_download_end_flg != 3)
            {
                // 0 marks the part phase as running, so a caller polling the flag sees neither
                // success nor failure yet.
                data_download_end_flg = 0;
                // Reads the 4-byte value at Def.KEY_DIR_19 in sys_save that serves as the resume
                // counter.
                int split = (int)bdat_get(app, app.sys_save, Def.KEY_DIR_19, 4);
                if (split < 9000)
                {
                    split = 9000;
                    bdat_set(app, app.sys_save, Def.KEY_DIR_19, (short)split, 4);
                    data_idx_save(app, app.sys_save, 0, 0, Def.SYS_KEY_BUTTON_ON);

                }
                // Turns the stored value into the count of parts already stored; for example, a
                // saved 9004 gives split 4, so the loop resumes with part _005.
                split -= 9000;
                // Runs until ten parts are stored or the first failure sets err_brk.
                while (split < 10 && err_brk == 0)
                {
                    // Part names are 1-based with three digits: split 4 of file 2 requests
                    // dl_fname + "02_005.dat".
                    fname = string.Format("{0}{1,2:d2}_{2,3:d3}.dat", dl_fname, data_download_tbl[data_download_idx], split + 1);
                    local_fname = fname;
                    www_load_size = 0;
                    photon_www_time_out = DateTime.Now;
                    // Gives the part 15 s to deliver its first bytes; after that each change in
                    // byte count leaves only 1.5 s until the next.
                    photon_www_time_out = photon_www_time_out.AddSeconds(15);
                    www = new WWW(url + fname);
                    never_sleep = 500;
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                    while (!www.isDone && !time_out_flg)
                    {
                        // A request error leaves the loop at once; it is then handled as a failed
                        // part.
                        if (www.error == null)
                        {
                            // Overall progress is ten points per finished part plus ten times this
                            // part's fraction; for example, split 3 at 0.5 gives 35.
                            data_download_progress_add = (short)((float)split * 10 + www.progress * 10);
                            if (DateTime.Compare(photon_www_time_out, DateTime.Now) < 0)
                            {
                                time_out_flg = true;
                            }
                            // Any new bytes move the deadline to 1.5 s from now, so only a stall
                            // longer than that times the part out.
                            if (www.bytesDownloaded != www_load_size)
                            {
                                www_load_size = www.bytesDownloaded;
                                photon_www_time_out = DateTime.Now;
                                photon_www_time_out = photon_www_time_out.AddSeconds(1.5f);
                            }
                            if (data_download_progress_keep != www.progress)
                            {
                                data_download_progress_keep = www.progress;
                                data_download_progress_time_out = 0;
                            }
                        }
                        else
                        {
                            break;
                        }
                        never_sleep = 500;
                        Screen.sleepTimeout = SleepTimeout.NeverSleep;
                        yield return 0;
                    }
                    // Records the final progress of a part that ended without an error or timeout.
                    if (!time_out_flg && www.error == null)
                    {
                        data_download_progress_add = (short)((float)split * 10 + www.progress * 10);
                    }
                    if (www.error == null && !time_out_flg)
                    {
                        down_file_write(path + local_fname, www.bytes);
                    }
                    // A part that could not be written (flag 3) fails the download as one not
                    // fetched, so its counter is not saved past it.
                    if (www.error == null && !time_out_flg && data_download_end_flg != 3)
                    {
                        // The counter is saved after every part, so a restart skips the parts
                        // already written.
                        split++;
                        bdat_set(app, app.sys_save, Def.KEY_DIR_19, (short)(split + 9000), 4);
                        data_idx_save(app, app.sys_save, 0, 0, Def.SYS_KEY_BUTTON_ON);
                        // The tenth part is in, so the join and hash check run.
                        if (split >= 10)
                        {
                            data_download_progress_add = 100;
                            // Name of the joined output, for example "data02.bin" for file 2,
                            // taking its extension from download_file_ext_tbl.
                            string fname_hs = string.Format("{0}{1, 2:d2}.{2}", "data", data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
                            // Prefix of the part files, for example "data02", which
                            // down_file_write_link extends to "_001.dat" through "_010.dat".
                            string out_name = string.Format("{0}{1, 2:d2}", dl_fname, data_download_tbl[data_download_idx]);
                            // Asset bundle resources are released before the joined file is
                            // written.
                            GSYS.freeAssetBundleResources();
                            // The parts are joined as "<dl_fname>NN_001.dat" to "_010.dat". This
                            // matches the names written above, because local_fname equals fname
                            // for parts.
                            // A failed join or data not matching the hash fails; the next try fetches every part.
                            if (down_file_write_link(path + out_name, 1, 10, path + fname_hs) < 0 || !chk_md5(path + fname_hs, path + hash_fname))
                            {
                                // Storing 0 puts the counter below 9000, so the next run resets it
                                // to 9000 and fetches every part again.
                                bdat_set(app, app.sys_save, Def.KEY_DIR_19, 0, 4);
                                data_idx_save(app, app.sys_save, 0, 0, Def.SYS_KEY_BUTTON_ON);
                                data_download_end_flg = 2;
                                data_download_progress_add = 0;
                                data_download_progress_time_out = 0;
                                data_download_progress_keep = 0;
                                err_brk = 1;
                            }
                            else
                            {
                                // On success the counter is replaced by app_date_ver_num.
                                bdat_set(app, app.sys_save, Def.KEY_DIR_19, app_date_ver_num, 4);
                                data_idx_save(app, app.sys_save, 0, 0, Def.SYS_KEY_BUTTON_ON);
                                data_download_end_flg = 1;
                            }
                        }
                        never_sleep = 500;
                        Screen.sleepTimeout = SleepTimeout.NeverSleep;
                        // Yields one frame between parts.
                        yield return 0;
                    }
                    else
                    {
                        //ダウンロード失敗
                        err_brk = 1;
                        // The counter was not advanced, so a later run starts again at this part.
                        data_download_end_flg = 2;
                        data_download_progress_add = 0;
                        data_download_progress_time_out = 0;
                        data_download_progress_keep = 0;
                    }
                }


            }
            else
            {
                // The hash file was fetched but could not be written; the write failure (3) is
                // reported as failure 2 and no part is fetched.
                data_download_end_flg = 2;
                data_download_progress_add = 0;
                data_download_progress_time_out = 0;
                data_download_progress_keep = 0;
            }
        }
        else
        {
            // The hash file request failed or timed out.
            data_download_end_flg = 2;
            data_download_progress_add = 0;
            data_download_progress_time_out = 0;
            data_download_progress_keep = 0;
        }
        never_sleep = 600;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Only the last WWW is disposed here; each earlier part request was replaced in the loop
        // without disposing it.
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Fetches only the hash file and stores it when its length equals Def.KEY_DIR_2;
    /// ver_file_write sets the result flag to 1, or to 3 if the write fails. Progress is tracked
    /// per frame, and 300 frames in a row without a change count as a timeout.
    /// </summary>
    public IEnumerator coroutine_data_chk(GameLib app)
    {
        string url = download_url;
        // Here the file number is data_download_idx itself, for example 2 gives "02_hs.bin", not
        // the data_download_tbl entry.
        string fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_idx);
        string local_fname = string.Format("{0}{1, 2:d2}_hs.bin", "data", data_download_idx);
        bool time_out_flg = false;

        WWW www = new WWW(url + fname);
        while (!www.isDone && !time_out_flg)
        {
            if (www.error == null)
            {
                // Progress is a plain percentage of this single file.
                data_download_progress_add = (short)(www.progress * 100);
                if (data_download_progress_keep != www.progress)
                {
                    data_download_progress_keep = www.progress;
                    data_download_progress_time_out = 0;
                }
                else
                {
                    data_download_progress_time_out++;
                    // At 300 unchanged frames the request is abandoned and handled as a failure
                    // below.
                    if (data_download_progress_time_out >= 300)
                    {
                        time_out_flg = true;
                    }
                }
            }
            else
            {
                break;
            }
            yield return 0;
        }
        if (!time_out_flg)
        {
            if (www.error == null)
            {
                data_download_progress_add = (short)(www.progress * 100);
            }
            // Yielding the WWW object makes Unity resume this coroutine once the request is done.
            yield return www;
        }
        // A timed-out request fails even if it reports no error.
        if (www.error == null && !time_out_flg)
        {
            data_download_progress_add = 100;
            yield return 0;
            string path;
            if (storage_mode == 1)
            {
                path = sdcard_path;
            }
            else
            {
                path = mem_path;
            }
            //ファイルサイズはあってるか？
            if (www.bytes.Length == Def.KEY_DIR_2)
            {
                // ver_file_write rewrites the local copy only when its contents differ, and sets
                // data_download_end_flg itself.
                ver_file_write(path + local_fname, www.bytes);
            }
            else
            {
                // A body of the wrong length is treated as a failed download and is not written.
                data_download_end_flg = 2;
                data_download_progress_add = 0;
                data_download_progress_time_out = 0;
                data_download_progress_keep = 0;
            }
        }
        else
        {
            data_download_end_flg = 2;
            data_download_progress_add = 0;
            data_download_progress_time_out = 0;
            data_download_progress_keep = 0;
        }
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Fetches the text file named by app.download_file_name with a fixed 15 s limit that is never
    /// extended; on success the body goes to app.download_text and the flag becomes 1, otherwise 2.
    /// </summary>
    public IEnumerator coroutine_ver_download(GameLib app)
    {
        string url = download_url;
        bool time_out_flg = false;
        string fname = app.download_file_name;
        www_load_size = 0;
        photon_www_time_out = DateTime.Now;
        photon_www_time_out = photon_www_time_out.AddSeconds(15);
        WWW www = new WWW(url + fname);
        while (!www.isDone && !time_out_flg)
        {
            if (DateTime.Compare(photon_www_time_out, DateTime.Now) < 0)
            {
                time_out_flg = true;
            }
            yield return 0;
        }
        // A timed-out request fails even if it reports no error.
        if (www.error == null && !time_out_flg)
        {
            app.download_text = www.text;
            data_download_end_flg = 1;
        }
        else
        {
            data_download_end_flg = 2;
            data_download_progress_add = 0;
            data_download_progress_time_out = 0;
            data_download_progress_keep = 0;
        }
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Joins the part files path_&lt;st&gt;.dat through path_&lt;st+cnt-1&gt;.dat, numbered with
    /// three digits, in order into out_name. Note the naming: path is the part prefix and out_name
    /// is the joined file. Returns 0 and deletes the parts on success. On any exception it returns
    /// -1, deletes the partial output and leaves the parts on disk.
    /// </summary>
    int down_file_write_link(string path, int st, int cnt, string out_name)
    {
        FileStream writer = null;
        FileStream reader = null;
        string tmp_fname;
        // Parts are copied through a 1 MB buffer, so no part has to fit in memory at once.
        byte[] data = new byte[1024 * 1024];
        int j;
        int ret = 0;
        int readSize;

        try
        {
            // FileMode.Create truncates any earlier output of the same name.
            writer = new FileStream(out_name, FileMode.Create, FileAccess.Write);
            for (j = st; j < st + cnt; j++)
            {
                tmp_fname = string.Format("{0}_{1,3:d3}.dat", path, j);
                // An absent part makes File.OpenRead throw, which ends the join with -1.
                reader = File.OpenRead(tmp_fname);
                while ((readSize = reader.Read(data, 0, data.Length)) != 0)
                {
                    writer.Write(data, 0, readSize);
                }
                reader.Close();
                reader.Dispose();
                reader = null;
            }
        }
        catch (Exception e)
        {
            ret = -1;
        }
        finally
        {
            // reader is still open here only when an exception interrupted a part.
            if (writer != null)
            {
                writer.Close();
                writer.Dispose();
            }
            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
            }
            // A failed join deletes the partial output; an error while deleting it is ignored.
            if (ret != 0)
            {
                if (File.Exists(out_name))
                {
                    try
                    {
                        File.Delete(out_name);
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            else
            {
                // After a good join the parts are deleted; a part that cannot be deleted stays on
                // disk without affecting the result.
                for (j = st; j < st + cnt; j++)
                {
                    tmp_fname = string.Format("{0}_{1,3:d3}.dat", path, j);
                    if (File.Exists(tmp_fname))
                    {
                        try
                        {
                            File.Delete(tmp_fname);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Writes data to path, replacing any existing file. A failure does not throw; it only sets
    /// data_download_end_flg to 3, so callers must test that flag.
    /// </summary>
    void down_file_write(string path, byte[] data)
    {
        try
        {
            File.WriteAllBytes(path, data);
        }
        catch (Exception e)
        {
            data_download_end_flg = 3;
        }
    }

    /// <summary>
    /// Rewrites path only when its contents differ from data, and sets data_download_end_flg to 1
    /// when the file matches or was written, or to 3 when the write fails. Example: an existing
    /// file identical to data ends the loop with i equal to Def.KEY_DIR_2, so nothing is written.
    /// </summary>
    void ver_file_write(string path, byte[] data)
    {
        byte[] file_data = null;
        try
        {
            // If the file does not exist or cannot be read, this throws with file_data still null,
            // and the catch writes data as a new file.
            file_data = File.ReadAllBytes(path);
            int i;
            for (i = 0; i < file_data.Length; i++)
            {
                // The Def.KEY_DIR_2 bound keeps data[i] in range, because the caller passes
                // exactly that many bytes. The value 9999 marks a mismatch, and an i left below
                // the bound a shorter file.
                if (i >= Def.KEY_DIR_2 || file_data[i] != data[i])
                {
                    // Marks a differing byte, or a file longer than data, as a mismatch.
                    i = 9999;
                    break;
                }
            }
            // The flag is set before the write, so a write that throws here reaches the catch with
            // file_data set and ends as 3.
            data_download_end_flg = 1;
            // A file shorter than data stops the loop with i below the bound and is rewritten as
            // well.
            if (i == 9999 || i < Def.KEY_DIR_2)
            {
                File.WriteAllBytes(path, data);
            }
        }
        catch (Exception e)
        {
            // file_data is null only when reading failed, so the file is written from scratch.
            if (file_data == null)
            {
                try
                {
                    File.WriteAllBytes(path, data);
                    data_download_end_flg = 1;
                }
                catch (Exception e2)
                {
                    data_download_end_flg = 3;
                }
            }
            else
            {
                data_download_end_flg = 3;
            }
        }
    }

    /// <summary>
    /// fname is the data file and fname_hs the file holding the expected hash. Returns true when
    /// the MD5 of the whole data file equals the first 16 bytes of the hash file. Bytes after those
    /// 16 are ignored, and a hash file shorter than 16 bytes makes the indexing throw, which
    /// returns false. If either file is absent, the result is false.
    /// </summary>
    bool chk_md5(string fname, string fname_hs)
    {
        bool ret = false;
        if (File.Exists(fname) && File.Exists(fname_hs))
        {
            if (data_download_hash_chk_flg == 0)
            {
                try
                {
                    int i;
                    // Both files are read whole into memory.
                    byte[] data = File.ReadAllBytes(fname);
                    byte[] file_data = File.ReadAllBytes(fname_hs);
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                    byte[] bytHash = md5.ComputeHash(data);

                    ret = true;
                    for (i = 0; i < bytHash.Length; i++)
                    {

                        if (file_data[i] != bytHash[i])
                        {
                            ret = false;
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    ret = false;
                }
            }
            else
            {
                // With data_download_hash_chk_flg set, two existing files count as a match.
                ret = true;
            }
        }

		return ret;
    }

    int get_all_data_download_max()
    {
        int cnt = data_download_max;
        return (cnt);
    }

    /// <summary>
    /// Returns data_download_idx; mode does not change the result.
    /// </summary>
    int get_all_data_download_idx(int mode)
    {
        int progress = data_download_idx;
        return (progress);
    }

    // one entry per "label=values" line of the version text, up to 16
    private VersionData[] ver_data = new VersionData[]{
        new VersionData(), new VersionData(), new VersionData(), new VersionData(), new VersionData(), new VersionData(), new VersionData(), new VersionData(),
        new VersionData(), new VersionData(), new VersionData(), new VersionData(), new VersionData(), new VersionData(), new VersionData(), new VersionData(),
    };

    /// <summary>
    /// Parses text only if it contains both "[START]" and "[END]". Each line other than those exact
    /// marker lines becomes one entry when it has an "=". Text before the first "=" is the label,
    /// and the comma-separated numbers after it are the values. Example: "ver=１,２３" gives label
    /// "ver" with values 1 and 23. Entries are filled from index 0 and earlier entries beyond the
    /// count are not cleared.
    /// </summary>
    void ver_text_chk(String text)
    {
        string tmp_txt;
        string label;
        // Holds at most Def.USER_KEY_BUTTON_MAX values per line; further values are not stored.
        int[] value = new int[Def.USER_KEY_BUTTON_MAX];
        int value_cnt, i, cnt;
        StringBuilder sb = new StringBuilder();
        //さらに、空白除外処理
        if (text.IndexOf("[START]") >= 0 && text.IndexOf("[END]") >= 0)
        {
            char chr;
            StringReader sr = null;
            try
            {
                sr = new StringReader(text);
                cnt = 0;
                while (sr.Peek() >= 0)
                {
                    tmp_txt = sr.ReadLine();
                    // Marker lines must match exactly; a marker with extra characters is parsed
                    // like any line and, lacking "=", adds no entry.
                    if (tmp_txt != "[START]" && tmp_txt != "[END]")
                    {
                        label = string.Empty;
                        value_cnt = 0;
                        // Label, value count and buffer restart on every line.
                        sb.Length = 0;
                        for (i = 0; i < tmp_txt.Length; i++)
                        {
                            chr = tmp_txt[i];
                            //--ここから全角2バイト以上を半角1バイトに変換する
                            if (chr >= '\uff10' && chr <= '\uff19') //0~9（全角）
                            {
                                chr = (char)(chr - '\uff10' + '0');
                            }
                            else if (chr >= '\uff21' && chr <= '\uff3a') //A~Z（全角）
                            {
                                chr = (char)(chr - '\uff21' + 'A');
                            }
                            else if (chr >= '\uff41' && chr <= '\uff5a') //a~z（全角）
                            {
                                chr = (char)(chr - '\uff41' + 'a');
                            }
                            else if (chr == '\uff0c') //カンマ（全角）
                            {
                                chr = (char)(',');
                            }
                            else if (chr == '\uff1d') //イコール（全角）
                            {
                                chr = (char)('=');
                            }
                            //--ここまで全角2バイト以上を半角1バイトに変換する
                            if (chr >= '0' && chr <= '9' || chr >= 'A' && chr <= 'Z' || chr >= 'a' && chr <= 'z' || chr == ',' || chr == '=')
                            {
                                if (label == string.Empty)
                                {
                                    if (chr != '=' && chr != ' ')
                                    {
                                        sb.Append(chr);
                                    }
                                    else if (chr == '=')
                                    {
                                        // The first "=" ends the label; a later "=" is kept in the
                                        // value text, and that value then fails to parse and
                                        // becomes 0.
                                        label = sb.ToString();
                                        sb.Length = 0;
                                    }
                                }
                                else
                                {
                                    switch (chr)
                                    {
                                        case ' ':
                                        case ',':
                                        case '\t':
                                        case '\r':
                                        case '\n':
                                        case '\0':
                                            // A comma closes the current value; an empty value, as
                                            // between ",,", fails int.Parse and is stored as 0.
                                            if (value_cnt < value.Length)
                                            {
                                                try
                                                {
                                                    value[value_cnt] = int.Parse(sb.ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    value[value_cnt] = 0;
                                                }
                                                value_cnt++;
                                                sb.Length = 0;
                                            }
                                            break;
                                        default:
                                            sb.Append(chr);
                                            break;
                                    }
                                }
                            }
                        }
                        // A line with no "=" adds no entry and does not advance cnt.
                        if (label != string.Empty)
                        {
                            // The text after the last comma is the final value; a trailing comma
                            // leaves it empty, so no extra value is stored.
                            if (sb.Length > 0 && value_cnt < value.Length)
                            {
                                try
                                {
                                    value[value_cnt] = int.Parse(sb.ToString());
                                }
                                catch (Exception)
                                {
                                    value[value_cnt] = 0;
                                }
                                value_cnt++;
                            }
                            // Overwrites entry cnt and copies value_cnt values into it.
                            ver_data[cnt].label = label;
                            ver_data[cnt].value_cnt = value_cnt;
                            for (i = 0; i < value_cnt; i++)
                            {
                                ver_data[cnt].value[i] = value[i];
                            }
                            cnt++;
                        }
                    }
                }
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }
    }

    /// <summary>
    /// Makes the ver_data entries that ver_text_chk fills, all empty.
    /// </summary>
    void version_data_init()
    {
        if (ver_data == null)
        {
            // A null table is rebuilt with USER_KEY_BUTTON_MAX entries.
            ver_data = new VersionData[USER_KEY_BUTTON_MAX];
        }
        for (int i = 0; i < ver_data.Length; i++)
        {
            if (ver_data[i] == null)
            {
                ver_data[i] = new VersionData();
            }
            // Every entry is reset, so a later get_VersionData finds only labels read after this
            // call.
            ver_data[i].clear();
        }
    }

    /// <summary>
    /// The entry read under label, or null when there is none.
    /// </summary>
    VersionData get_VersionData(string label)
    {
        // Returns the first entry whose label matches; since ver_text_chk clears no entries, a
        // label from an earlier text stays findable until version_data_init runs.
        for (int i = 0; ver_data != null && i < ver_data.Length; i++)
        {
            if (ver_data[i] != null && ver_data[i].label == label)
            {
                return ver_data[i];
            }
        }
        return null;
    }

    void get_kakin_event_flg(GameLib app)
    {
    }

    void set_kakin_event_flg(GameLib app)
    {
    }

    /// <summary>
    /// Step of pha_map_load: 0 frees and loads the font, 1 loads one image stage per frame, 2 waits
    /// for coroutine_pha to return to 0.
    /// </summary>
    private int map_load_step;

    // Phases 11 and 12: the map load. The banks of the previous screen are freed, the images load
    // stage by stage (IMG_MAP_SET_FONT to IMG_MAP_SET_HIJYOU), then coroutine_map_res_read loads
    // the map's resources; when it has ended (coroutine_pha back to 0) the field runs, or the world
    // map (phase 41) for field 0.
    private void pha_map_load(GameLib app)
    {
        if (map_load_step == 0)
        {
            // The font is freed with the rest and loaded again at once, as this frame draws text.
            map_img_free(app);
            // The font stage is loaded in the same frame that frees the banks.
            map_img_set_cnt = Glb.Def.IMG_MAP_SET_FONT;
            map_img_set(app);
            map_img_set_cnt++;
            map_load_step = 1;
        }
        else if (map_load_step == 1)
        {
            // map_img_set returns nonzero once its stage is loaded; the stages advance one per
            // frame until IMG_MAP_SET_HIJYOU.
            if (map_img_set(app) != 0)
            {
                if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU)
                {
                    coroutine_pha = 1;
                    map_load_step = 2;
                }
                else
                {
                    map_img_set_cnt++;
                }
            }
        }
        else if (coroutine_pha == 0)
        {
            // Resets the step so the next map load starts again from freeing the banks.
            map_load_step = 0;
            // Any value of scr_hensu[299] at or below 0 picks Def.KEY_DIR_27; any other value
            // picks Def.KEY_DIR_SC_DN.
            app.gamPha = (app.scr_hensu[299] <= 0) ? Def.KEY_DIR_27 : Def.KEY_DIR_SC_DN;
        }
        // Every frame of the load clears the 960 by 640 screen to black and draws the loading
        // text.
        __setColor(app, 0);
        _fillRect(0, 0, 960, 640);
        draw_now_loading(app, app.sysTim, icade_col_par_get());
    }

    /// <summary>
    /// Frees the image banks of the previous screen before a map load. Which extra banks go depends
    /// on app.gamPha and scr_hensu[299], in step with what map_img_set reloads. It then drops the
    /// font and runs the garbage collector and Resources.UnloadUnusedAssets.
    /// </summary>
    public void map_img_free(GameLib app)
    {
        // gatya_img_load_flg becomes 1 when bank Def.KEY_DIR_SHARP was loaded, so map_img_set
        // reloads that bank and bank 58 only in that case; if the flag was already 1 it stays set.
        if (app.gatya_img_load_flg != 1)
        {
            app.gatya_img_load_flg = 0;
            if (shared_data.all_img[Def.KEY_DIR_SHARP] != -1)
            {
                app.gatya_img_load_flg = 1;
            }
        }
        image_delete(app, Def.KEY_DIR_25);
        image_delete(app, 60);
        image_delete(app, 59);
        image_delete(app, Def.KEY_DIR_17);
        image_delete(app, Def.KEY_DIR_SHARP);
        image_delete(app, 58);
        image_delete(app, Def.KEY_DIR_ANA_ALL3);
        image_delete(app, Def.KEY_DIR_30);
        image_delete(app, Def.KEY_DIR_ANA_ALL4);
        // app_image_delate runs only for phase Def.KEY_DIR_SC_DN, the same case in which
        // map_img_set calls app_image_load.
        if (app.gamPha == Def.KEY_DIR_SC_DN)
        {
            app_image_delate(app);
        }
        image_delete(app, Def.KEY_DIR_21);
        image_delete(app, Def.KEY_DIR_22);
        image_delete(app, Def.KEY_DIR_MENU);
        image_delete(app, Def.KEY_DIR_ASTER);
        image_delete(app, Def.KEY_SENSOR_INIT);
        image_delete(app, Def.KEY_DIR_ALL);
        image_delete(app, Def.KEY_DIR_MAX);

        // These banks are freed only when the next phase is the field or the world map.
        if (app.gamPha == Def.KEY_DIR_SC_DN || app.gamPha == Def.KEY_DIR_27)
        {
            image_delete(app, 0);
            image_delete(app, Def.KEY_DIR_SC_UP);
            image_delete(app, Def.KEY_DIR_SC_DN);
            image_delete(app, Def.KEY_DIR_1);
            image_delete(app, 11);
            image_delete(app, Def.KEY_DIR_MOVE);
            image_delete(app, Def.KEY_DIR_ANA_ALL2);
            image_delete(app, Def.KEY_DIR_ANA_ALL);
            image_delete(app, 57);

            // Banks 1 and 2 are freed for the world map or a field value at or below 0, the cases
            // in which map_img_set reloads bank 1.
            if (app.gamPha == Def.KEY_DIR_27 || app.scr_hensu[299] <= 0)
            {
                image_delete(app, 1);
                image_delete(app, 2);
            }
        }
        // Frees the single font and its texture slot tex_tbl[299], which the font stage of
        // map_img_set fills again.
        for (int i = 0; i < 1; i++)
        {
            Resources.UnloadAsset(tex_font_res[i]);
            tex_font_res[i] = null;
            tex_tbl[299 + i] = null;
        }
        // Collects, runs finalizers and collects again, so released objects are gone before
        // Resources.UnloadUnusedAssets drops unreferenced assets.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Loads the stage named by map_img_set_cnt and returns 1 when it was handled. A stage value
    /// matching none of the three cases returns 0 and counts up app.reset_cnt. On the tenth such
    /// call in a row it returns 1 anyway, so pha_map_load cannot wait forever.
    /// </summary>
    public int map_img_set(GameLib app)
    {
        int i;
        int ret = 0;
        if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_FONT)
        {
            for (i = 0; i < 1; i++)
            {
                string tmp_font_name = "font/ume-tgc5_" + i;
                // The font comes from the loaded asset bundle when there is one, otherwise from
                // Resources.
                if (GSYS.assetBundleResources != null)
                {
                    tex_font_res[i] = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(tmp_font_name)) as Font;
                    GSYS.setMaterialAssetBundleResources(tex_font_res[i].material);
                }
                else
                {
                    tex_font_res[i] = Resources.Load(tmp_font_name) as Font;
                }
                // tex_tbl[299] holds the font's texture, the slot map_img_free clears.
                tex_tbl[299 + i] = (Texture2D)tex_font_res[i].material.mainTexture;
            }
            ret = 1;
        }
        else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_JYOU)
        {
            image_ptn_set_name_png(app, "set", Def.KEY_DIR_ANA_ALL3, sys00_ptn, 0, 6, Def.KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set", Def.KEY_DIR_30, sys01_ptn, 403, 5, Def.KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set", Def.KEY_DIR_17, sys05_ptn, 442, Def.KEY_DIR_5, Def.KEY_ALL_WORK_IDX);
            // Banks Def.KEY_DIR_SHARP and 58 are reloaded only when map_img_free found them
            // loaded, and the flag is cleared after.
            if (app.gatya_img_load_flg != 0)
            {
                image_ptn_set_name_png(app, "set", Def.KEY_DIR_SHARP, sys03_ptn, 432, Def.KEY_DIR_6, Def.KEY_ALL_WORK_IDX);
                image_ptn_set_name_png(app, "set", 58, sys04_ptn, 435, Def.KEY_DIR_12, Def.KEY_ALL_WORK_IDX);
                app.gatya_img_load_flg = 0;
            }
            image_ptn_set_name_png(app, "set", 59, sys06_ptn, 443, Def.KEY_DIR_7, Def.KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set", 61, sys08_ptn, 623, Def.KEY_DIR_13, Def.KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set", 60, sys07_ptn, 467, Def.KEY_DIR_10, Def.KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set", Def.KEY_DIR_ANA_ALL4, sys09_ptn, 1296, Def.KEY_DIR_9, Def.KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set1", Def.KEY_DIR_25, null, -1, Def.KEY_DIR_11, Def.KEY_ALL_WORK_IDX);
            if (app.gamPha == Def.KEY_DIR_SC_DN)
            {
                app_image_load();
            }
            menu_bup_img_set(app);
            ret = 1;
        }
        else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU)
        {
            if (app.gamPha == Def.KEY_DIR_SC_DN || app.gamPha == Def.KEY_DIR_27)
            {
                map_chr_img_set(app, app.scr_hensu[299]);
                // Field values at or below 0 use font set Def.KEY_DIR_18; the rest use
                // Def.USER_KEY_BUTTON_MAX.
                if (app.scr_hensu[299] <= 0 && app.scr_hensu[299] != 99)
                {
                    char_font_set(app, Def.KEY_DIR_18);
                }
                else
                {
                    char_font_set(app, Def.USER_KEY_BUTTON_MAX);
                }
                gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
                // Bank 1 gets the worldmap_ptn pattern for the world-map phase, and is loaded
                // without a pattern for a field value at or below 0.
                if (app.gamPha == Def.KEY_DIR_27)
                {
                    image_ptn_set_name_png(app, "set", 1, worldmap_ptn, 1303, 11, Def.KEY_ALL_WORK_IDX);
                }
                else if (app.scr_hensu[299] <= 0)
                {
                    image_ptn_set_name_png(app, "set", 1, null, -1, 11, Def.KEY_ALL_WORK_IDX);
                }
            }
            ret = 1;
        }
        // Every stage ends with the same collection and unload as map_img_free.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();

		// Example: a stage value matching none of the cases returns 0 nine times and 1 on the
		// tenth call, with reset_cnt back to 0.
		if (ret == 0)
        {
            app.reset_cnt++;
            if (app.reset_cnt >= 10)
            {
                app.reset_cnt = 0;
                ret = 1;
            }
        }
        else
        {
            app.reset_cnt = 0;
        }
        return (ret);
    }

    /// <summary>
    /// Reports 1 for any size; nothing is measured.
    /// </summary>
    int check_free_size(GameLib app, int size)
    {
        return (1);
    }

    void clip_display(GameLib app, int x, int y, int wh, int ht)
    {
    }

    void reset_clip_display(GameLib app)
    {
    }

    /// <summary>
    /// Reports 1; nothing is measured.
    /// </summary>
    int file_free_size(GameLib app)
    {
        return (1);
    }

    void _paint_err(GameLib app)
    {
    }

    // iCade初期化
    void icade_config_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selOption = 0;
        // _selNum -1 makes the next icade_config_ctrl frame place the cursor from the saved
        // settings.
        shared_data._selNum = -1;
        icade_active = true;
    }

    // iCade設定画面
    void icade_config_ctrl(GameLib app)
    {
        // Runs once per frame. It draws the title, the window and the three rows, and registers
        // one touch area per option. It saves a type-0 row's choice when the cursor moves, and
        // leaves for phase Def.KEY_DIR_3 on soft key 1.
        shared_data.key_spr_not_draw = 0;
        this.__setColor(app, 0xffffff);
        if (Glb.japan)
        {
            this.drawString_sub(app, "iCade 設定", Glb.screen_width / 2, Def.KEY_DIR_10, 1);
        }
        else
        {
            this.drawString_sub(app, "iCade Setting", Glb.screen_width / 2, Def.KEY_DIR_10, 1);
        }
        int i, j;
        int x = 176;
        int y = 80;
        int wh = 608;
        int ht = 240;
        window_draw3(app, x, y, wh, ht, 8);
        if (shared_data.menu_select_flg != 0)
        {
            shared_data.menu_select_flg = 0;
        }
        int kx, ky, sx, sy, sdx;
        int c, col, save_flg;
        c = 0;
        // The first frame after icade_config_init: save_flg 1 loads the cursor from sys_save
        // instead of writing to it.
        if (shared_data._selNum == -1)
        {
            shared_data._selNum = app.selOption;
            save_flg = 1;
            check_dem_key_csr_pos_set(shared_data._selNum, -1);
        }
        else
        {
            save_flg = 0;
        }
        if (save_flg == 0)
        {
            // When the cursor index differs after icade_opt_chk, save_flg 2 marks a move, which
            // plays a sound and saves below.
            icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl);
            if (app.selOption != shared_data._selNum)
            {
                save_flg = 2;
                snd_req_sub(app, Def.KEY_DIR_10, 1);
            }
        }

        app.selOption = shared_data._selNum;
        int syssave_start = 101;
        // Turns the flat cursor index into row, sys_save offset and choice within the row; see
        // selOpt_selOptNum_set.
        this.selOpt_selOptNum_set(app, app.selOption, syssave_start, icade_opt_idx_cnt, icade_opt_syssave_idx);
        int selOptTyp;
        int num;
        if (save_flg != 0)
        {
            selOptTyp = icade_opt_typ_tbl[app.selOptIdx];
            if (save_flg == 1)
            {
                switch (selOptTyp)
                {
                    case 0:
                        // On the first frame the cursor moves to the saved choice: with selOption
                        // 0 and sys_save[101] 1 it lands on 1, the "ON" box.
                        app.selOption += app.sys_save[syssave_start + app.selOpt];
                        break;
                    case 1:
                        break;
                }
                shared_data._selNum = app.selOption;
                this.selOpt_selOptNum_set(app, app.selOption, syssave_start, icade_opt_idx_cnt, icade_opt_syssave_idx);
            }
            else
            {
                switch (selOptTyp)
                {
                    case 0:
                        // Moving between the two boxes of a type-0 row writes the choice straight
                        // away, for example flat index 1 stores 1 in sys_save[101].
                        app.sys_save[syssave_start + app.selOpt] = (sbyte)app.selOptNum;
                        break;
                    case 1:
                        break;
                }
                // sys_save is saved after every move, including moves onto a type-1 row that
                // changed nothing.
                data_idx_save(app, app.sys_save, 0, 0, Def.SYS_KEY_BUTTON_ON);
            }
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
        }

        col = 0;
        num = 0;
        kx = 208;
        ky = 112;
        sdx = 60;
        // Draws three rows 60 px apart from y 112; each option takes the next touch slot, from 14
        // upward.
        for (j = 0; j < 3; j++)
        {
            c = app.sys_save[icade_opt_syssave_idx[j]];
            this.__setColor(app, 0xfcff00);
            if (Glb.japan)
            {
                drawString(icade_opt_str[j], kx, ky, -1, 1);
            }
            else
            {
                drawString(eng_icade_opt_str[j], kx, ky, -1, 1);
            }
            for (i = 0; i < icade_opt_idx_cnt[j]; i++)
            {
                sy = 100;
                switch (icade_opt_typ_tbl[j])
                {
                    case 0:
                        // The two boxes of a type-0 row sit 128 px apart from x 508, each 100 by
                        // 60.
                        x = kx + 300 + (128) * i;
                        y = ky - Def.KEY_DIR_2;
                        wh = 100;
                        ht = 60;
                        sx = x + wh / 2;
                        num = 11;
                        this.__setColor(app, 0xffffff);
                        if (check_dim_key_csr_x == i && check_dim_key_csr_y == j)
                        {
                            sy = this.icade_col_par_get();
                            this.__setColor(app, this.icade_fnt_col_get());
                        }
                        save_flg = 0;
                        // The choice not stored is drawn grey: "OFF" when the value is nonzero,
                        // "ON" when it is 0.
                        if (i == 0)
                        {
                            if (c != 0)
                            {
                                save_flg = 1;
                                this.__setColor(app, 0x808080);
                            }
                            drawString_sub(app, "OFF", sx, ky, 1);
                        }
                        else
                        {
                            if (c == 0)
                            {
                                save_flg = 1;
                                this.__setColor(app, 0x808080);
                            }
                            drawString_sub(app, "ON", sx, ky, 1);
                        }
                        break;
                    case 1:
                        x = kx + 300;
                        y = ky - Def.KEY_DIR_2;
                        wh = 228;
                        ht = 60;
                        sx = x + wh / 2;
                        num = Def.KEY_DIR_SC_UP;
                        this.__setColor(app, 0xffffff);
                        if (check_dim_key_csr_x == i && check_dim_key_csr_y == j)
                        {
                            this.__setColor(app, this.icade_fnt_col_get());
                        }
                        // Stored values outside 4 to 11 leave the box without text.
                        if (c >= 4 && c <= 11)
                        {
                            if (Glb.japan)
                            {
                                drawString_sub(app, icade_opt_btn_str[c - 4], sx, ky, 1);
                            }
                            else
                            {
                                drawString_sub(app, eng_icade_opt_btn_str[c - 4], sx, ky, 1);
                            }
                        }
                        break;
                }
                sys_key_req_num_tag(col, num);
                // Registers the option's box as touch slot 14 + col.
                sys_key_req(14 + col, x, y, wh, ht, 1, 1);
                col++;
            }
            ky += sdx;
        }
        menu_ckpt_item_draw(app, 0, 8, Def.KEY_DIR_4, 2, 0, 8);

        // Soft key 1 plays a sound, resets the cursor, returns to phase Def.KEY_DIR_3, and sets
        // icade_active from sys_save[101].
        if ((app.joyTrg & Def._KEY_DIR_SOFT1) != 0)
        {
            snd_req_sub(app, Def.KEY_DIR_11, 1);
            app.selOption = app.selOpt = 0;
            app.gamPha = Def.KEY_DIR_3;
            if (app.sys_save[101] != 0)
            {
                icade_active = true;
            }
            else
            {
                icade_active = false;
            }
        }
    }

    /// <summary>
    /// Finds the row of a flat option index by subtracting each row's option count in turn. With
    /// counts {2, 1, 1} and base 101: index 0 or 1 gives row 0, selOpt 0 and selOptNum 0 or 1;
    /// index 2 gives row 1; index 3 gives row 2.
    /// </summary>
    void selOpt_selOptNum_set(GameLib app, int selOption, int bseidx, SByte[] idx_cnt_tbl, SByte[] syssave_idx_tbl)
    {
        int i, j, c;
        int syssave_idx;
        i = 0;
        j = 0;
        while (true)
        {
            c = idx_cnt_tbl[i];
            // selOption is below the running total, so it falls in row i.
            if (selOption < j + c)
            {
                break;
            }
            j += c;
            i++;
        }
        syssave_idx = syssave_idx_tbl[i];
        app.selOptIdx = i;
        // selOpt is the row's sys_save slot relative to the base, for example 102 - 101 = 1.
        app.selOpt = syssave_idx - bseidx;
        // selOptNum is the position inside the row, counted from that row's first option.
        app.selOptNum = selOption - j;
    }

	/// <summary>
	/// Stores the current UTC time as six short values for timer ueki_idx (0 to 2). The fields sit
	/// in arrays three apart: year at 3210, then month, day, hour, minute and second at 3213, 3216,
	/// 3219, 3222 and 3225.
	/// </summary>
	void set_ueki_time(GameLib app, int ueki_idx)
	{
		System.DateTime dt = System.DateTime.UtcNow;
		app.scr_hensu[3210 + ueki_idx] = (short) dt.Year;
		app.scr_hensu[3213 + ueki_idx] = (short) dt.Month;
		app.scr_hensu[3216 + ueki_idx] = (short) dt.Day;
		app.scr_hensu[3219 + ueki_idx] = (short) dt.Hour;
		app.scr_hensu[3222 + ueki_idx] = (short) dt.Minute;
		app.scr_hensu[3225 + ueki_idx] = (short) dt.Second;
	}

	/// <summary>
	/// Moves timer ueki_idx's stored time back one day, so a full day has passed and ueki_time_get
	/// then returns 0.
	/// </summary>
	void use_seichouzai(GameLib app, int ueki_idx)
	{
		System.DateTime dt;
		// The stored fields must form a valid date; otherwise the DateTime constructor throws
		// ArgumentOutOfRangeException.
		dt = new System.DateTime(app.scr_hensu[3210 + ueki_idx], app.scr_hensu[3213 + ueki_idx], app.scr_hensu[3216 + ueki_idx],
			app.scr_hensu[3219 + ueki_idx], app.scr_hensu[3222 + ueki_idx], app.scr_hensu[3225 + ueki_idx]);
		// 1日前
		dt = dt.AddDays(-1);
		app.scr_hensu[3210 + ueki_idx] = (short) dt.Year;
		app.scr_hensu[3213 + ueki_idx] = (short) dt.Month;
		app.scr_hensu[3216 + ueki_idx] = (short) dt.Day;
		app.scr_hensu[3219 + ueki_idx] = (short) dt.Hour;
		app.scr_hensu[3222 + ueki_idx] = (short) dt.Minute;
		app.scr_hensu[3225 + ueki_idx] = (short) dt.Second;
	}

	/// <summary>
	/// For each of the three timers whose state in scr_hensu[3201 + i] is at least Def.KEY_DIR_11,
	/// restarts the timer when its stored time lies ahead of the current UTC time.
	/// </summary>
	public void ueki_time_reset_chk(GameLib app)
	{
		int i;
        System.DateTime dt, dt2;
		dt2 = System.DateTime.UtcNow;
		for (i = 0; i < 3; i++)
		{
			if (app.scr_hensu[3201 + i] >= Def.KEY_DIR_11)
			{
				dt = new System.DateTime(app.scr_hensu[3210 + i], app.scr_hensu[3213 + i], app.scr_hensu[3216 + i], app.scr_hensu[3219 + i], app.scr_hensu[3222 + i], app.scr_hensu[3225 + i]);
				System.TimeSpan ts = dt2 - dt;
				// A negative span means the stored time is in the future, so the timer restarts
				// from now.
				if (ts.TotalSeconds < 0)
				{
					set_ueki_time(app, i);
				}
			}
		}
	}

	/// <summary>
	/// Returns the time left until timer ueki_idx reaches ueki_syuukaku_time[state -
	/// Def.KEY_DIR_11] hours after its start. mode 0 gives whole hours, 1 the minutes part and 2
	/// the seconds part. Example: 3 hours with 75 minutes gone gives 1, 45 and 0. The result is 0
	/// once a full day has passed, when time is up, or for any other mode.
	/// </summary>
	int ueki_time_get(GameLib app, int ueki_idx, int mode)
	{
		int min;
        System.TimeSpan ts;
        System.DateTime dt;
		min = 0;
		dt = new System.DateTime(app.scr_hensu[3210 + ueki_idx], app.scr_hensu[3213 + ueki_idx], app.scr_hensu[3216 + ueki_idx], app.scr_hensu[3219 + ueki_idx], app.scr_hensu[3222 + ueki_idx], app.scr_hensu[3225 + ueki_idx]);
		System.DateTime dt2 = System.DateTime.UtcNow;
		ts = dt2 - dt;
		// A full day since the start returns 0 in every mode, even if the configured time is
		// longer.
		if (ts.TotalDays >= 1)
		{
			min = 0;
		}
		else if (mode == 0)	// 時
		{
            // Truncation toward zero: 1.75 hours left gives 1.
            min = (int) ((ueki_syuukaku_time[app.scr_hensu[3201 + ueki_idx] - Def.KEY_DIR_11]) - ts.TotalHours);
			if (min < 0)
			{
				min = 0;
			}
		}
		else if (mode == 1)	// 分
		{
            // Minutes left modulo 60, for example (180 - 75) % 60 = 45.
            min = ((int) ((ueki_syuukaku_time[app.scr_hensu[3201 + ueki_idx] - Def.KEY_DIR_11]) * 60 - ts.TotalMinutes) % 60);
			if (min < 0)
			{
				min = 0;
			}
		}
		else if (mode == 2)	// 秒
		{
            // Seconds left modulo 60, for example (10800 - 4500) % 60 = 0.
            min = ((int) ((ueki_syuukaku_time[app.scr_hensu[3201 + ueki_idx] - Def.KEY_DIR_11]) * 3600 - ts.TotalSeconds) % 60);
			if (min < 0)
			{
				min = 0;
			}
		}
		return min;
	}

	/// <summary>
	/// Saves the current UTC year, month, day, hour and minute as 2-byte values at sys_save offsets
	/// 90 to 98 and writes sys_save out; seconds are not kept.
	/// </summary>
	void syuukaku_time_keep(GameLib app)
	{
        System.DateTime dt = System.DateTime.UtcNow;
		// The mask keeps the low 16 bits, which the Int16 cast then stores.
		bdat_set(app, app.sys_save , 90, (Int16)(dt.Year&65535) , 2);
		bdat_set(app, app.sys_save , 92, (Int16)(dt.Month&65535) , 2);
		bdat_set(app, app.sys_save , 94, (Int16)(dt.Day&65535) , 2);
		bdat_set(app, app.sys_save , 96, (Int16)(dt.Hour&65535) , 2);
		bdat_set(app, app.sys_save , 98, (Int16)(dt.Minute&65535), 2);
		data_idx_save(app , app.sys_save , 0 , 0 , Def.SYS_KEY_BUTTON_ON);
	}
}
