/*
 * Grants and stores premium tickets, keeps a registry of named bust-up portraits, rebuilds the
 * party lineup work, handles field character hits, draws map tiles, and loads one map's data
 * tables. The map loaders call map_data_read with a type number and an index from
 * gctrl_map_idx_get, and each decodes app.any_buff into app's tables. gctrl_map_png_set builds
 * chgWlk, which maps tile numbers to renumbered attribute indices. gctrl_map_ptn_tbl_get and
 * map_ex_ptn_tbl_get read chgWlk, so it should be built for the same map first. Ticket counts are
 * mirrored across three work arrays and persisted through sys_save[156].
 */
using Project3D;

public partial class gameSystem
{
	/// <summary>
	/// Chosen next phase after the ticket notice closes: 6 goes straight to gamPha 6, and any other
	/// value goes through changeNextPhasePhaTit.
	/// </summary>
	private int selNumMemEula;
	private long game_q_save_wait;
	private int kumo_stop;
	// One slot per registered name (KEY_DIR_ANA_ALL of them).
	private int[] def_face_name = new int[KEY_DIR_ANA_ALL], def_face_chr = new int[KEY_DIR_ANA_ALL], def_face_posi = new int[KEY_DIR_ANA_ALL];
	private int[] def_face_type = new int[KEY_DIR_ANA_ALL], def_face_mouth = new int[KEY_DIR_ANA_ALL], def_face_tere = new int[KEY_DIR_ANA_ALL];
	private int[] def_face_sub_type = new int[KEY_DIR_ANA_ALL], def_face_mouth_sub_type = new int[KEY_DIR_ANA_ALL];
	/// <summary>
	/// The option slots keep whatever req_name_bust_up was given, -1 included, and set_name_bust_up
	/// copies them out unchanged.
	/// </summary>
	private int[] def_face_opt1 = new int[KEY_DIR_ANA_ALL], def_face_opt1_x = new int[KEY_DIR_ANA_ALL], def_face_opt1_y = new int[KEY_DIR_ANA_ALL];
	private int[] def_face_opt2 = new int[KEY_DIR_ANA_ALL], def_face_opt2_x = new int[KEY_DIR_ANA_ALL], def_face_opt2_y = new int[KEY_DIR_ANA_ALL];

	/// <summary>
	/// Returns true only when tickets were granted on this call. sys_save[157] records the last
	/// EVENT value handled, so each EVENT value grants at most once. A DATE count of 99 records the
	/// event without granting anything. A count of 0 or less records nothing, so the check runs
	/// again on the next call.
	/// </summary>
	private bool CheckGatyaTicket(gameSystem.GameLib app)
	{
		int offset = 0;
		gameSystem.VersionData eventData = this.get_VersionData("EVENT");
		gameSystem.VersionData dateData = this.get_VersionData("DATE");
		if (eventData == null || dateData == null)
		{
			return false;
		}
		if ((int)app.sys_save[157] < eventData.value[0])
		{
			int count = dateData.value[0];
			if (count == 99)
			{
				app.sys_save[157] = (sbyte)(eventData.value[0] + offset);
				return false;
			}
			if (count > 0)
			{
				app.sys_save[157] = (sbyte)(eventData.value[0] + offset);
				this.AddTicket(app, count);
				// ticket_num is the amount GatyaTicketPhase announces; while it stays above zero,
				// that phase keeps drawing the notice.
				app.ticket_num = (sbyte)count;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Called once per frame while the notice is up. The joyTrg mask test sets ticket_num to 0, and
	/// the next frame then leaves the phase.
	/// </summary>
	private void GatyaTicketPhase(gameSystem.GameLib app)
	{
		int baseY = 140;
		if ((app.joyTrg & 17408L) != 0L)
		{
			app.ticket_num = 0;
		}
		if ((int)app.ticket_num <= 0)
		{
			if (this.selNumMemEula == 6)
			{
				app.gamPha = 6;
			}
			else
			{
				this.changeNextPhasePhaTit(app, this.selNumMemEula, false);
			}
		}
		else
		{
			string[] lines = new string[]
			{
				string.Format("プレミアムチケットが{0}枚プレゼントされました。", this.get_str_large_num(app, (int)app.ticket_num, 1)),
				string.Empty,
				string.Empty,
				"【メニュー】⇒【ショップ】⇒【創生に挑戦！！】",
				"から、プレミアムチケットを消費して武器や防具、",
				"アクセサリなどが入手できます！",
				string.Empty,
				string.Empty
			};
			// The overlay covers the full 960x640 screen, and text is centred on x 480. Lines are
			// spaced KEY_DIR_10 apart below the title.
			this.fillRectRGB(0, 0, 960, 640, -1308622848, 0, 1);
			this.draw_ptn(app, 1297, 146, baseY);
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			this.setFont(0, KEY_DIR_6);
			this.drawString_sub(app, "----プレミアムチケットプレゼント----", 480, baseY + KEY_DIR_26, 9);
			for (int i = 0; i < lines.Length; i++)
			{
				this.drawString_sub(app, lines[i], 480, baseY + KEY_DIR_26 + KEY_DIR_SHARP + i * KEY_DIR_10, 9);
			}
			this.__setColor(app, 16776960);
			this.drawStringCenter("※プレミアムチケットはセーブファイル間で共有されます。", 480, baseY + KEY_DIR_26 + KEY_DIR_SHARP - KEY_SENSOR_INIT + (lines.Length + 1) * KEY_DIR_10);
			// sysTim / 4 % 5 moves the prompt icon down by 0 to 4 pixels, stepping every 4 ticks
			// and repeating every 20.
			this.draw_ptn(app, 77, 726, baseY + 280 + (int)(app.sysTim / 4L % 5L));
			this.setFont(0, KEY_DIR_10);
			// Registers the whole screen as touch area 14, so a tap can close the notice as well
			// as a button.
			this.sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}
	}

	/// <summary>
	/// Zeroes every mirror. AddTicket(0) then writes 0 + KEY_DIR_9 into sys_save[156] and saves it,
	/// and SetTicket reloads the arrays from that byte.
	/// </summary>
	private void InitTicket(gameSystem.GameLib app)
	{
		app.sys_save[156] = 0;
		for (int i = 0; i < app.ticket_hensu.Length; i++)
		{
			app.ticket_hensu[i] = 0;
		}
		for (int j = 0; j < app.ticket_hensuD1.Length; j++)
		{
			app.ticket_hensuD1[j] = 0;
		}
		for (int k = 0; k < app.ticket_hensuD2.Length; k++)
		{
			app.ticket_hensuD2[k] = 0;
		}
		this.AddTicket(app, 0);
		this.SetTicket(app);
	}

	/// <summary>
	/// The authoritative count is entry KEY_DIR_3 of ticket_hensu; the other entries and arrays are
	/// kept in step with it.
	/// </summary>
	public int GetTicket(gameSystem.GameLib app)
	{
		return (int)app.ticket_hensu[KEY_DIR_3];
	}

	/// <summary>
	/// The new total is capped at 99 only from above. For example, 95 held plus 10 gives 105, which
	/// stores 99. ticket_hensuD2 instead accumulates the raw value unclamped. The stored byte is
	/// the count plus KEY_DIR_9, and it is saved right away.
	/// </summary>
	private void AddTicket(gameSystem.GameLib app, int value)
	{
		int ticket = this.GetTicket(app);
		int total = ticket + value;
		sbyte clamped;
		if (total <= 99)
		{
			clamped = (sbyte)total;
		}
		else
		{
			clamped = 99;
		}
		for (int i = 0; i < app.ticket_hensu.Length; i++)
		{
			app.ticket_hensu[i] = (sbyte)clamped;
		}
		for (int j = 0; j < app.ticket_hensuD1.Length; j++)
		{
			app.ticket_hensuD1[j] = (sbyte)clamped;
		}
		for (int k = 0; k < app.ticket_hensuD2.Length; k++)
		{
			app.ticket_hensuD2[k] += (sbyte)value;
		}
		app.sys_save[156] = (sbyte)((int)clamped + KEY_DIR_9);
		this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	}

	/// <summary>
	/// Reverses AddTicket's encoding: a stored byte below KEY_DIR_9 is raised to it, which gives a
	/// count of 0. ticket_hensuD2 is refilled with srnd(app) % 99 rather than the count.
	/// </summary>
	private void SetTicket(gameSystem.GameLib app)
	{
		if ((int)app.sys_save[156] < KEY_DIR_9)
		{
			app.sys_save[156] = KEY_DIR_9;
		}
		sbyte count = (sbyte)(app.sys_save[156] - KEY_DIR_9);
		for (int i = 0; i < app.ticket_hensu.Length; i++)
		{
			app.ticket_hensu[i] = (sbyte)count;
		}
		for (int j = 0; j < app.ticket_hensuD1.Length; j++)
		{
			app.ticket_hensuD1[j] = (sbyte)count;
		}
		for (int k = 0; k < app.ticket_hensuD2.Length; k++)
		{
			app.ticket_hensuD2[k] = (sbyte)(this.srnd(app) % 99);
		}
		app.ticket_hensu[KEY_DIR_3] = (sbyte)count;
	}

	/// <summary>
	/// -1 marks a free slot; the other def_face arrays of a free slot are ignored by the lookups.
	/// </summary>
	private void init_name_bust_up()
	{
		for (int i = 0; i < KEY_DIR_ANA_ALL; i++)
		{
			this.def_face_name[i] = -1;
		}
	}

	/// <summary>
	/// Returns -1 when name_no has no slot. Otherwise it returns 1 if chkBustupChr reports that
	/// slot's character at chk_pos (result 0 or above), or 0 if not.
	/// </summary>
	private int chk_name_bust_up(gameSystem.GameLib app, int name_no, int chk_pos = -1)
	{
		int slot = -1;
		for (int i = 0; slot == -1 && i < KEY_DIR_ANA_ALL; i++)
		{
			if (this.def_face_name[i] == name_no)
			{
				slot = i;
			}
		}
		if (slot != -1)
		{
			if (this.chkBustupChr(app, this.def_face_chr[slot], chk_pos) >= 0)
			{
				return 1;
			}
			return 0;
		}
		return -1;
	}

	/// <summary>
	/// Returns 0 when the name is not registered or no usable position is found. It returns 2 for
	/// stored position 200 or 3, where position 3 is cleared instead of drawn. It returns 1 after
	/// showing the face.
	/// </summary>
	private int set_name_bust_up(gameSystem.GameLib app, int name_no, int me = -1, int kuti = -1)
	{
		int result = 0;
		int slot = -1;
		for (int j = 0; slot == -1 && j < KEY_DIR_ANA_ALL; j++)
		{
			if (this.def_face_name[j] == name_no)
			{
				slot = j;
			}
		}
		if (slot != -1)
		{
			int posOffset = 0;
			int position = this.def_face_posi[slot];
			if (position == 200 || position == 3)
			{
				this.bup_set(app, 0, 3, -1);
				this.clearUpdateBustupPosition();
				result = 2;
			}
			else
			{
				// A position of 100 or more means the character's current position plus an offset.
				// For example, 101 gives posOffset 1, and if getBustupPosition returns 0 the
				// portrait is set at 1. The face arrays are still filled at the looked-up
				// position.
				if (position >= 100)
				{
					posOffset = position - 100;
					position = this.getBustupPosition(app, this.def_face_chr[slot], true);
				}
				if (position < 100)
				{
					app.tere_type[position] = (sbyte)this.def_face_tere[slot];
					app.face_sub_type[position] = (sbyte)this.def_face_sub_type[slot];
					app.mouth_sub_type[position] = (sbyte)this.def_face_mouth_sub_type[slot];
					if (me == -1)
					{
						app.face_type[position] = (sbyte)this.def_face_type[slot];
					}
					else
					{
						// An explicit eye (me) or mouth (kuti) value also overwrites the slot's
						// default, so later calls without it reuse the new value.
						this.def_face_type[slot] = me;
						app.face_type[position] = (sbyte)me;
					}
					if (kuti == -1)
					{
						app.mouth_type[position] = (sbyte)this.def_face_mouth[slot];
					}
					else
					{
						app.mouth_type[position] = (sbyte)kuti;
						this.def_face_mouth[slot] = kuti;
					}
					app.bupOpt1Num[position] = (short)this.def_face_opt1[slot];
					app.bupOpt1PosX[position] = (short)this.def_face_opt1_x[slot];
					app.bupOpt1PosY[position] = (short)this.def_face_opt1_y[slot];
					app.bupOpt2Num[position] = (short)this.def_face_opt2[slot];
					app.bupOpt2PosX[position] = (short)this.def_face_opt2_x[slot];
					app.bupOpt2PosY[position] = (short)this.def_face_opt2_y[slot];
					this.bup_set(app, this.def_face_chr[slot], position + posOffset, -1);
					result = 1;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Registers or updates the defaults shown by set_name_bust_up. The first slot that is either
	/// free or already holds name_no is used, and nothing happens for name_no -1 or a full table.
	/// Negative position and face values become 0.
	/// </summary>
	private void req_name_bust_up(gameSystem.GameLib app, int name_no, int chr_no, int posi, int face_type, int mouth_type, int tere_type, int face_sub_type, int mouth_sub_type, int opt1 = -1, int ofsx1 = -1, int ofsy1 = -1, int opt2 = -1, int ofsx2 = -1, int ofsy2 = -1)
	{
		int slot = -1;
		for (int i = 0; slot == -1 && i < KEY_DIR_ANA_ALL; i++)
		{
			if (this.def_face_name[i] == -1)
			{
				slot = i;
			}
			if (this.def_face_name[i] == name_no)
			{
				slot = i;
			}
		}
		if (name_no != -1 && slot != -1)
		{
			if (posi < 0)
			{
				posi = 0;
			}
			if (face_type < 0)
			{
				face_type = 0;
			}
			if (mouth_type < 0)
			{
				mouth_type = 0;
			}
			if (tere_type < 0)
			{
				tere_type = 0;
			}
			if (face_sub_type < 0)
			{
				face_sub_type = 0;
			}
			if (mouth_sub_type < 0)
			{
				mouth_sub_type = 0;
			}
			// When opt1 is given, only the option fields change and the name and face fields stay
			// as they were. A free slot therefore stays unregistered in that case.
			if (opt1 == -1)
			{
				this.def_face_name[slot] = name_no;
				this.def_face_chr[slot] = chr_no;
				this.def_face_posi[slot] = posi;
				this.def_face_type[slot] = face_type;
				this.def_face_mouth[slot] = mouth_type;
				this.def_face_tere[slot] = tere_type;
				this.def_face_sub_type[slot] = face_sub_type;
				this.def_face_mouth_sub_type[slot] = mouth_sub_type;
			}
			this.def_face_opt1[slot] = opt1;
			this.def_face_opt1_x[slot] = ofsx1;
			this.def_face_opt1_y[slot] = ofsy1;
			this.def_face_opt2[slot] = opt2;
			this.def_face_opt2_x[slot] = ofsx2;
			this.def_face_opt2_y[slot] = ofsy2;
		}
	}

	/// <summary>
	/// Counts the four party entries scr_hensu[269..272] that are 0 or more; negative entries are
	/// empty places.
	/// </summary>
	public int get_party_cnt(gameSystem.GameLib app)
	{
		int partyMax = 4;
		int count = 0;
		for (int i = 0; i < partyMax; i++)
		{
			if ((int)app.scr_hensu[269 + i] >= 0)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Writes the lineup work at scr_hensu[5822..5825]. The first entry is the top member's index,
	/// and the rest are the other indices 0 to 3 in order, skipping the top. For example, top index
	/// 2 gives 2, 0, 1, 3. A character not found in scr_hensu[5828..5831] gives 99 in all four
	/// entries.
	/// </summary>
	public void set_party_work(gameSystem.GameLib app, int top_chr)
	{
		int partyMax = 4;
		if (top_chr == 0)
		{
			top_chr = (int)app.scr_hensu[269];
		}
		else
		{
			int i = 0;
			for (; i < partyMax; i++)
			{
				if (top_chr == (int)app.scr_hensu[5828 + i])
				{
					top_chr = i;
					// Setting i to 9999 both ends the loop and makes the later i == partyMax test
					// false, so only a failed search yields 99.
					i = 9999;
				}
			}
			if (i == partyMax)
			{
				top_chr = 99;
			}
		}
		app.scr_hensu[5822] = (short)top_chr;
		int member = 0;
		if (top_chr == 99)
		{
			member = 99;
		}
		for (int j = 1; j < partyMax; j++)
		{
			if (member != 99 && member == top_chr)
			{
				member++;
			}
			app.scr_hensu[5822 + j] = (short)member;
			if (member != 99)
			{
				member++;
			}
		}
	}

	/// <summary>
	/// Rebuilds the party work after the lineup changed. Mode 1 makes the lineup top again the
	/// script's top character (scr_hensu[5821] 0); mode 0 keeps the one chosen in scr_hensu[5821].
	/// </summary>
	public void narabi_top_hensu_set(gameSystem.GameLib app, int mode)
	{
		if (mode != 0)
		{
			app.scr_hensu[5821] = 0;
		}
		set_party_work(app, (int)app.scr_hensu[5821]);
	}

	/// <summary>
	/// Returns a four-way direction from point 1 toward point 2 along the longer axis: 0 for +x, 2
	/// for -x, 1 for -y, 3 for +y. For example, (0,0) to (3,-5) gives 1. An exact diagonal or
	/// identical points return dir2.
	/// </summary>
	private int pos_vec_get(int x1, int y1, int x2, int y2, int dir2 = 1)
	{
		int dx = x2 - x1;
		int absX = dx;
		int dy;
		int absY;
		absY = (dy = y2 - y1);
		if (absX < 0)
		{
			absX *= -1;
		}
		if (absY < 0)
		{
			absY *= -1;
		}
		if (absX == absY)
		{
			return dir2;
		}
		if (absX < absY)
		{
			if (dy < 0)
			{
				return 1;
			}
			return 3;
		}
		else
		{
			if (dx < 0)
			{
				return 2;
			}
			return 0;
		}
	}

	/// <summary>
	/// Returns 0 for character 0, 1 to 4 for a member found at scr_hensu[5828..5831], and -1
	/// otherwise.
	/// </summary>
	private int chk_hensu_chr(gameSystem.GameLib app, int chr_no)
	{
		if (chr_no == 0)
		{
			return 0;
		}
		for (int i = 0; i < 4; i++)
		{
			if (chr_no == (int)app.scr_hensu[5828 + i])
			{
				return i + 1;
			}
		}
		return -1;
	}

	public static void event_chr_clr()
	{
		gameSystem.event_hit_flg = 0;
	}

	/// <summary>
	/// Returns false when the hit was consumed, meaning a talk was queued or the object was taken
	/// and hidden, and true otherwise. Each call sets event_hit_flg to 1, and event_chr_clr resets
	/// it. Out-of-range numbers return false.
	/// </summary>
	public static bool event_chr_hit(int chr_no)
	{
		bool result = true;
		gameSystem.event_hit_flg = 1;
		gameSystem.GameLib gameLibWork = Glb.Wk.game_system.gameLibWork;
		if (chr_no < 0 || chr_no >= gameLibWork.gchr_char_type.Length)
		{
			return false;
		}
		if (gameLibWork.gchr_char_type[chr_no] == 4)
		{
			// Nothing happens for this type while Scr_lock_chk reports a lock. Otherwise the key
			// wait is set even when a talk is already pending.
			if (!Glb.Wk.game_system.Scr_lock_chk(gameLibWork))
			{
				if (gameLibWork.next_talk_chk == -1)
				{
					// Only the first hit while next_talk_chk is -1 queues a talk. The object is
					// then moved aside with ObjectPosSet and deactivated, and images 82 and 110
					// also play a sound and add a medal of a different kind each.
					gameLibWork.next_talk_chk = chr_no;
					FieldManager.ObjectPosSet(chr_no, 0f, 0f, 0f, 9999f, 0f);
					FieldManager.SetActive(chr_no, false);
					if (gameLibWork.gchr_image[chr_no] == 82 || gameLibWork.gchr_image[chr_no] == 110)
					{
						Glb.Wk.game_system.snd_req_sub(gameLibWork, KEY_DIR_MENU, 1);
						if (gameLibWork.gchr_image[chr_no] == 82)
						{
							Glb.Wk.game_system.medal_add(gameLibWork, 1, 1);
						}
						else if (gameLibWork.gchr_image[chr_no] == 110)
						{
							Glb.Wk.game_system.medal_add(gameLibWork, 1, 0);
						}
					}
					result = false;
				}
				gameSystem.sys_key_wait = KEY_DIR_26;
			}
		}
		else if (gameLibWork.gchr_char_type[chr_no] == 5 || gameLibWork.gchr_char_type[chr_no] == KEY_DIR_1)
		{
			if (gameLibWork.gchr_image[chr_no] == 82 || gameLibWork.gchr_image[chr_no] == 110)
			{
				// Box index is relative to tboxIdx. It must be below USER_KEY_BUTTON_MAX and below
				// the item count of the current map, taken from scr_hensu[299] and [300], before
				// the box is opened and removed.
				int boxIdx = chr_no - gameLibWork.tboxIdx;
				int itemCount = Glb.Wk.game_system.get_map_item_cnt(gameLibWork, (int)gameLibWork.scr_hensu[299], (int)gameLibWork.scr_hensu[300]);
				if (boxIdx < USER_KEY_BUTTON_MAX && itemCount > 0 && chr_no - gameLibWork.tboxIdx < itemCount)
				{
					Glb.Wk.game_system.tbox_open(gameLibWork, (int)gameLibWork.scr_hensu[299], boxIdx);
					Glb.Wk.game_system.tbx_open_set(gameLibWork, chr_no, 0);
					// The item in the box is taken from itemNumTbxTbl by box index; items 96 and
					// 97 also add a medal.
					int itemNum = itemNumTbxTbl[boxIdx];
					if (itemNum == 96)
					{
						Glb.Wk.game_system.snd_req_sub(gameLibWork, KEY_DIR_MENU, 1);
						Glb.Wk.game_system.medal_add(gameLibWork, 1, 0);
					}
					else if (itemNum == 97)
					{
						Glb.Wk.game_system.snd_req_sub(gameLibWork, KEY_DIR_MENU, 1);
						Glb.Wk.game_system.medal_add(gameLibWork, 1, 1);
					}
					FieldManager.ObjectPosSet(chr_no, 0f, 0f, 0f, 9999f, 0f);
					FieldManager.SetActive(chr_no, false);
					result = false;
				}
			}
			else
			{
				// Image 77 queues this character as the next talk; its sound plays only when no
				// talk was pending before.
				if (gameLibWork.gchr_image[chr_no] == 77)
				{
					if (gameLibWork.next_talk_chk == -1)
					{
						Glb.Wk.game_system.snd_req_sub(gameLibWork, KEY_DIR_3, 1);
					}
					gameLibWork.next_talk_chk = chr_no;
					result = false;
				}
				if (gameLibWork.gchr_image[chr_no] == 77)
				{
					if (gameLibWork.next_talk_chk == -1)
					{
						Glb.Wk.game_system.snd_req_sub(gameLibWork, KEY_DIR_26, 1);
					}
					gameLibWork.next_talk_chk = chr_no;
					result = false;
				}
			}
		}
		return result;
	}

	public static int chk_load_map(gameSystem.GameLib app, int map_num)
	{
		return map_num;
	}

	private bool isCracked()
	{
		return false;
	}

	/// <summary>
	/// Skips negative tile numbers and tiles fully above or left of the view, or starting below
	/// scr_put_dot_size_y. With zoom on, the bounds widen by half a screen each way.
	/// </summary>
	private void drawImageMap(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{
		int minX = -screen_ofx;
		int minY = -screen_ofy;
		int maxY = app.scr_put_dot_size_y;
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
		{
			minX = -screen_ofx - screen_width / 2;
			minY = -screen_ofy - screen_height / 2;
			maxY = app.scr_put_dot_size_y + screen_height / 2;
		}
		if (idx < 0 || x + szx < minX || y + szy < minY || y >= maxY)
		{
			return;
		}
		int baseX = 0;
		int baseY = 0;
		int map_haba = app.map_haba;
		int tile = idx;
		int imgIdx = KEY_DIR_ANA_ALL;
		// Tiles are 60-pixel squares laid out map_haba per row in the sheet. For example, with
		// map_haba 10, tile 23 reads from x 180, y 120.
		int srcX = baseX + tile % map_haba * 60;
		int srcY = baseY + tile / map_haba * 60;
		if (this.shared_data.all_img[imgIdx] != -1)
		{
			// The low 15 bits are the texture id. Bit 32768 is added only for the spr_req_font_set
			// call.
			this.shared_data.map_write_texture = (int)(this.shared_data.all_img[imgIdx] & 32767);
			this.spr_req_font_set((int)((ushort)this.shared_data.map_write_texture | 32768));
			this.drawAtPointMapBuff_Write(this.shared_data.map_write_texture, x, y, srcX + ofsx, srcY + ofsy, szx, szy, 1);
		}
	}

	/// <summary>
	/// Mini map version: the same 60-pixel source cell is drawn scaled down to szx / mini_map_zoom
	/// by szy / mini_map_zoom.
	/// </summary>
	private void drawImageMapSml(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{
		if (idx < 0 || x + szx < -screen_ofx || y + szy < -screen_ofy || y >= app.scr_put_dot_size_y)
		{
			return;
		}
		int baseX = 0;
		int baseY = 0;
		int map_haba = app.map_haba;
		int tile = idx;
		int imgIdx = KEY_DIR_ANA_ALL;
		int srcX = baseX + tile % map_haba * 60;
		int srcY = baseY + tile / map_haba * 60;
		this.shared_data.map_write_texture = (int)(this.shared_data.all_img[imgIdx] & 32767);
		this.spr_req_font_set((int)((ushort)this.shared_data.map_write_texture | 32768));
		this.drawAtPointMapBuff_WriteScale(this.shared_data.map_write_texture, x, y, srcX + ofsx, srcY + ofsy, szx, szy, szx / app.mini_map_zoom, szy / app.mini_map_zoom, 1);
	}

	/// <summary>
	/// Upper-layer tiles come from image slot KEY_DIR_ANA_ALL2 and go through SprReq at 100% rather
	/// than into the map buffer.
	/// </summary>
	private void drawImageMapUP(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{
		int minX = -screen_ofx;
		int minY = -screen_ofy;
		int maxY = app.scr_put_dot_size_y;
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
		{
			minX = -screen_ofx - screen_width / 2;
			minY = -screen_ofy - screen_height / 2;
			maxY = app.scr_put_dot_size_y + screen_height / 2;
		}
		if (idx < 0 || x + szx < minX || y + szy < minY || y >= maxY)
		{
			return;
		}
		int baseX = 0;
		int baseY = 0;
		int map_haba = app.map_haba;
		int tile = idx;
		int imgIdx = KEY_DIR_ANA_ALL2;
		int srcX = baseX + tile % map_haba * 60;
		int srcY = baseY + tile / map_haba * 60;
		this.SprReq(this.shared_data.all_img[imgIdx], x, y, srcX + ofsx, srcY + ofsy, szx, szy, 0, 0, 100, 100, 0, y, 0);
	}

	private void draw_ptn_zoom(gameSystem.GameLib app, int ptn, int x, int y, int zoom)
	{
		this.draw_ptn_sub(app, ptn, x, y, (int)app.all_idx[ptn], zoom);
	}

	/// <summary>
	/// all_ptn holds four values per pattern: x, y, width and height. They are divided by zoom /
	/// 100 in integer division, so zoom 200 halves them and zoom 250 also halves them.
	/// </summary>
	private void draw_ptn_sub(gameSystem.GameLib app, int ptn, int x, int y, int img, int zoom)
	{
		if (this.shared_data.all_img[img] != -1)
		{
			int ptnIdx = ptn * 4;
			int zoom2 = zoom / 100;
			int srcX = (int)(app.all_ptn[ptnIdx] / zoom2);
			int srcY = (int)(app.all_ptn[ptnIdx + 1] / zoom2);
			int srcW = (int)(app.all_ptn[ptnIdx + 2] / zoom2);
			int srcH = (int)(app.all_ptn[ptnIdx + 3] / zoom2);
			this.SprReq(this.shared_data.all_img[img], x, y, srcX, srcY, srcW, srcH, 0, 0, zoom, zoom, 0, -1, 0);
		}
	}

	/// <summary>
	/// chr_ptn also holds four values per pattern. Width and height are the low byte of entries 2
	/// and 3 doubled, so a byte of 30 gives 60.
	/// </summary>
	private int get_chr_ptn_width(gameSystem.GameLib app, int pat)
	{
		int ptnIdx = pat * 4;
		return ((int)(this.chr_ptn[ptnIdx + 2] & 255)) * 2;
	}

	private int get_chr_ptn_height(gameSystem.GameLib app, int pat)
	{
		int ptnIdx = pat * 4;
		return ((int)(this.chr_ptn[ptnIdx + 3] & 255)) * 2;
	}

	/// <summary>
	/// Places of all maps are numbered in one sequence: the place counts of earlier maps (at most
	/// KEY_DIR_15 of them) are summed, then pla_no is added. For example, counts 3 and 2 before map
	/// 2 put place 1 at index 6.
	/// </summary>
	private int gctrl_map_idx_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int mapIdx = 0;
		int i = 0;
		while (i < map_no && i < KEY_DIR_15)
		{
			mapIdx += map_pla_cnt_tbl[i];
			i++;
		}
		return mapIdx + pla_no;
	}

	/// <summary>
	/// Type 3 data: byte 0 is the rectangle count, then four 2-byte values per rectangle (left,
	/// top, right, bottom in cells), each times 60 to give pixels, so 5 becomes 300. Rectangles are
	/// read only when the count is at most KEY_DIR_ANA_ALL.
	/// </summary>
	private void gctrl_map_stop_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int size = this.map_data_read(app, 3, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		app.map_stop_no = (sbyte)pla_no;
		app.scr_stop_cnt = 0;
		if (size > 0)
		{
			app.scr_stop_cnt = (sbyte)app.any_buff[0];
			if (app.scr_stop_cnt <= KEY_DIR_ANA_ALL)
			{
				int pos = 1;
				for (int i = 0; i < app.scr_stop_cnt; i++)
				{
					for (int j = 0; j < 4; j++)
					{
						app.scr_stop[i][j] = (short)this.bdat_get(app, app.any_buff, pos, 2);
						app.scr_stop[i][j] = (short)((int)app.scr_stop[i][j] * 60);
						pos += 2;
					}
				}
			}
		}
		// -1 until gctrl_map_stop_set or gctrl_map_stop_set_sub picks a rectangle for a position.
		app.scr_stop_idx = -1;
	}

	/// <summary>
	/// Picks the first rectangle with left &lt;= x &lt; right and top &lt;= y &lt; bottom; with no
	/// match the index stays 0.
	/// </summary>
	private void gctrl_map_stop_set_sub(gameSystem.GameLib app, short x, short y)
	{
		app.scr_stop_idx = 0;
		for (int i = 0; i < app.scr_stop_cnt; i++)
		{
			if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3])
			{
				app.scr_stop_idx = i;
				break;
			}
		}
	}

	private void gctrl_map_stop_set(gameSystem.GameLib app, short x, short y)
	{
		app.scr_stop_idx = 0;
		int i;
		for (i = 0; i < app.scr_stop_cnt; i++)
		{
			if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2] && y >= app.scr_stop[i][1] && y < app.scr_stop[i][3])
			{
				app.scr_stop_idx = i;
				app.scr_min_x = app.scr_stop[i][0];
				app.scr_min_y = app.scr_stop[i][1];
				app.scr_max_x = app.scr_stop[i][2];
				app.scr_max_y = app.scr_stop[i][3];
				break;
			}
		}
		// No rectangle contains the point, so scrolling is limited to the whole map, size in cells
		// times 60. scr_stop_idx still reads 0.
		if (i >= app.scr_stop_cnt)
		{
			app.scr_min_x = (app.scr_min_y = 0);
			app.scr_max_x = (int)(app.map_size_x * 60);
			app.scr_max_y = (int)(app.map_size_y * 60);
		}
	}

	/// <summary>
	/// Type 4 data: byte 0 is the warp count (read only up to 102), then 11 bytes per warp.
	/// worp_data_get_tbl gives the field each byte goes to, and a negative entry skips that byte.
	/// </summary>
	private void gctrl_map_worp_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int size = this.map_data_read(app, 4, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		app.map_worp_make_flg = 0;
		app.map_worp_cnt = 0;
		if (size > 0)
		{
			app.map_worp_cnt = (sbyte)app.any_buff[0];
			if (app.map_worp_cnt <= 102)
			{
				int pos = 1;
				for (int i = 0; i < app.map_worp_cnt; i++)
				{
					for (int j = 0; j < 11; j++)
					{
						int slot = worp_data_get_tbl[j];
						if (slot >= 0)
						{
							app.map_worp[i][slot] = (sbyte)app.any_buff[pos];
						}
						pos++;
					}
				}
			}
		}
	}

	private void gctrl_map_height_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int width;
		int height;
		int size;
		int retry;
		size = (retry = 0);
		width = (height = 0);
		// A zero-size read is retried up to KEY_DIR_ANA_ALL times. If every try fails, width and
		// height stay 0 and no heights are written.
		while (size == 0 && retry < KEY_DIR_ANA_ALL)
		{
			size = this.map_data_read(app, 7, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
			if (size > 0)
			{
				width = (int)(app.any_buff[0] & 255);
				height = (int)(app.any_buff[1] & 255);
			}
			else
			{
				retry++;
			}
		}
		// Heights are 4-bit values packed two per byte from byte 2, high nibble first. The packing
		// runs on across rows, so an odd width starts a row mid-byte. A 0 becomes 14, and values
		// are stored by [x][y].
		int packed = 0;
		int pos = 2;
		int nibbleCnt = 0;
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < width; j++)
			{
				int value;
				if ((nibbleCnt & 1) == 0)
				{
					packed = (int)(app.any_buff[pos++] & 255);
					value = packed >> 4;
				}
				else
				{
					value = (packed & KEY_DIR_1);
				}
				nibbleCnt++;
				if (value == 0)
				{
					value = 14;
				}
				app.map_dat_height[j][i] = (sbyte)value;
			}
		}
	}

	/// <summary>
	/// Type 0 data: only bytes 0 and 2 are read for width and height. Cells follow from byte 4 as
	/// 2-byte little-endian tile numbers, row by row, so bytes 0x34 0x02 give tile 564.
	/// </summary>
	private void gctrl_map_ptn_tbl_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int size;
		int retry;
		size = (retry = 0);
		while (size == 0 && retry < KEY_DIR_ANA_ALL)
		{
			size = this.map_data_read(app, 0, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
			if (size > 0)
			{
				app.map_size_x = (short)(app.any_buff[0] & 255);
				app.map_size_y = (short)(app.any_buff[2] & 255);
			}
			else
			{
				retry++;
			}
		}
		int pos = 4;
		for (int j = 0; j < (int)app.map_size_y; j++)
		{
			int i = 0;
			while (i < (int)app.map_size_x)
			{
				app.map_data_put[i][j] = ((int)(app.any_buff[pos + 1] & 255) << 8 | (int)(app.any_buff[pos] & 255));
				// 65535 takes the attribute of tile 1499. Other values of 1500 or more leave
				// map_data for that cell unchanged.
				if (app.map_data_put[i][j] == 65535)
				{
					app.map_data[i][j] = app.chgWlk[1499];
				}
				else if (app.map_data_put[i][j] < 1500)
				{
					app.map_data[i][j] = app.chgWlk[app.map_data_put[i][j]];
				}
				i++;
				pos += 2;
			}
		}
	}

	/// <summary>
	/// The upper layers: map file type 1 (map_ex_data, its attributes through chgWlk into
	/// map_ex_data_hit) and type 2 (map_ex2_data), each laid out as type 0. 65535 (-1) is an empty cell,
	/// and a map without the file has empty layers.
	/// </summary>
	private void map_ex_ptn_tbl_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		for (int i = 0; i < SYS_KEY_BUTTON_ON; i++)
		{
			for (int j = 0; j < SYS_KEY_BUTTON_ON; j++)
			{
				app.map_ex_data[i][j] = app.map_ex2_data[i][j] = -1;
				app.map_ex_data_hit[i][j] = 0;
			}
		}
		for (int type = 1; type <= 2; type++)
		{
			int size = this.map_data_read(app, type, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
			// A file of 4 bytes or less has only the size header, so that layer stays empty.
			if (size <= 4)
			{
				continue;
			}
			int pos = 4;
			for (int j = 0; j < (int)(app.any_buff[2] & 255); j++)
			{
				for (int i = 0; i < (int)(app.any_buff[0] & 255); i++)
				{
					int put = (int)(app.any_buff[pos + 1] & 255) << 8 | (int)(app.any_buff[pos] & 255);
					pos += 2;
					if (type == 2)
					{
						app.map_ex2_data[i][j] = (short)put;
						continue;
					}
					app.map_ex_data[i][j] = (short)put;
					// Only the type 1 layer gets attributes, and only for tile numbers below 1500;
					// other cells keep hit 0.
					if (put < 1500)
					{
						app.map_ex_data_hit[i][j] = app.chgWlk[put];
					}
				}
			}
		}
	}

	/// <summary>
	/// The monster group of each cell (map_emy_data, -1 none) from map file type 5: byte 0 width, byte 2
	/// height, then one signed byte per cell from byte 4, row by row. map_emy_flg tells whether any cell
	/// has a group.
	/// </summary>
	private void map_emy_tbl_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		app.map_emy_flg = 0;
		for (int i = 0; i < SYS_KEY_BUTTON_ON; i++)
		{
			for (int j = 0; j < SYS_KEY_BUTTON_ON; j++)
			{
				app.map_emy_data[i][j] = -1;
			}
		}
		int size = this.map_data_read(app, 5, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		if (size <= 4)
		{
			return;
		}
		int pos = 4;
		// Each group's cells are also listed (x, y) in the enemy position work, where
		// emy_all_pop and emy_repop pick a place for its symbol.
		emy_pos_init(app);
		for (int j = 0; j < (int)(app.any_buff[2] & 255); j++)
		{
			for (int i = 0; i < (int)(app.any_buff[0] & 255); i++)
			{
				app.map_emy_data[i][j] = app.any_buff[pos++];
				if (app.map_emy_data[i][j] >= 0)
				{
					app.map_emy_flg = 1;
					int k = 0;
					// Finds the group's column in the position work, or the first free (-1)
					// column. The cell is then appended there as an (x, y) byte pair and that
					// column's count is raised.
					while (app.emy_pos_work_idx_tbl[k] != -1 && app.emy_pos_work_idx_tbl[k] != app.map_emy_data[i][j])
					{
						k++;
					}
					app.emy_pos_work_idx_tbl[k] = app.map_emy_data[i][j];
					app.emy_pos_work_tbl[k][app.emy_pos_work_idx_cnt[k] * 2] = (sbyte)i;
					app.emy_pos_work_tbl[k][app.emy_pos_work_idx_cnt[k] * 2 + 1] = (sbyte)j;
					app.emy_pos_work_idx_cnt[k]++;
				}
			}
		}
		// Monster data is read once, on the first map that has any group, and is kept afterwards.
		if (app.map_emy_flg != 0 && app.monster_all_data == null)
		{
			monster_data_all_read(app);
		}
	}

	/// <summary>
	/// Looks up a replacement file index keyed by map_no * 4 + pla_no, so map 5 place 2 is key 22.
	/// The table ends at a -1 key, and with no match the map number itself is the file index.
	/// </summary>
	private int map_file_tbl_idx_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		int fileIdx = map_no;
		int key = map_no << 2 | pla_no;
		for (int i = 0; map_file_chg_tbl[i][0] != -1; i++)
		{
			if (key == map_file_chg_tbl[i][0])
			{
				fileIdx = map_file_chg_tbl[i][1];
				break;
			}
		}
		return fileIdx;
	}

	/// <summary>
	/// Loads one map's attribute table and tile images and resets the per-map counters.
	/// sys_flag_3gs is cleared and sys_spc_col_flg set to 2 for the duration, and both are put back
	/// at the end. Map numbers of 0 or less turn on scr_loop_flg.
	/// </summary>
	private void gctrl_map_png_set(gameSystem.GameLib app, int map_no, int pla_no)
	{
		GSYS.route_ctrl_init(1);
		mini_map_on_cnt = 0;
		this.game_q_save_wait = 3L;
		app.scr_loop_flg = 0;
		if (map_no <= 0)
		{
			app.scr_loop_flg = 1;
		}
		int flag3gs = this.shared_data.sys_flag_3gs;
		this.shared_data.sys_flag_3gs = 0;
		this.shared_data.sys_spc_col_flg = 2;
		this.kumo_stop = app.mini_map_wait = 0;
		int fileIdx = this.map_file_tbl_idx_get(app, map_no, pla_no);
		int tblOfs = 0;
		app.map_png_num = (sbyte)fileIdx;
		this.Iimage_free(KEY_DIR_ANA_ALL);
		int[] atr_chg_tbl = new int[]
		{
			KEY_DIR_9, 0, 2, KEY_DIR_7, 3, 4, 5, 6, 7, 1,
			KEY_DIR_6, KEY_DIR_8, 8, 9, 10, 11, KEY_DIR_SC_UP, KEY_DIR_SC_DN, 14, KEY_DIR_1,
			KEY_DIR_2, KEY_DIR_3, KEY_DIR_4, KEY_DIR_5, KEY_DIR_10, KEY_DIR_11, KEY_DIR_12, KEY_DIR_13, -1
		};
		int cashSize = 0;
		int cashIdx = this.file_cash_set(map_atr_file_table[fileIdx][0]);
		sbyte[] cashBuff = null;
		if (cashIdx != -1)
		{
			cashSize = this.file_cash_size_get(cashIdx);
			cashBuff = this.file_cash_buff_get(cashIdx);
		}
		int i;
		// chgWlk[k] takes byte k + 123 of the cached attribute file, one entry per byte while
		// bytes remain. All other entries are -1, and chgWlkCnt ends as the number copied.
		for (app.chgWlkCnt = 0, i = 0; i < 1500; i++)
		{
			app.atrWlk[i] = 0;
			app.atrWlkCnt[i] = 0;
			app.chgWlk[i] = -1;
			if (cashIdx != -1 && i < cashSize - 123)
			{
				app.chgWlk[(int)app.chgWlkCnt] = (short)(cashBuff[i + 123] & 255);
				app.chgWlkCnt += 1;
			}
		}
		short atrIdx = 0;
		// Renumbers tiles by attribute in atr_chg_tbl order. Every tile whose attribute is atr, or
		// atr + KEY_DIR_20 flagged with bit 16384, gets the next running index. For example, two
		// tiles of the first listed attribute become 0 and 1, and the next attribute's tiles start
		// at 2.
		for (i = 0; atr_chg_tbl[i] != -1; i++)
		{
			int atr = atr_chg_tbl[i];
			int atrAlt = atr + KEY_DIR_20;
			short atrCnt = 0;
			short atrStart = -1;
			app.atrWlk[atr] = 0;
			app.atrWlkCnt[atr] = 0;
			int j;
			for (j = 0; j < 1500; j++)
			{
				if (app.chgWlk[j] == (short)atr || app.chgWlk[j] == (short)atrAlt)
				{
					if (atr == KEY_DIR_6 && app.atrWlk[1] == 0 && atrIdx > 0)
					{
						app.atrWlk[1] = (short)atrIdx;
					}
					if (atrStart == -1)
					{
						atrStart = (short)atrIdx;
					}
					if (app.chgWlk[j] == (short)atrAlt)
					{
						// Bit 32768 marks an entry already renumbered, so it can no longer equal a
						// later attribute; it is stripped after the loop.
						app.chgWlk[j] = (short)((int)atrIdx | 32768 | 16384);
					}
					else
					{
						app.chgWlk[j] = (short)((int)atrIdx | 32768);
					}
					atrIdx += 1;
					atrCnt += 1;
				}
			}
			if (atrCnt > 0)
			{
				// atrWlk[atr] becomes the last index of the attribute's run and atrWlkCnt its
				// size. Attribute 23 instead keeps its start in atrWlkStiStart and stores one past
				// its end.
				if (atr == 23)
				{
					app.atrWlkStiStart = (short)atrStart;
					app.atrWlk[atr] = atrIdx;
				}
				else if (atr != 22)
				{
					if (atr != 20 && atr != 21)
					{
						if (atr != 8 && atr != 9 && atr != 10 && atr != 11)
						{
							if (atr != 1)
							{
								app.atrWlk[atr] = (short)((int)atrIdx - 1);
							}
							else
							{
								app.atrWlk[atr] = (short)((int)atrIdx - 1);
							}
						}
						else
						{
							app.atrWlk[atr] = (short)((int)atrIdx - 1);
						}
					}
					else
					{
						app.atrWlk[atr] = (short)((int)atrIdx - 1);
					}
				}
				else
				{
					app.atrWlk[atr] = (short)((int)atrIdx - 1);
				}
				app.atrWlkCnt[atr] = atrCnt;
			}
			else if (atr == KEY_DIR_8)
			{
				if (atrStart != -1)
				{
					app.atrWlk[atr] = atrStart;
				}
				else
				{
					app.atrWlk[atr] = atrIdx;
				}
			}
		}
		// Zero boundaries fall back in turn: KEY_DIR_7 to atrWlk[3] - 1, then atrWlk[7], then
		// 1499. KEY_DIR_6 falls back to atrWlk[7], then KEY_DIR_7. atrWlk[1] falls back to
		// KEY_DIR_6, then atrWlk[0].
		if (app.atrWlk[KEY_DIR_7] == 0)
		{
			app.atrWlk[KEY_DIR_7] = (short)((int)app.atrWlk[3] - 1);
			if (app.atrWlk[KEY_DIR_7] <= 0)
			{
				app.atrWlk[KEY_DIR_7] = app.atrWlk[7];
				if (app.atrWlk[KEY_DIR_7] == 0)
				{
					app.atrWlk[KEY_DIR_7] = 1499;
				}
			}
		}
		if (app.atrWlk[KEY_DIR_6] == 0)
		{
			app.atrWlk[KEY_DIR_6] = app.atrWlk[7];
			if (app.atrWlk[KEY_DIR_6] == 0)
			{
				app.atrWlk[KEY_DIR_6] = app.atrWlk[KEY_DIR_7];
			}
		}
		if (app.atrWlk[1] == 0)
		{
			app.atrWlk[1] = app.atrWlk[KEY_DIR_6];
			if (app.atrWlk[1] == 1499)
			{
				app.atrWlk[1] = app.atrWlk[0];
			}
		}
		if (app.atrWlkCnt[3] > 0 && app.atrWlkCnt[1] == 0)
		{
			if (app.atrWlk[1] > app.atrWlk[3])
			{
				app.atrWlk[1] = app.atrWlk[0];
			}
			if (app.atrWlkCnt[KEY_DIR_7] == 0 && app.atrWlk[KEY_DIR_7] > app.atrWlk[0])
			{
				app.atrWlk[KEY_DIR_7] = app.atrWlk[0];
			}
		}
		if (app.atrWlk[2] == 0)
		{
			app.atrWlk[2] = app.atrWlk[1];
		}
		// Drops the marker but keeps bit 16384. -1 is excluded first because as a short it also
		// has bit 32768 set.
		for (i = 0; i < 1500; i++)
		{
			if (app.chgWlk[i] != -1 && (app.chgWlk[i] & 32768) != 0)
			{
				app.chgWlk[i] &= 32767;
			}
		}
		// When the KEY_DIR_SC_UP to KEY_DIR_1 boundaries are out of order, the empty ones take the
		// largest boundary in that range.
		if (app.atrWlk[KEY_DIR_SC_UP] > app.atrWlk[KEY_DIR_1])
		{
			short maxAtr = -1;
			for (short n = KEY_DIR_SC_UP; n <= KEY_DIR_1; n += 1)
			{
				if (maxAtr < app.atrWlk[(int)n])
				{
					maxAtr = app.atrWlk[(int)n];
				}
			}
			for (short n = KEY_DIR_SC_UP; n <= KEY_DIR_1; n += 1)
			{
				if (app.atrWlk[(int)n] == 0)
				{
					app.atrWlk[(int)n] = maxAtr;
				}
			}
		}
		// Each empty boundary from 8 to KEY_DIR_5 copies the last non-empty one before it. The
		// first empty one gets atrWlk[KEY_DIR_8] + 1 instead.
		short nextAtr = (short)(app.atrWlk[KEY_DIR_8] + 1);
		for (short n = 8; n <= KEY_DIR_5; n += 1)
		{
			if (app.atrWlk[(int)n] == 0)
			{
				app.atrWlk[(int)n] = nextAtr;
			}
			else
			{
				nextAtr = app.atrWlk[(int)n];
			}
		}
		app.atrCnt_hedge_hit = app.atrWlkCnt[8] + app.atrWlkCnt[9] + app.atrWlkCnt[10] + app.atrWlkCnt[11];
		app.atrCnt_L_hit = app.atrWlkCnt[KEY_DIR_SC_UP] + app.atrWlkCnt[KEY_DIR_SC_DN] + app.atrWlkCnt[14] + app.atrWlkCnt[KEY_DIR_1];
		app.atrCnt_blk_hit = app.atrWlkCnt[KEY_DIR_2] + app.atrWlkCnt[KEY_DIR_3] + app.atrWlkCnt[KEY_DIR_4] + app.atrWlkCnt[KEY_DIR_5];
		this.Iimage_free(KEY_DIR_ANA_ALL2);
		// The table row gives the upper-layer image in column 2 and the tile image in column 1.
		// The optional column 3 goes to slot 57, which is emptied first either way.
		this.image_set_png(app, map_atr_file_table[fileIdx][2 + tblOfs], KEY_DIR_ANA_ALL2);
		this.image_set_png(app, map_atr_file_table[fileIdx][1 + tblOfs], KEY_DIR_ANA_ALL);
		this.image_delete(app, 57);
		if (map_atr_file_table[fileIdx].Length > 3)
		{
			this.image_set_png(app, map_atr_file_table[fileIdx][3 + tblOfs], 57);
		}
		app.map_haba = KEY_DIR_3;
		this.shared_data.sys_flag_3gs = flag3gs;
		this.shared_data.sys_spc_col_flg = 0;
	}
}
