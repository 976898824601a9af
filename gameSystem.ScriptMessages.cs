using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Text;


public partial class gameSystem
{


	///////////
	//////
	int scr_action_chk_sub(GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
	{
		int code;
		int ck1;
		int mut1;
		int chk_idx;
		int ck0;
		int makStat;
		int chkp1;
		int chkp2;
		int chkp3;
		int chkdat;
		int chkflg;
		int hit;
		int gchr_mode;
		int i1;
		int j1;
		int k1;
		int l1;
		bool mutFlg;
		int oth_chr = 0;
		int oth_ok = 0;
		int mak_sub = 0;
		// Walks action records from start_idx. Each record has a base_size header whose first byte
		// is its code, then opcodes up to 0xff, 0xfe or 0xe4. The mask turns a saved short back
		// into its index: 40000 is stored as -25536 and comes back as 40000.
		start_idx &= 0xffff;

		app.set_par_flg = 0;
		app.makFlgCnt	= 0;
		app.makWorpCnt	= 0;
		app.makMstCnt	= app.makObjCnt = 0;
		app.makMedalCnt = 0;

		// Mode 2 resumes from the index an earlier call saved in scr_hensu[2].
		if (makFlg == 2) {
			start_idx		= app.scr_hensu[2] & 0xffff;
			app.scr_hensu[3]	= 0;
			// When another character is the subject, a record passes only if it also holds an 0xee
			// check or clears a character.
			if (app.scr_hensu[11] != app.plyIdx && app.scr_hensu[11] != 200){
				oth_chr = 1;
			}
		}

		chk_idx = start_idx;
		code = get_byte_code(app, start_idx);
		if (makFlg == 2 && code == 0xfe) {
			app.scr_hensu[2]	= 0;
			return -1;
		}

		ck0 		= 1;
		makStat	= 0;
		// While makStat is set, this record's effect opcodes are skipped.
		if (get_byte_code(app, start_idx + 1) == KEY_DIR_SC_DN && app.scr_flg[2] != 0) {
			makStat = 1;
		}
		start_idx += base_size;
		do {

			ck1 = get_byte_code(app, start_idx);
			if (ck1 == 0xff || ck1 == 0xfe || ck1 == 0xe4) {
				if (ck0 == 1 && oth_chr == 1 && oth_ok == 0) {
					ck0 = 0;
				}
				oth_ok = 0;
				// Mode 1 lists every record and keeps going. Other modes stop at the first record
				// whose checks passed, or at 0xfe.
				if (makFlg == 1 || (ck0 == 0 && ck1 != 0xfe)) {
					if (makFlg == 1) {
						if (code == 0xe4) { // 他のキャラ指定が書かれているアクションの場合
							mut1 = get_byte_code(app, chk_idx + 3);
							mut1 >>= 4;
							if (mak_sub != 0 || mut1 == KEY_DIR_SC_DN) {
								if (mut1 != KEY_DIR_SC_DN) {
									if (mut1 == 1) { // 確率モブ指定
										// A failing record stores 0, so each list keeps one slot
										// per record, in order.
										app.makMstIdx[app.makMstCnt] = (ck0 != 1) ? 0 : chk_idx;
										app.makMstCnt++;
									} else {			// オブジェクト(補助データ不使用のキャラ用)
										app.makObjIdx[app.makObjCnt] = (ck0 != 1) ? 0 : chk_idx;
										app.makObjCnt++;
									}
								} else {
									app.makWorpIdx[app.makWorpCnt] = (ck0 != 1) ? 0 : chk_idx;
									app.makWorpCnt++;
								}
							}
						} else if (app.makFlgCnt < 200) {
							app.makFlgIdx[app.makFlgCnt++] = (ck0 != 1) ? 0 : chk_idx;
						}
						if(ck1 == 0xfe) {
							// end of action
							return 0;
						}
					}

					ck0 = 1;
					makStat = 0;
					if (get_byte_code(app, start_idx + 1) == KEY_DIR_SC_DN && app.scr_flg[2] != 0) {
						makStat = 1;
					}
					chk_idx = start_idx;
					start_idx += base_size;
					code = ck1;
					mak_sub = 0;
				} else {
					if (makFlg == 2) {
						// Saves where the next record's opcodes start for a later mode 2 call. The
						// cast can go negative, and the mask undoes that on reload.
						app.scr_hensu[2]	= (short)start_idx;
					}
					if (ck0 != 0) {
						return chk_idx;
					}
					return -1;
				}
			} else {
				// An unknown opcode leaves chkp1 at 0, which ends the scan below with a return of
				// 0.
				chkp1 = 0;   // コンパイラが未定義扱いするので仕方なく代入
				// A failed check doesn't stop the scan, because its bytes must still be consumed
				// to find the next opcode.
				switch (ck1) {
					// 条件分岐
					case 0xfd:
					case 0xfc:
						// 0xfd wants each listed flag at 1 and 0xfc wants it at 0. The list runs
						// until a byte of 0xe4 or more, and chkp1 ends as one plus its length.
						chkflg = 1;
						if (ck1 == 0xfc) {
							chkflg = 0;
						}
						mut1 = -1;
						chkp1 = 1;
						while (true) {
							if (mut1 != -1) {
								if (chkflg != 0) {
									// For flags 6 to 9, a set test only looks at bit scr_flg[10].
									// With scr_flg[10] = 2 and scr_flg[7] = 1, the expected value
									// is 5, which differs, so the test fails. A clear test needs
									// the whole flag to be 0.
									if (mut1 >= 6 && mut1 <= 9) {
										chkflg = app.scr_flg[mut1] | (1 << app.scr_flg[10]);
									} else {
										chkflg = 1;
									}
								}
								// These three numbers are compared with ride map state, not
								// scr_flg.
								if (mut1 == KEY_SENSOR_INIT) {
									if (world_flg_ride_map_get(app, 1) != chkflg)
										ck0 = 0;
								} else if (mut1 == 65) {
									if (world_flg_ride_map_get(app, 3) != chkflg)
										ck0 = 0;
								} else if (mut1 == 58) {
									if (world_flg_ride_map_get(app, 2) != chkflg)
										ck0 = 0;
								} else if (app.scr_flg[mut1] != chkflg) {
									ck0 = 0;
								}
							}
							ck1 = get_byte_code(app, start_idx + chkp1);
							if (ck1 >= 0xe4) {
								break;
							}
							mut1 = get_byte_code(app, start_idx + chkp1);
							chkp1++;
						}
						break;
					case 0xf0:
					case 0xf1:
					case 0xf2:
					case 0xf3:
					case 0xf4:
					case 0xf5:
						chkdat = get_byte_code(app, start_idx + 1);
						j1 = get_byte_code(app, start_idx + 2);
						if (chk_flg(app, chkdat, j1, ck1) == 0) {
							ck0 = 0;
						}
						chkp1 = 3;
						break;
					case 0xe5:
					case 0xe6:
					case 0xf6:
					case 0xf7:
					case 0xf8:
					case 0xf9:
					case 0xfa:
					case 0xfb:
						mutFlg = true;
						chkdat = get_byte_code(app, start_idx + 1);
						j1 = get_byte_code(app, start_idx + 2);
						// Before an 0xf7 test, variable 307 is refreshed. It becomes 9999 when j1
						// is below 100 and scr_flg[230 + j1] is set, and otherwise comes from
						// chk_event with scr_hensu[299].
						if (chkdat == 307 && ck1 == 0xf7) {
							if (j1 < 100 && app.scr_flg[230 + j1] != 0) {
								app.scr_hensu[307] = 9999;
							} else {
								app.scr_hensu[307] = chk_event(app, 4, app.scr_hensu[299]);
							}
						}
						if (mutFlg && chk_hensu(app, chkdat, j1, ck1) == 0) {
							ck0 = 0;
						}
						chkp1 = 3;
						break;
					case 0xef:
						mut1 = 1;
						l1 = get_byte_code(app, start_idx + 1);
						chkdat = get_byte_code(app, start_idx + 2);
						k1 = get_byte_code(app, start_idx + 3);
						chkp1 = 4;
						// An optional fifth byte under 0xe4 replaces the default amount of 1 and
						// makes the opcode one byte longer.
						i1 = get_byte_code(app, start_idx + 4);
						if (i1 < 0xe4) {
							mut1 = i1;
							chkp1++;
						}
						if (chk_data(app, item_base_tbl[l1] + chkdat, k1, mut1) == 0) {
							ck0 = 0;
						}
						break;
					case 0xe7:
						chkdat = get_byte_code(app, start_idx + 1);
						k1 = chkdat;
						mutFlg = false;
						chkp1 = 4;
						// Position bytes are scaled by 60. When k1 & KEY_DIR_1 equals 1, the test
						// is an inclusive box: x 3 and width 2 accept scr_hensu[294] from 180 to
						// 300. Otherwise the position must match exactly.
						chkp2 = get_byte_code(app, start_idx + 2) * 60;
						chkp3 = get_byte_code(app, start_idx + 3) * 60;
						if ((k1 & KEY_DIR_1) == 1) {
							chkp1 = 6;
							i1 = get_byte_code(app, start_idx + 4) * 60;
							j1 = get_byte_code(app, start_idx + 5) * 60;
							if (app.scr_hensu[294] >= chkp2 && app.scr_hensu[294] <= (chkp2 + i1) && app.scr_hensu[295] >= chkp3 && app.scr_hensu[295] <= (chkp3 + j1))
								mutFlg = true;
						} else if (app.scr_hensu[294] == chkp2 && app.scr_hensu[295] == chkp3)
							mutFlg = true;
						if (!mutFlg) {
							ck0 = 0;
						}
						break;
					case 0xec:
						// The parameter list restarts only while the record still passes, and it
						// is stored only in chk_mode 0.
						if (ck0 != 0) {
							app.makParCnt = 0;
							app.set_par_flg = 1;
						}
						chkp1 = 1;
						do {
							chkdat = get_byte_code(app, start_idx + chkp1);
							if (chkdat < 0xe4) {
								if (chk_mode == 0 && ck0 != 0) {
									app.makParDat[app.makParCnt] = (sbyte)chkdat;
									app.makParCnt++;
								}
							} else {
								break;
							}
							chkp1++;
						} while (true);
						break;
					case 0xeb:
						// Effects run at once during the scan, so only checks placed before them
						// can stop them. A later failing check doesn't undo them.
						if (chk_mode == 0 && ck0 != 0 && makStat == 0) {
							chkdat = get_byte_code(app, start_idx + 1);
							k1 = get_byte_code(app, start_idx + 2);
							// Flags 6 to 9 set or clear bit scr_flg[10] instead of taking the
							// value.
							if (chkdat >= 6 && chkdat <= 9) {
								if (k1 != 0) {
									k1 = app.scr_flg[chkdat] | (1 << app.scr_flg[10]);
								} else {
									k1 = app.scr_flg[chkdat] & ~(1 << app.scr_flg[10]);
								}
							}
							app.scr_flg[chkdat] = (sbyte)k1;
							app.chrMakChk = true;
						}
						chkp1 = 3;
						break;
					case 0xea:
						if (chk_mode == 0 && ck0 != 0 && makStat == 0) {
							chkdat = get_byte_code(app, start_idx + 1);
							k1 = get_byte_code(app, start_idx + 2);
							app.scr_hensu[chkdat] = (short)k1;
							app.chrMakChk = true;
						}
						chkp1 = 3;
						break;
					case 0xe9:
						if (chk_mode == 0 && ck0 != 0 && makStat == 0) {
							chkdat = get_byte_code(app, start_idx + 1);
							k1 = get_byte_code(app, start_idx + 2);
							item_chk(app, chkdat, k1);
						}
						chkp1 = 3;
						break;
					case 0xee:
					case 0xed:
						if (ck1 == 0xee) {
							oth_ok = 1;
						}
						// 0xed tests scr_hensu[10] and 0xee tests scr_hensu[11]. chkChrHit gets
						// the list position of the last match.
						l1 = ck1 - 0xed;
						chkp1 = 1;
						hit = 0;
						app.chkChrHit	= -1;
						do {
							k1 = get_byte_code(app, start_idx + chkp1);
							if (k1 >= 0xe4) {
								// A record that has already failed stays failed.
								if (ck0 != 0)
									ck0 = hit;
								break;
							}
							if (app.scr_hensu[10 + l1] == (short)k1) {
								hit = 1;
								app.chkChrHit	= (chkp1 - 1);
							}
							chkp1++;
						} while (true);
						break;
					case 0xe8:
						gchr_mode = get_byte_code(app, start_idx + 1);
						chkp1 = 2;
						do {
							chkdat = get_byte_code(app, start_idx + chkp1);
							if (chkdat < 0xe4) {
								if (chk_mode == 0 && ck0 != 0 && makStat == 0) {
									switch (gchr_mode) {
										case 0:
											// クリア
											app.gchr_flg[chkdat] &= ~(1 << 4);
											gchr_Reset(app, chkdat);
											chr_idx_search(app, chkdat, app.gchr_x[chkdat], app.gchr_y[chkdat], 1);
											app.map_rewrite_flg	= 1;
											oth_ok		= 1;
											break;
										case 1:
											// 動かなくする
											app.gchr_flg[chkdat] |= (1 << 1) | (1 << 6) | (1 << 7);
											break;
										case 2:
											// 動くようにする
											app.gchr_flg[chkdat] &= ~((1 << 1) | (1 << 6) | (1 << 7));
											break;
									}
								}
								chkp1++;
								continue;
							}
							break;
						} while (true);
						break;
					default:
						break;
				}
				start_idx += chkp1;
				if (chkp1 == 0) {
					break;
				}
			}
		} while (true);
		return 0;
	}


	/// <summary>
	/// Returns the first index at or after start_idx whose byte equals the low 8 bits of chk_dat.
	/// Returns -1 at a 255 byte followed by 0xfc; nothing else bounds the scan.
	/// </summary>
	private int chk_scr_dat(GameLib app, int start_idx, int chk_dat)
	{
		int r;
		int c = chk_dat & 0xff;
		while (true) {
			if ((r = get_scr_code(app, start_idx, 0)) == 255 && (app.scr_data[start_idx + 1] & 0xff) == 0xfc)
				return -1;
			else if (r == c)
				break;
			else
				start_idx++;
		}
		return start_idx;
	}


	/// <summary>
	/// Finds a label: byte 92, characters from KEY_DIR_SHARP to 57, then a 0 byte. It returns the
	/// index after the 0 when the number equals chknum, or is 9999, which matches any request.
	/// Label 92 '1' '2' 0 at index 100 reads 12 and returns 104. The search runs forward only.
	/// </summary>
	private int chk_scr_msg(GameLib app, int start, int chknum)
	{
		int r, f;
		int adr = -1;
		int c;
		StringBuilder sb = new StringBuilder(string.Empty);

		app.scr_now_chk_msg = -1;
		if (start < 0) {
			start &= 0xffff;
		}

		do {
			start = chk_scr_dat(app, start, 92);
			if (start >= 0) {
				r = 1;
				f = 0;
				sb.Length = 0;
				do {
					c = get_scr_code(app, start + r, 0);
					if (c >= KEY_DIR_SHARP && c <= 57) {
						sb.Append((char)c);
						r++;
					} else {
						f = 1;
					}
				} while (f == 0);
				if (c == 0) {
					try {
						c = int.Parse(sb.ToString());
					} catch(Exception) {
						c = 0;
					}
					sb.Length = 0;
					if (c == chknum || c == 9999) {
						adr = start + r + 1;
						app.scr_now_chk_msg = c;
					}
				}
				start++;
			}
		} while (adr == -1 && start >= 0);
		return adr;
	}


	/// <summary>
	/// Reads one NAME=value command. State 0 waits for KEY_DIR_26 or KEY_DIR_30, state 1 takes the
	/// name up to '=', state 2 takes the value up to KEY_DIR_30 or KEY_DIR_27, and state 3 skips to
	/// 92 or KEY_DIR_26. Returns 0 when another command may follow and 1 when 92 ends the block.
	/// str_num_idx is where the caller resumes.
	/// </summary>
	private int cmd_dat_get(GameLib app, sbyte[] str, int idx, int mode = 0)
	{
		string dt = string.Empty;
		int sidx,top,step;
		sbyte o;

		app.str_num_idx		= sidx = idx;
		app.str_end_cod		= (char)0;
		top					= 0;
		step				= 1;
		for(;top < 4;idx++) {
			o = str[idx];
			switch(top) {
				case 0:
					if(o == KEY_DIR_26 || o == KEY_DIR_30) {
						sidx	= idx;
						top		= 1;
					}
					sidx++;
					break;
				case 1:
					if(o == 61) {
						app.get_cmd = sjis_to_unicode(str, sidx, idx - sidx);
						sidx	= idx + 1;
						top		= 2;
					} else if (mode == 1) {
						if (o == KEY_DIR_30 || o == KEY_DIR_27) {
							app.get_cmd	= string.Empty;
							top		= 2;
							idx--;		// 同じ文字を値の終端として再判定
						}
					}
					break;
				case 2:
					if (o == KEY_DIR_30 || o == KEY_DIR_27) {
						// The terminator byte is included so str_num_get sees its end mark.
						dt = sjis_to_unicode(str, sidx, idx - sidx + 1);
						app.get_dat	= str_num_get(app, dt, 0, ",)", 0);
						if (o == KEY_DIR_30) {
							app.str_num_idx	= idx;
							step			= 0;
							top				= 4;
						} else {
							top				= 3;
						}
					}
					break;
				case 3:
					if (o == 92) {
						app.str_num_idx	= idx;
						top				= 4;
					} else if (o == KEY_DIR_26) {
						app.str_num_idx	= idx;
						top				= 4;
						step			= 0;
					}
					break;
			}
		}

		return step;
	}


	private void msg_game_set(GameLib app)
	{
		int i;
		int cmd_end;
		int mode;
		int chrno;

		cmd_end = -1;
		mode = 0;
		btl_wait_jyoken_reset(app);

		initMessageGameWait(app);

		app.scr_msg_idx++;
		app.scr_hensu[276] = 2;
		i = 0;

		while (i == 0) {
			i = cmd_dat_get(app, app.scr_data, app.scr_msg_idx, mode);
			if (app.get_cmd == "G") {			// 戦闘可否
				app.scr_hensu[277] = (short)app.get_dat;
				cmd_end = app.get_dat;
			} else if (app.get_cmd == "P") {	// 背景パターン
				app.scr_hensu[317] = (short)app.get_dat;
			} else if (app.get_cmd == "F") {	// 対応戦闘フィールド
				app.scr_btl_field = (short)app.get_dat;
				app.btbg_kousei_tbl_sub_idx = 0;
			} else if (app.get_cmd == "W") {	// 指示コード
				// W opens a new wait slot, and D, C and L fill the latest one, so they must follow
				// their W.
				app.scr_btl_wait_idx++;
				app.scr_btl_wait[app.scr_btl_wait_idx]		= (short)app.get_dat;
			} else if (app.get_cmd == "D") {	// 指示値
				app.scr_btl_wait_dat[app.scr_btl_wait_idx]	= app.get_dat;
			} else if (app.get_cmd == "C") {	// 対象キャラ
				app.scr_btl_wait_chr[app.scr_btl_wait_idx]	= (short)btl_chr_idx_get(app, app.get_dat);
			} else if (app.get_cmd == "L") {	// 指示ラベル
				app.scr_btl_wait_label[app.scr_btl_wait_idx] = app.get_dat;
			} else if (app.get_cmd == "I" || app.get_cmd == "K" || app.get_cmd == "TOP" || app.get_cmd == "NXT" || app.get_cmd == "KS") {
				if (app.get_cmd == "K" || app.get_cmd == "TOP" || app.get_cmd == "NXT") {
					// Only ids 210 to 223 are placed.
					if ((app.get_dat >= 210) && (app.get_dat <= (210 + 14 - 1))) {		// キャラは14人まで
						int nxt_flg;
						chrno = btl_chr_idx_get(app, app.get_dat);
						nxt_flg = (app.get_cmd == "NXT") ? 1 : 0;
						// K and TOP use slot 0 and NXT uses slot 1, each one higher when btl_pha
						// is 5.
						if (app.btl_pha == 5) {
							nxt_flg += 1;
						}
						app.btl_que_chr_pos_ini[nxt_flg]	= chrno;
						btl_que_chr_pos_set(app, chrno, nxt_flg);
					}
				}
			} else if (app.get_cmd == "COM") {	// 操作ターン数
				if (app.get_dat == 4 || app.get_dat == 2) {		// 方針チュートリアル有効
					if (app.get_dat == 4) {
						app.btl_tut_flg = 1;
					}
					app.scr_btl_sakusen_lock = 1;
				} else if (app.get_dat == 9 || app.get_dat == 3) {	// 方針操作ロック解除
					if (app.get_dat == 9) {
						app.btl_tut_flg = 0;
					}
					app.scr_btl_sakusen_lock = 0;
				} else if (app.get_dat == 5 || app.get_dat == 6) {	// 戦闘終了後配置操作チュートリアル有効
					app.btl_last_flg = (short)app.get_dat;
				} else if (app.get_dat == 7) {		// 入れ替えロック
					app.que_irekae_lock = 1;
				}
			} else if (app.get_cmd == "US") {	// スキルで戦闘終了に使用
				app.btl_skl_use_select = (short)app.get_dat;
			} else if (app.get_cmd == "ND") {		// 死なないキャラ
				int ndChr;
				ndChr = btl_chr_idx_get(app, app.get_dat);
				app.btl_chr_no_death |= (1 << ndChr);
			} else if (app.get_cmd == "OD") {		// 一度死んだら行動停止
				int odChr;
				odChr = btl_chr_idx_get(app, app.get_dat);
				app.btl_chr_one_death |= (1 << odChr);
			} else if (app.get_cmd == "EC") {		// スキルで戦闘終了するキャラ
				int esChr;
				esChr = btl_chr_idx_get(app, app.get_dat);
				app.btl_end_chr	= esChr;
			} else if (app.get_cmd == "TGT") {		// 専スキ対象ユーザ
				int ttChr;
				ttChr = btl_chr_idx_get(app, app.get_dat);
				app.btl_eve_target = (short)ttChr;
			} else if (app.get_cmd == "SC") {		// セレクト表示に出ないユーザ
				int scChr;
				scChr = btl_chr_idx_get(app, app.get_dat);
				app.btl_menu_sel_chr |= (1 << scChr);
			} else if (app.get_cmd == "TK0US") {		// このターンに使われたスキル0
				app.toki_btl_skl_use_select[0] = (short)app.get_dat;
			} else if (app.get_cmd == "TK1US") {	// このターンに使われたスキル1
				app.toki_btl_skl_use_select[1] = (short)app.get_dat;
			} else if (app.get_cmd == "KOUSEI") {	// 背景パターン編成
				app.btbg_kousei_tbl_sub_idx = (sbyte)app.get_dat;
			} else if (app.get_cmd == "FADE") {	// フェードアウトロック
				setEnableLockFadeOut();
			} else if (cmd_end == KEY_DIR_SC_UP && app.get_cmd != "EX") { // JMP
				setParaMessageGameWait(app, app.get_cmd, app.get_dat);
				mode = 1;
			}

			app.scr_msg_idx = app.str_num_idx;
		}

		chrno = app.scr_data[app.scr_msg_idx + 1] & 0xff;
		// After the block, 0x4b skips two bytes. 0x45 parks the index in scr_msg_idx_mem and sets
		// it to -1, and msg_jmp_chk restores it from there.
		if (chrno == 0x4b) {
			app.scr_msg_idx += 2;
		} else if (chrno == 0x45) {
			sys_msg_key_wait_req = 1;
			app.scr_msg_idx_mem	= app.scr_msg_idx;
			app.scr_msg_idx	= -1;
			app.next_target_set = 1;
		}
		if (app.scr_hensu[277] != 5) {
			app.name_kao_set_flg = 0;
			app.name_win_cod 	= app.name_win_idx = 999;
			app.name_win_cod_old 	= 999;
		}

		bup_set(app, 0, 3, -1);
		clearUpdateBustupPosition();
		app.sftKeyChg	= 0;
		app.sftKeyChg2	= 0;
	}

	/// <summary>
	/// The message window. The page of the message at scr_msg_idx is read (msg_page_read) and
	/// shown letter by letter; a tap, the select key that the whole screen is while a message
	/// shows, shows the rest of the page, and on a page all shown goes on to the next page or ends
	/// the message. While message game 4, the weapon workshop, runs it takes the window's place;
	/// once a game has ended (scr_hensu[276] 1) the message goes on. Returns 0 while the message
	/// history covers the field, else 1.
	/// </summary>
	private int msg_game_ctrl(GameLib app)
	{
		if (app.scr_hensu[276] == 2 && app.scr_hensu[277] == 4) {
			menu_custom_ctrl(app);
			return 1;
		}
		if (app.scr_hensu[276] == 1) {
			app.scr_hensu[276] = 0;
		}
		if (app.scr_msg_wait == 0 && app.scr_msg_idx != -1) {
			msg_page_read(app);
		}
		if (app.scr_msg_wait != 0) {
			if (app.scr_msg_put_cnt < app.scr_msg_cnt_max) {
				// The speed option 2 (the default) shows a page at once; 0 and 1 set the step
				// (txt_spd_chg).
				app.scr_msg_put_cnt += (app.sys_save[6] == 2) ? app.scr_msg_cnt_max : app.scr_msg_cnt_add;
				if (app.scr_msg_put_cnt > app.scr_msg_cnt_max || (app.joyTrg & _KEY_DIR_SELECT) != 0) {
					app.scr_msg_put_cnt = app.scr_msg_cnt_max;
				}
			} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
				// A page left before scr_msg_draw's countdown has kept it goes into the history now,
				// under its speaker's name as scr_msg_draw puts it.
				if (app.scr_msg_draw_chk > 0) {
					if (app.name_win_idx != -1 && app.name_win_idx != 999 && app.name_win_idx != app.keep_scr_name_idx) {
						app.now_scr_msg[0] = get_chr_name(app, app.name_win_idx);
					}
					Array.Copy(app.now_scr_msg, app.save_now_scr_msg, 11);
					msg_rireki_set(app);
				}
				snd_req_sub(app, 25, 1);
				scr_msg_clr(app);
			}
		}
		if (app.scr_msg_wait != 0) {
			msg_window_draw(app, 32, 376 + screen_ofy, 0);
			scr_name_draw(app);
			scr_msg_draw(app);
		}
		app.old_scr_msg_wait = app.scr_msg_wait;
		return (app.rireki_disp_flg == 0) ? 1 : 0;
	}

	/// <summary>
	/// Reads one page of the message at scr_msg_idx into scr_msg: Shift-JIS text, a line at each
	/// '\n', up to a code. Codes follow a '\' (92), as the ones msg_game_set reads after its block:
	/// K ends the page, E the message; B( ) holds the keys of msg_game_set (G=4 opens the weapon
	/// workshop in place of the page); ( ) holds
	/// commands NAME=n1,n2,... (msg_cmd_get): F=flag,value and H=variable,value write through
	/// scr_flg_set and scr_hensu_set, I=item,count gives an item (item_chk), A=character shows a hidden character (gchr_flg bit 32, as
	/// the hero of a new game starts; gchr_visible_ctrl shows it), N=character names the speaker
	/// (get_chr_name: scr_name_draw's window and the history's name line; 999 none, as a message
	/// game's keys and an event's end leave it), S=track,number plays through
	/// scr_snd_req,
	/// J=label[,map,x,y,facing] jumps as msg_jmp_chk does, and Y=price[,label] is the inn: the
	/// party is healed (all_ply_kaifuku) for the price in gold, or short of it jumps to the label. A message label ('\' and digits) or the
	/// next script label also ends the message. A page waits for its tap (scr_msg_wait 1), and a
	/// message that has ended leaves scr_msg_idx at -1.
	/// </summary>
	private void msg_page_read(GameLib app)
	{
		int idx = app.scr_msg_idx;
		int line = 0;
		int total = 0;
		StringBuilder text = new StringBuilder();

		scr_msg_clr(app);
		while (idx != -1) {
			int b = app.scr_data[idx] & 0xff;
			int c = app.scr_data[idx + 1] & 0xff;
			if (b == 92 && c == 0x4b) {
				idx += 2;
				break;
			} else if (b == 92 && c == 40) {
				idx = msg_cmd_exec(app, idx + 1);
			} else if (b == 92 && c == 0x42) {
				app.scr_msg_idx = idx;
				msg_game_set(app);
				idx = app.scr_msg_idx;
				if (app.scr_hensu[277] == 4) {
					menu_custom_init(app);
					return;
				}
				if (idx != -1 && (app.scr_data[idx] & 0xff) == 92 && (app.scr_data[idx + 1] & 0xff) != 0x42 && (app.scr_data[idx + 1] & 0xff) != 40) {
					break;
				}
			} else if (b == 92 || (b == 0xff && c == 0xfc) || b == 0) {
				app.scr_msg_idx_mem = idx;
				idx = -1;
			} else if (b == 10) {
				msg_line_set(app, line++, text.ToString(), ref total);
				text.Length = 0;
				idx++;
			} else {
				int len = (b >= 128 && (b < 160 || b >= 224)) ? 2 : 1;
				text.Append(sjis_to_unicode(app.scr_data, idx, len));
				idx += len;
			}
		}
		msg_line_set(app, line, text.ToString(), ref total);
		app.scr_msg_idx = idx;
		app.scr_msg_cnt_max = total * KEY_DIR_6;
		app.scr_msg_put_cnt = 0;
		app.scr_msg_wait = 1;
		// scr_msg_draw keeps the lines it draws and, once the page is all shown, puts them in the
		// message history.
		app.scr_msg_draw_chk = 100;
	}

	// Line i of the page: the text, its width without the %-codes (a_msg) and its letter count.
	private void msg_line_set(GameLib app, int i, string str, ref int total)
	{
		if (i >= 10) {
			return;
		}
		string plain = System.Text.RegularExpressions.Regex.Replace(str, "%[A-Z][0-9]{0,2}%?", "");
		app.scr_msg[i] = str;
		app.a_msg[i].Length = 0;
		app.a_msg[i].Append(plain);
		app.scr_msg_cnt[i] = plain.Length;
		app.scr_msg_line = i;
		total += plain.Length;
	}

	/// <summary>
	/// Runs the command of the block that starts at the '(' at idx and returns the index after its
	/// ')', or -1 when the block has no end.
	/// </summary>
	private int msg_cmd_exec(GameLib app, int idx)
	{
		int end = chk_scr_dat(app, idx, 41);
		int jump = 0;
		if (end < 0) {
			return -1;
		}
		msg_cmd_get(app, sjis_to_unicode(app.scr_data, idx + 1, end - idx), 0, ",)");
		app.msg_jmp_map = app.scr_hensu[299];
		app.msg_jmp_x = app.msg_jmp_y = app.msg_jmp_muki = -1;
		if (app.msg_cmd_str == "F" && app.msg_num_cnt >= 2) {
			scr_flg_set(app, app.msg_num[0], app.msg_num[1]);
			app.chrMakChk = true;
		} else if (app.msg_cmd_str == "H" && app.msg_num_cnt >= 2) {
			scr_hensu_set(app, app.msg_num[0], app.msg_num[1]);
			hen_calc_chk(app, app.msg_num[0]);
			app.chrMakChk = true;
		} else if (app.msg_cmd_str == "A" && app.msg_num_cnt >= 1) {
			app.gchr_flg[app.msg_num[0]] &= ~KEY_DIR_18;
		} else if (app.msg_cmd_str == "N" && app.msg_num_cnt >= 1) {
			app.name_win_cod = app.name_win_idx = (short)app.msg_num[0];
		} else if (app.msg_cmd_str == "I" && app.msg_num_cnt >= 2) {
			app.item_chk_cnt = app.msg_num[1];
			item_chk(app, app.msg_num[0], 1);
		} else if (app.msg_cmd_str == "S" && app.msg_num_cnt >= 2) {
			scr_snd_req(app, app.msg_num[0], app.msg_num[1]);
		} else if (app.msg_cmd_str == "Y" && app.msg_num_cnt >= 1) {
			if (sint_get(app, app.scr_hensu, 308) >= app.msg_num[0]) {
				hen_gold_add(app, -app.msg_num[0]);
				all_ply_kaifuku(app);
			} else if (app.msg_num_cnt >= 2) {
				jump = app.msg_num[1];
			}
		} else if (app.msg_cmd_str == "J" && app.msg_num_cnt >= 1) {
			jump = app.msg_num[0];
			if (app.msg_num_cnt >= 2) {
				app.msg_jmp_map = app.msg_num[1];
			}
			if (app.msg_num_cnt >= 4) {
				app.msg_jmp_x = app.msg_num[2];
				app.msg_jmp_y = app.msg_num[3];
			}
			if (app.msg_num_cnt >= 5) {
				app.msg_jmp_muki = app.msg_num[4];
			}
		}
		if (jump == 0) {
			return end + 1;
		}
		app.msg_jmp_flg = 1;
		app.msg_jmp_lavel = jump;
		app.scr_msg_idx = end + 1;
		msg_jmp_chk(app);
		return app.scr_msg_idx;
	}

	private bool scr_eve_run;

	/// <summary>
	/// The script's step, once a frame before the field moves. At a map's start (scr_hensu[0] 3,
	/// set after scr_init) the map script's header at its label 0 is read: two-byte label references
	/// (FC n) to its make records (scr_hensu[1]), its talk records (scr_hensu[15]), its event
	/// table (make_eve_field_map_tbl) and its messages (scr_hensu[306]); the common script's
	/// messages follow its entry (scr_hensu[5800]). The map's characters are placed, then the
	/// event that the table gives (eve_msg_go_chk) runs its message. A talk (scr_hensu[0] 2, the
	/// event of the talk record in scr_hensu[3]) runs event 13, a chest, as the chest opens: its
	/// item once (item_chk, tbox_open) and a dialog saying so; event 22 the map message that
	/// eve_msg_go_chk found; event 44 the quest board (menu_mission_init), which runs until its back
	/// key starts the menu pattern's end (scr_hensu[3] 44, [4] 1); any other event the message
	/// labelled with its number. An event ends
	/// once its message and dialog have: a map event is marked done (flg_eve_sys_set) and the field
	/// is the player's. A warp to another map (scr_hensu[6] 6) loads it (worp_map_load).
	/// </summary>
	private void scr_go(GameLib app, int mode)
	{
		if (app.scr_hensu[6] == 6) {
			worp_map_load(app);
			return;
		}
		if (app.scr_hensu[0] == 3 && app.scr_flg[36] == 0) {
			int head = app.scr_label[0];
			app.scr_hensu[0] = 0;
			app.scr_hensu[1] = (short)get_scr_code(app, head, 2);
			app.scr_hensu[15] = (short)get_scr_code(app, head + 2, 2);
			make_eve_field_map_tbl(app, get_scr_code(app, head + 4, 2));
			app.scr_hensu[306] = (short)get_scr_code(app, head + 6, 2);
			app.scr_hensu[5800] = (short)app.scr_idx;
			mes_chr_make_chk(app, 1);
			if (eve_msg_go_chk(app)) {
				app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[306], app.scr_hensu[278]);
				app.scr_hensu[3] = app.scr_hensu[275];
				app.scr_hensu[0] = 3;
				app.scr_flg[36] = 1;
				scr_eve_run = true;
			}
		}
		if (app.scr_flg[36] != 0 && !scr_eve_run) {
			scr_eve_run = true;
			if (app.scr_hensu[3] == 13) {
				int box = app.eve_chr_num - app.tboxIdx;
				if (tbox_open_chk(app, app.scr_hensu[299], box) == 0) {
					item_chk(app, app.makParDat[1], 1);
					tbox_open(app, app.scr_hensu[299], box);
					tbx_open_set(app, app.eve_chr_num, 0);
					dialog(app, item_nam_tbl[app.makParDat[1]] + "を手に入れた！");
				}
			} else if (app.scr_hensu[3] == 22) {
				app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[306], app.scr_hensu[278]);
			} else if (app.scr_hensu[3] == 44) {
				menu_mission_init(app);
			} else {
				app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[306], app.scr_hensu[3]);
				if (app.scr_msg_idx == -1) {
					app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[5800], app.scr_hensu[3]);
				}
			}
		} else if (scr_eve_run && app.scr_hensu[3] == 44 && app.scr_hensu[4] == 0) {
			menu_mission_ctrl(app);
		} else if (scr_eve_run && app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.dialogFlg == 0) {
			if (app.scr_hensu[0] == 3) {
				flg_eve_sys_set(app, app.scr_hensu[275]);
			}
			scr_eve_run = false;
			app.name_win_cod = app.name_win_idx = 999;
			app.scr_hensu[0] = 0;
			app.scr_hensu[3] = 0;
			app.scr_hensu[4] = 0;
			app.scr_flg[36] = 0;
			// A message that set battle keys (msg_game_set, the group in scr_hensu[317]) starts
			// its battle as a symbol's touch does, which keeps the keys until it ends; any other
			// message game is over with the event.
			if (app.scr_hensu[276] != 0 && app.scr_hensu[317] >= 0) {
				app.btl_emy_pos_num = -1;
				efe_set(app, 22, 12, 0, 0, 0);
				app.map_effect_mode = 1;
				snd_req_sub(app, 31, 1);
			} else {
				app.scr_hensu[276] = 0;
			}
		}
	}

	// A warp to another map (scr_hensu[6] 6, worpMap the field << 2 | place): the map loads
	// (phase 11) with the player at the warp's target (worpPos).
	private void worp_map_load(GameLib app)
	{
		app.scr_hensu[6] = 0;
		app.scr_hensu[260] = app.scr_hensu[299] = (short)(app.worpMap >> 2);
		app.scr_hensu[300] = (short)(app.worpMap & 3);
		worp_char_make_set(app);
		app.gamPha = 11;
	}

	/// <summary>
	/// Flag 1 searches for a label, 2 searches from scr_hensu[306], 3 uses the label as an index, 4
	/// pops a gosub, and 5 pushes one and jumps.
	/// </summary>
	private void msg_jmp_chk(GameLib app)
	{
		int f = 0;
		if (app.msg_if_jyoken != -1) {
			// Only choices 0 and 1 with a positive label jump. Choice state is cleared either way.
			if (app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1 && app.msg_if_jyoken < app.msg_if_jmp_cnt && app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0) {
				if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0) {
					app.msg_jmp_flg = 3;
				} else {
					app.msg_jmp_flg = 1;
				}
				app.msg_jmp_lavel		= app.msg_if_jmp_lavel[app.msg_if_jyoken];
				app.msg_jmp_map			= app.msg_if_jmp_map[app.msg_if_jyoken];
				app.msg_jmp_x			= app.msg_if_jmp_x[app.msg_if_jyoken];
				app.msg_jmp_y			= app.msg_if_jmp_y[app.msg_if_jyoken];
				app.msg_jmp_muki		= app.msg_if_jmp_muki[app.msg_if_jyoken];
			}
			app.msg_if_jyoken		= -1;
			app.uin_cnt_max	= 0;
			app.uin_sindo = app.sel_idx = app.uin_cnt = 0;
		}

		if (app.msg_jmp_flg == 4) {
			// With an empty stack the index stays where it is.
			if (app.wk_scr_gosub_cnt >= 0) {
				app.scr_msg_idx			= app.wk_scr_gosub[app.wk_scr_gosub_cnt];
				app.wk_scr_gosub_cnt--;
			}
			app.msg_jmp_flg			= 0;
			f						= 1;
		} else if (app.msg_jmp_flg == 5) {
			// Pushes the next index and jumps within the current map. An x of -1 skips the warp.
			app.wk_scr_gosub_cnt++;
			app.wk_scr_gosub[app.wk_scr_gosub_cnt] = app.scr_msg_idx + 1;
			app.msg_jmp_map			= app.scr_hensu[299];
			app.msg_jmp_x			= -1;
			app.msg_jmp_flg			= 1;
			f						= 1;
		}
		
		if (app.msg_jmp_flg != 0) {
			if (f == 0 && app.msg_jmp_flg != 3) {
				// Labels 10000 to 10169 also select events 0 to 169, so 10025 sets event 25. The
				// old event goes to flg_eve_sys_set first.
				int i = app.msg_jmp_lavel - 10000;
				if (i >= 0 && i < 170) {
					flg_eve_sys_set(app, app.scr_hensu[275]);
					app.map_msg_eve = app.scr_hensu[275] = (short)i;
				}
				app.scr_hensu[293] = (short)app.msg_jmp_lavel;
			}
			if (app.msg_jmp_map == app.scr_hensu[299]) {
				// Restores an index parked by a key wait before searching from it.
				if (app.scr_msg_idx == -1) {
					app.scr_msg_idx			= app.scr_msg_idx_mem;
				}
				if (app.msg_jmp_flg == 3) {
					app.scr_msg_idx		= app.msg_jmp_lavel;
				} else if (app.msg_jmp_flg == 2) {
					app.scr_msg_idx		= chk_scr_msg(app, app.scr_hensu[306], app.msg_jmp_lavel);
				} else {
					// The search runs forward only, so a miss retries from scr_hensu[306] and then
					// from scr_hensu[5800].
					app.scr_msg_idx		= chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
					if (app.scr_msg_idx == -1) {
						app.scr_msg_idx		= chk_scr_msg(app, app.scr_hensu[306], app.msg_jmp_lavel);
					}
					if (app.scr_msg_idx == -1) {
						app.scr_msg_idx		= chk_scr_msg(app, app.scr_hensu[5800], app.msg_jmp_lavel);
					}
				}

				if (app.msg_jmp_x >= 0) {
					chara_worp_3d(app, (short)(app.msg_jmp_x * 60), KEY_ALL_WORK_IDX, (short)(app.msg_jmp_y * 60), (sbyte)app.msg_jmp_muki);
					if (emy_pos_area_set(app, (app.msg_jmp_x * 60), (app.msg_jmp_y * 60)) != 0) {
						emy_data_init(app, 1);
						emy_all_pop(app);
					}
					app.msg_jmp_x		= -1;
				}
				app.scr_hensu[293] = 9999;
			} else {
				// The target is on another map, so a warp is requested instead of moving the
				// index.
				app.scr_hensu[6] = 6;
				app.worpPosX = app.msg_jmp_x * 60;
				app.worpPosY = app.msg_jmp_y * 60;
				app.worpMuki = (sbyte)app.msg_jmp_muki;
				app.worpMap = app.msg_jmp_map;
				app.worpFlg = 2;
				app.mes_worp_flg = 1;
			}
			app.msg_jmp_flg	= 0;
			app.uin_cnt_max	= 0;
			app.uin_sindo = app.sel_idx = app.uin_cnt = 0;
		}
	}
}
