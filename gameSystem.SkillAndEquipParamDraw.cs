/*
 * Draws the skill list screen in several menu modes, picks icons for skills and items, and handles
 * equipment stats, including an automatic best-equipment choice. chr_skill_draw reads a character
 * id from the party slots at scr_hensu[269+n], sets up layout values for each mode and passes
 * app.have_item_list to item_list_draw2. soubi_para_draw and saikyou_soubi_set share one order of
 * calls: read the stats, call item_soubi_sub with a candidate, read them again, then call
 * item_soubi_sub with the saved index, or 9999 when the slot holds nothing. Weapons are stored as
 * packed values in the scr_hensu block at 1740, and the same decoding is repeated in both methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms.GameCenter;
using System.Xml.Serialization;
/// <summary>
/// ｹﾞｰﾑｼｽﾃﾑｸﾗｽ
/// </summary>
/// <remarks>
/// ｹﾞｰﾑｼｽﾃﾑ全般必要な、ｸﾞﾗﾌｨｯｸ表示等の基本の処理、ｸﾞﾛｰﾊﾞﾙなﾃﾞｰﾀ構造体 などのあるｸﾗｽ。
/// </remarks>
public partial class gameSystem 
{
	#region グローバル変数

	/// <summary>
	///  装備ﾃﾞｰﾀ用のﾀｲﾌﾟﾃｰﾌﾞﾙ
	/// </summary>
	private int[] soubi_type_tbl2 = new int[]{ 0, 1, 2 };

	/// <summary>
	///  スキルアイコンのインデックス＆スキル番号範囲のデータ
	/// </summary>
	private int[,] skill_icon_idx_tbl = new int[,]{ { 468, 0, 83 } };

	/// <summary>
	///  スキルアイコンのインデックス切り替えテーブル
	/// </summary>
	private int[,] skill_icon_chg_tbl = new int[,]{ { 468, 469, 470, 471 } };


	#endregion
	/// <summary>
	/// m_mode picks the layout. Mode 1 takes its character from btl_act_que_tbl[0], shifts the
	/// panels down 80 px and shows two fewer rows. Every other mode takes show_chr and draws a row
	/// of party face tabs above the panels.
	/// </summary>
	private void chr_skill_draw(gameSystem.GameLib app, int m_mode) {
		int i1, i2, i3, i4, i5;
		int w;
		int form_y=80;
		int minus_y=0;
		int mes_x;
		int mes_y;
		int main_idx=0;
		int item_idx=0;
		int item_idx_add_y=0;
		int item_name_sta;
		int i6;
		int draw_max;
		int mode=0;
		int ax=0;
		int[] option_skill=new int[3];
		int option_num;
		int kamae=1;
		int koumoku_max=8;
		int use_name=0;
		int[] icon_no=new int[]{514, 515, 516, 517};
		int[] icon_no2=new int[]{473, 474, 475, 476};
		int[] shot_pos=new int[2];
		string[] icon_str=new string[]{"武器スキル", "火魔法", "水魔法", "風魔法", "光魔法"};
		mes_x=94;mes_y=(int)(form_y+104+KEY_DIR_8);
		__setColor(app,16777215);
		if (m_mode==1) {
			w=(int)(app.scr_hensu[269+app.btl_act_que_tbl[0]]);
			form_y+=80;
			koumoku_max-=2;
			minus_y=80;
			// Scales the three panel patterns to their height minus 80. A pattern 400 px high gets
			// 320/400 = 0.8, and the middle piece is also stretched to 770 px wide.
			draw_ptn_sub2f(app,592,18,(int)(form_y-10),1f,(float)(((float)(get_ptn_height(app,592)-80))/(float)get_ptn_height(app,592)),0,100,100,0,0,0,0,0,0);
			draw_ptn_sub2f(app,593,96,(int)(form_y-10),770f/(float)get_ptn_width(app,593),(float)(((float)(get_ptn_height(app,593)-80))/(float)get_ptn_height(app,593)),0,100,100,0,0,0,0,0,0);
			draw_ptn_sub2f(app,594,866,(int)(form_y-10),1f,(float)(((float)(get_ptn_height(app,594)-80))/(float)get_ptn_height(app,594)),0,100,100,0,0,0,0,0,0);
			setFont(0,24);
		}
		else {
			w=(int)(app.scr_hensu[269+app.show_chr]);
			// Draws one tab for each counted party member, 106 px apart from x 334. The shown
			// character gets pattern 1301 and the others 1302. i2 stays 100 unless sys_save[31] is
			// nonzero and selSys is 2, in which case it comes from icade_col_par_get, or from the
			// _sub variant with diaTim while a dialog is open.
			for (i1=0;i1<player_num_get(app);i1++ ) {
				i2=100;
				i3=1302;
				if (i1==app.show_chr) {
					i3=1301;
					if ((app.sys_save[31]!=0)&&(app.selSys==2)) {
						if (app.dialogFlg==0) {
							i2=(int)icade_col_par_get();
						}
						else {
							i2=(int)icade_col_par_get_sub(1,app.diaTim);
						}
					}
				}
				draw_ptn(app,i3,(334+i1*106),(int)(form_y-80));
				// Centres the face inside its tab: a 114 px tab and a 100 px face give (114-100)/2
				// = 7.
				i5=(int)((get_ptn_width(app,i3)-get_ptn_width(app,(int)menu_face_tbl[3,(int)(app.scr_hensu[269+i1])]))/2);
				draw_ptn_sub2(app,(int)menu_face_tbl[3,(int)(app.scr_hensu[269+i1])],(334+i1*106+i5),(int)(form_y-80+KEY_DIR_SC_UP-3),100,100,0,100,(int)i2,0,0,0,0,0,0);
				// Tap areas of 114x62 with ids KEY_DIR_14+i1 are registered only while
				// menu_pos_spd_x is 0.
				if (app.menu_pos_spd_x==0) {
					sys_key_req((int)(KEY_DIR_14+i1),(334+i1*106),(int)(form_y-80),114,62,1,2);
				}
			}
		}
		window_draw(app,(int)KEY_DIR_18,(int)form_y,896,76,1,0,100);
		window_draw(app,(int)KEY_DIR_18,(int)(form_y+104),896,(int)(352-minus_y),1,0,100);
		i1=(int)app.show_chr;
		i5=(int)app.itemIdxSta;
		item_name_sta=0;
		// Sets row count and list style for each mode. Mode 0 uses kamae 2. Mode 1 uses kamae 11
		// with 3 rows when item_show_mode is 6, kamae 2 when selBtl is 1, and otherwise keeps 1.
		// Mode 4 uses kamae 3, or 11 with 6 rows when selSys is 2. Mode 14 uses kamae 10 with 6
		// rows. In modes 0 and 4, mnuFlg bit 8192 turns names off.
		if ((m_mode==0)||(m_mode==1)) {
			use_name=1;
			if (m_mode==0) {
				kamae=2;
				if ((app.mnuFlg&8192)!=0) {
					use_name=0;
				}
			}
			else if (m_mode==1) {
				ax=1;
				if (app.item_show_mode==6) {
					kamae=11;
					koumoku_max=3;
				}
				else if (app.selBtl==1) {
					kamae=2;
				}
				item_idx_add_y=0;
			}
		}
		else if (m_mode==4) {
			koumoku_max=8;
			kamae=3;
			if (app.selSys==2) {
				kamae=11;
				koumoku_max=6;
				item_name_sta=(int)KEY_DIR_6;
			}
			item_idx_add_y=0;
			use_name=1;
			if ((app.mnuFlg&8192)!=0) {
				use_name=0;
			}
		}
		else if (m_mode==14) {
			kamae=10;
			koumoku_max=6;
			use_name=1;
			item_name_sta=(int)KEY_DIR_6;
		}
		else if (m_mode==KEY_DIR_1) {
			kamae=(int)KEY_DIR_4;
			koumoku_max=8;
			use_name=1;
			item_name_sta=(int)KEY_DIR_6;
		}
		if (m_mode !=1) {
			menu_title_draw(app,(int)KEY_DIR_4,(int)(form_y-80),null,472);
		}
		if (m_mode==1) {
			i6=(int)app.use_zoku_max;
		}
		// Page indicator. The page count rounds up, so 17 entries at 8 rows give (17+7)/8 = 3
		// pages. The current page comes from menu_flick_jump_idx when it is at least 0, and from
		// itemIdxSta otherwise. It is not drawn in mode 14, in mode 4 with selSys 2 or above, or
		// in mode 1 with selBtl 99.
		if ((m_mode !=4)|| (app.selSys<2)) {
			if(m_mode !=14) {
				if ((m_mode !=1)|| (app.selBtl !=99)) {
					if (app.menu_flick_jump_idx>=0) {
						page_window_draw(app,480,(int)(form_y+78-2+item_idx_add_y),(int)KEY_DIR_10,(int)KEY_DIR_26,(int)((app.have_item_list_max+koumoku_max-1)/koumoku_max),(int)(app.menu_flick_jump_idx/koumoku_max),0,960,1);
					}
					else {
						page_window_draw(app,480,(int)(form_y+78-2+item_idx_add_y),(int)KEY_DIR_10,(int)KEY_DIR_26,(int)((app.have_item_list_max+koumoku_max-1)/koumoku_max),(int)(app.itemIdxSta/koumoku_max),(int)app.menu_pos_add_x,960,1);
					}
				}
			}
		}
		{
			// Makes the whole screen, shifted by the screen offset, the drag area.
			drag_area_set(0,(int)(-screen_ofx),(int)(-screen_ofy),(int)(screen_width),(int)(screen_height),0,0,0,0,0,0,0,0);
		}
		// Prints the two description lines at skill_setumei_tbl[skill*2] and [skill*2+1] after
		// running them through skl_setumei_chk for character w. This needs a non-empty list, no
		// sliding, and a selected entry of at least 0.
		if((app.have_item_list_max>0)&&(app.menu_pos_spd_x==0)) {
			if(((m_mode !=4)&&(app.selSys==1))|| ((m_mode==4)&&((kamae !=11)&&(kamae !=10)||(app.have_item_list[app.itemIdx]!=0)))) {
				__setColor(app,16777215);
				setShadowColor(app,0);
				if(app.have_item_list[app.itemIdx]>=0) {
					setFont(0,(int)KEY_DIR_6);
					i1=0;
					for(;i1<2;i1++ ) {
						drawString_sub(app,skl_setumei_chk(app,w,skill_setumei_tbl[app.have_item_list[app.itemIdx]*2+i1],app.have_item_list[app.itemIdx]),KEY_DIR_MOVE,(form_y+KEY_DIR_2+item_idx_add_y+i1*KEY_DIR_12),8);
					}
					setFont(0,(int)KEY_DIR_10);
				}
			}
		}
		// i1 becomes the display flag passed to item_list_draw2: 2 when names are off, 1 in the
		// listed mode and selection cases, and 0 otherwise.
		i1=0;
		if((use_name==0)) {
			i1=2;
		}
		else {
			if (((m_mode==14))&&((app.selOptSta !=0))) {
				i1=1;
			}
			else if (((m_mode !=4))&&((m_mode !=14))&&((app.selSys !=1))) {
				i1=1;
			}
		}
		// For the usual kamae values the list call gets 2 with a 390 offset, and for kamae 10 and
		// 11 it gets 1 with a single 786 px wide row. Mode 1 with selBtl 99 uses its own fixed
		// positions. Both mode-1 branches pass identical arguments.
		if((m_mode !=1)||(app.selBtl !=99)) {
			if((kamae !=11)&&(kamae !=10)) {
				if(m_mode==1) {
					item_list_draw2(app,94,(int)(form_y+104+KEY_DIR_8),376,72,390,80,app.have_item_list,skill_name_tbl,app.itemIdxSta,koumoku_max,app.have_item_list_max,2,app.itemIdx,i1,kamae,ax,(int)KEY_DIR_6,0);
				}
				else {
					item_list_draw2(app,94,(int)(form_y+104+KEY_DIR_8),376,72,390,80,app.have_item_list,skill_name_tbl,app.itemIdxSta,koumoku_max,app.have_item_list_max,2,app.itemIdx,i1,kamae,ax,(int)KEY_DIR_6,0);
				}
			}
			else {
				item_list_draw2(app,86,219,786,60,0,93,app.have_item_list,skill_name_tbl,app.itemIdxSta,koumoku_max,app.have_item_list_max,1,app.itemIdx,i1,kamae,ax,(int)KEY_DIR_6,0);
			}
		}
		else {
			if(kamae !=11) {
				item_list_draw2(app,86,221,383,74,404,80,app.have_item_list,skill_name_tbl,app.itemIdxSta,koumoku_max,app.have_item_list_max,2,app.itemIdx,i1,kamae,ax,(int)KEY_DIR_6,0);
			}
			else {
				item_list_draw2(app,86,312,786,60,0,93,app.have_item_list,skill_name_tbl,app.itemIdxSta,koumoku_max,app.have_item_list_max,1,app.itemIdx,i1,kamae,ax,(int)KEY_DIR_6,0);
			}
		}
		// Page arrows appear only when there are more entries than rows and the mode condition
		// holds. In mode 1 the y becomes 160+254-40 = 374.
		if(app.have_item_list_max>koumoku_max) {
			{
				if((((((((m_mode==14)&&((app.selAsk !=0)||(app.selEqu !=0)))||((m_mode==0)&&(app.selSys==1)))||((m_mode==4)))||((m_mode==1)&&(app.selSys==1)))||((m_mode==KEY_DIR_1))))) {
					draw_page_allow(app,(form_y+254-minus_y/2),null);
				}
			}
		}
		if((m_mode==0)&&((app.mnuFlg&8192)==0)&&(app.selSys==1)) {
			shot_pos[1]=0;
			int i7=0;
			// item_idx is a scale percentage: 100 normally, KEY_ALL_WORK_IDX while key KEY_DIR_20
			// is held. The offsets re-center the scaled image, so width 120 at 120% gives
			// (120-144)/2 = -12.
			item_idx=100;
			if( ((app.joy&key_idx_flg_tbl[(int)KEY_DIR_20])!=0L)) {
				item_idx=(int)KEY_ALL_WORK_IDX;
			}
			if (item_idx !=100) {
				// Reuses mes_y and form_y to hold the width and height of pattern 546, which the
				// offset arithmetic below needs.
				mes_y=get_ptn_width(app,546);
				form_y=get_ptn_height(app,546);
				i7=(int)((mes_y-((mes_y*item_idx)/100))/2);
				shot_pos[1]=(int)((form_y-((form_y*item_idx)/100))/2);
			}
			// The sys_save[149] setting picks the button pattern and x position. With the value 0,
			// the button uses 1299 at x 864 plus the scale offset, and its inner images move by
			// KEY_DIR_6. With the value 1 it uses 1298 at x 0.
			w=1298;
			i6=0;
			if( ((app.sys_save[149]==0))) {
				w=1299;
				i6=(int)KEY_DIR_6;
			}
			if(((app.menu_pos_add_x==0))) {
				i2=(int)(((1-app.sys_save[149])*864+i7));
				i3=(int)(542+shot_pos[1]);
				// i4 and i5 are the scaled reference and image heights. Half their difference
				// vertically centres images 546 and 364 inside the scaled button.
				i4=(int)((KEY_DIR_MENU*item_idx)/100);
				i5=(int)((get_ptn_height(app,546)*item_idx)/100);
				draw_ptn_sub2(app,(int)w,(int)i2,(int)i3,(int)((100*item_idx)/100),(int)((100*item_idx)/100),0,100,100,0,0,0,0,0,0);
				draw_ptn_sub2(app,546,(int)(i2+KEY_DIR_2+i6),(int)(i3+((i4-i5)/2)+6),(int)((100*item_idx)/100),(int)((100*item_idx)/100),0,100,100,0,0,0,0,0,0);
				draw_ptn_sub2(app,364,(int)(i2-6+i6),(int)(i3+((i4-i5)/2)+KEY_DIR_26),(int)((100*item_idx)/100),(int)((100*item_idx)/100),0,100,100,0,0,0,0,0,0);
				sys_key_req((int)KEY_DIR_20,(int)i2,(int)i3,90,80,1,2);
			}
		}
		// Auto-heal overlay. The screen is dimmed first. Phase 1 asks a yes/no question with the
		// selection in selAsk. Phases 2 to 9 each print one result message over pattern 1297.
		if((app.heal_auto_pha !=0)) {
			__setColor(app,16777215);
			fillRectRGB(0,0,960,640,2130706432,0,1);
			if( ((app.heal_auto_pha==1))) {
				string[] hit_str=new string[]{"", ""};
				sel_window_draw(app,146,140,hit_str,menu_sel_ans_str_tbl[5],2,app.selAsk,(int)KEY_DIR_21,0,0);
				setFont(0,(int)KEY_DIR_6);
				__setColor(app,16777215);
				drawString_sub(app,get_chr_name(app,(int)(app.scr_hensu[269+app.show_chr]))+"の習得している回復スキルで",480,196,9);
				drawString_sub(app,"全員のHP、状態異常を全回復しますか？",480,226,9);
				__setColor(app,16711680);
				drawString_sub(app,"MP総消費量が最小になるよう自動で選別されます",480,254,9);
				setFont(0,(int)KEY_DIR_10);
			}
			else {
				draw_ptn(app,1297,146,140);
				setShadowColor(app,0);
				if( ((app.heal_auto_pha==2))) {
					drawString_sub(app,"HPを回復しました。",480,292,9);
				}
				else if( ((app.heal_auto_pha==3))) {
					drawString_sub(app,"全回復する必要がありません！",480,292,9);
				}
				else if( ((app.heal_auto_pha==4))) {
					drawString_sub(app,"HP回復魔法を習得していません！",480,292,9);
				}
				else if( ((app.heal_auto_pha==5))) {
					drawString_sub(app,"HP回復魔法を使用できません！",480,292,9);
				}
				else if( ((app.heal_auto_pha==6))) {
					drawString_sub(app,"HPと状態異常を回復しました。",480,292,9);
				}
				else if( ((app.heal_auto_pha==7))) {
					drawString_sub(app,"状態異常を回復しました。",480,292,9);
				}
				else if( ((app.heal_auto_pha==8))) {
					drawString_sub(app,"状態回復魔法を習得していません！",480,292,9);
				}
				else if( ((app.heal_auto_pha==9))) {
					drawString_sub(app,"状態回復魔法を使用できません！",480,292,9);
				}
				// The prompt marker bobs between y 420 and 424 as sysTim/4 cycles modulo 5. A
				// full-screen tap area with id KEY_DIR_21 follows it.
				draw_ptn(app,77,726,(int)(420+((int)(((int)(app.sysTim/4))%5))));
				sys_key_req((int)KEY_DIR_21,(int)(-screen_ofx),(int)(-screen_ofy),(int)(screen_width),(int)(screen_height),1,2);
			}
		}
		// With mnuFlg bit 1048576 set, the world map is drawn over the menu, followed by effects
		// while either effect flag is set.
		if(((app.mnuFlg&1048576)!=0)) {
			world_map_show(app);
			if(((app.efe_draw_flg !=0)||(app.efe_fade_draw_flg !=0))) {
				efe_draw(app);
			}
		}
	}
	/// <summary>
	/// Finds the first row of skill_icon_idx_tbl whose range holds the skill, starting at [1] and
	/// stopping before [2], so 0 to 82 here, and takes its icon 468. Outside every range it returns
	/// -1. If skill_data_tbl[skill][1] is nonzero, the lowest set bit among bits 0 to 2 picks a
	/// column of skill_icon_chg_tbl: the value 6 has bit 1 lowest and gives 470. When none of those
	/// three bits is set, 468 is kept.
	/// </summary>
	private int get_skill_icon(int skill_no) {
		int i;
		int i2,i3;
		int w=(int)-1;
		for (i = 0; i < skill_icon_idx_tbl.GetLength(0); i++) {
			if ((skill_no >= skill_icon_idx_tbl[i, 1]) && (skill_no < skill_icon_idx_tbl[i, 2])) {
				w = (int)skill_icon_idx_tbl[i, 0];
				for (i2 = 0; i2 < skill_icon_chg_tbl.GetLength(0); i2++) {
					if ((skill_icon_chg_tbl[i2, 0] == w) && (skill_data_tbl[skill_no][1] != 0)) {
						for (i3 = 0; i3 < 3; i3++) {
							if ((skill_data_tbl[skill_no][1] & (1 << i3)) != 0) {
								break;
							}
						}
						if (i3 < 3) {
							w = (int)skill_icon_chg_tbl[i2, i3 + 1];
							break;
						}
					}
				}
				break;
			}
		}
		return w;
	}
	/// <summary>
	/// Icons follow the item tabs: 467 items, 469 armour, 470 accessories, 471 treasures. A weapon
	/// fitting one character only takes that character's weapon icon (468, 509, 508, 510 for
	/// characters 0 to 3, as GetItemIconID(chr, 0)); any other weapon takes 468.
	/// </summary>
	private int get_item_icon(int item_no) {
		int i;
		int[] wep_icon_tbl=new int[]{468, 509, 508, 510};
		// Item number ranges: below 100, then 100 to 219 for weapons, 220 to 299, 300 to 399, and
		// everything from 400 up.
		if (item_no<100) {
			return 467;
		}
		if (item_no<220) {
			for (i=0;i<wep_icon_tbl.Length;i++ ) {
				// The flag must equal a single bit exactly. Flag 2 gives 509, while flag 3, which
				// fits two characters, falls through to 468.
				if (item_dat_tbl[item_no][3]==(1<<i)) {
					return wep_icon_tbl[i];
				}
			}
			return 468;
		}
		if (item_no<300) {
			return 469;
		}
		if (item_no<400) {
			return 470;
		}
		return 471;
	}
	/// <summary>
	/// Counts the six slots at scr_hensu[269] to [274] that hold a value of at least 0. Every slot
	/// is checked, so a negative slot in the middle does not stop the count.
	/// </summary>
	private int player_num_get(gameSystem.GameLib app) {
		int i;
		int ax=0;
		for (i = 0; i < 6; i++) {
			if ((app.scr_hensu[269 + (int)i] >= 0)) {
				ax++;
			}
		}
		return ax;
	}
	/// <summary>
	/// Draws the stat changes that item i_idx would cause for character chr, or prints an equipped
	/// or not-equippable label instead. A mode of 150 or more carries a list position in mode-150
	/// and is treated as mode 0.
	/// </summary>
	private void soubi_para_draw(gameSystem.GameLib app, int chr, int i_idx, int x, int y, int mode) {
		int i4, i7, i8, i11, i12, i13, i14, i15;
		int koumoku_max=4;
		int n, j;
		int ax=0;
		int mes_y=(int)-1;
		int i9, i10, i11_2, i13_2, i14_2;
		int[] now_stat_para=new int[8];
		int[] disp_stat_para=new int[8];
		string[] stat_name_str=new string[]{"HP", "MP", "ATK", "STR", "DEF", "VIT", "INT", "SPD"};
		if ((party_stat_draw_disable != 0)) {
			return;
		}
		__setColor(app,16777215);
		setShadowColor(app,0);
		i14=(int)i_idx;
		i11=(int)(1<<chr);
		if(mode>=150) {
			mes_y=(int)(mode-150);
			mode=0;
		}
		// Mode 2 counts the item as equipped when it matches any of three consecutive slots,
		// soubi_idx_tbl[2] to [4]. Other non-zero modes check a single slot. Mode 0 never shows
		// the equipped label here.
		if(((i_idx==app.scr_hensu[(int)soubi_idx_tbl[mode]+chr])&&(mode !=0)&&(mode !=2))||((mode==2)&&((i_idx==app.scr_hensu[(int)soubi_idx_tbl[mode]+chr])||(i_idx==app.scr_hensu[(int)soubi_idx_tbl[(int)(mode+1)]+chr])||(i_idx==app.scr_hensu[(int)soubi_idx_tbl[(int)(mode+2)]+chr])))) {
			setFont(0,(int)KEY_DIR_6);
			drawString_sub(app,"装備中",(int)(x+94),(int)(y+KEY_DIR_28),8);
			setFont(0,(int)KEY_DIR_10);
		}
		else if( ((item_dat_tbl[i_idx][3]&i11)==0)) {
			setFont(0,(int)KEY_DIR_6);
			__setColor(app,16728878);
			drawString_sub(app,"装備不可",(int)(x+94),(int)(y+KEY_DIR_28),8);
			setFont(0,(int)KEY_DIR_10);
		}
		else {
			setFont(0,(int)KEY_DIR_6);
			int ax0 = 0;
			i13_2=(int)ax0;
			i7=(int)ax0;
			i15=(int)ax0;
			i11=(int)ax0;
			i12=(int)ax0;
			i8=(int)ax0;
			// Current stats are HP, MP, ATK and five sums of three scr_hensu blocks. DEF is the
			// VIT sum plus the 976 block, plus amr_def_tbl[id-220] when the slot at 522 holds 220
			// or more.
			now_stat_para[0]=(int)(chr_para_get(app,chr,8));
			now_stat_para[1]=(int)(chr_para_get(app,chr,9));
			now_stat_para[2]=(int)(get_equ_wep_atk(app,chr,0));
			now_stat_para[3]=(int)(app.scr_hensu[474+chr]+app.scr_hensu[562+chr]+app.scr_hensu[936+chr]);
			now_stat_para[4]=(int)(app.scr_hensu[490+chr]+app.scr_hensu[570+chr]+app.scr_hensu[944+chr]+app.scr_hensu[976+chr]);
			now_stat_para[5]=(int)(app.scr_hensu[490+chr]+app.scr_hensu[570+chr]+app.scr_hensu[944+chr]);
			now_stat_para[6]=(int)(app.scr_hensu[498+chr]+app.scr_hensu[586+chr]+app.scr_hensu[960+chr]);
			now_stat_para[7]=(int)(app.scr_hensu[506+chr]+app.scr_hensu[578+chr]+app.scr_hensu[952+chr]);
			if(( app.scr_hensu[522+chr]>=220)) {
				now_stat_para[4]+=(int)amr_def_tbl[(int)(app.scr_hensu[522+chr]-220)];
			}
			// Saves the current item in this slot so it can be put back after the trial call
			// below.
			i4=(int)app.scr_hensu[(int)soubi_idx_tbl[mode]+chr];
			if(mode==0) {
				i13_2=(int)app.scr_hensu[1734+chr];
				// Decodes the stored weapon entry: the low byte plus 100 is the item number, for
				// example 5 gives 105, and byte 1 is shifted up by KEY_DIR_2 and ORed on top.
				if ( ((i_idx !=9999))&&(mes_y !=-1)) {
					i_idx=(int)((((int)app.scr_hensu[1740+mes_y])&(int)0xff));
					i_idx=(int)(((((int)(((int)(((int)app.scr_hensu[1740+mes_y])>>8))&(int)0xff))&(int)0xff)<<(int)KEY_DIR_2)|(i_idx&(int)0xff)+100);
				}
			}
			item_soubi_sub(app,(int)mode,(int)i_idx,(int)chr,(int)-1,1,1,(bool)false);
			disp_stat_para[0]=(int)(chr_para_get(app,chr,8));
			disp_stat_para[1]=(int)(chr_para_get(app,chr,9));
			disp_stat_para[2]=(int)(get_equ_wep_atk(app,chr,0));
			disp_stat_para[3]=(int)(app.scr_hensu[474+chr]+app.scr_hensu[562+chr]+app.scr_hensu[936+chr]);
			disp_stat_para[4]=(int)(app.scr_hensu[490+chr]+app.scr_hensu[570+chr]+app.scr_hensu[944+chr]+app.scr_hensu[976+chr]);
			disp_stat_para[5]=(int)(app.scr_hensu[490+chr]+app.scr_hensu[570+chr]+app.scr_hensu[944+chr]);
			disp_stat_para[6]=(int)(app.scr_hensu[498+chr]+app.scr_hensu[586+chr]+app.scr_hensu[960+chr]);
			disp_stat_para[7]=(int)(app.scr_hensu[506+chr]+app.scr_hensu[578+chr]+app.scr_hensu[952+chr]);
			if(( app.scr_hensu[522+chr]>=220)) {
				disp_stat_para[4]+=(int)amr_def_tbl[(int)(app.scr_hensu[522+chr]-220)];
			}
			// n counts the rows that will be shown: every changed stat, plus ATK even when
			// unchanged for the slot at 514, and DEF for the slot at 522.
			n=0;
			i7=0;
			for(;i7<disp_stat_para.Length;i7++ ) {
				if(disp_stat_para[i7]-now_stat_para[i7] !=0) {
					n++;
				}
				else {
					if( ( soubi_idx_tbl[mode]==514)&&(i7==2)) {
						n++;
					}
					else if( ( soubi_idx_tbl[mode]==522)&&(i7==4)) {
						n++;
					}
				}
			}
			setFont(0,(int)KEY_DIR_6);
			j=10;
			ax=(int)KEY_DIR_8;
			i12=0;
			i11=0;
			i15=0;
			// At most 4 rows fit. When more change, every other 60-tick span of sysTim skips the
			// first 4 (i11 = 4), so the list pages by itself. i12 counts the qualifying stats
			// seen, and i15 counts the rows drawn.
			if(n>koumoku_max) {
				if(((app.sysTim/60)%2!=0)) {
					i11=(int)koumoku_max;
				}
			}
			i7=0;
			for(;i7<disp_stat_para.Length;i7++ ) {
				if((disp_stat_para[i7]-now_stat_para[i7] !=0)||((soubi_idx_tbl[mode]==514)&&(i7==2))||((soubi_idx_tbl[mode]==522)&&(i7==4))) {
					if(((i12<i11)||(i15>=koumoku_max))) {
						i12++;
					}
					else {
						i8=3;
						if(((disp_stat_para[i7]-now_stat_para[i7])/1000 !=0)) {
							i8=4;
						}
						// The size of the change is printed after a red minus or a cyan plus, with
						// the stat name to its left.
						i14=(int)(disp_stat_para[i7]-now_stat_para[i7]);
						if(i14<0) {
							i14*=-1;
						}
						i10=(int)(get_num_keta(app,i14));
						if(((disp_stat_para[i7]<now_stat_para[i7]))) {
							__setColor(app,16728878);
							i9=16728878;
							drawString_sub(app,"-",(int)(x+112),(int)(y+j+i15*ax),8);
						}
						else {
							__setColor(app,65535);
							i9=65535;
							drawString_sub(app,"+",(int)(x+112),(int)(y+j+i15*ax),8);
						}
						{
							draw_kazu_str_sub(app,(int)i14,1,(int)(x+154),(int)(y+j+i15*ax),0,8,10);
						}
						drawString_sub(app,stat_name_str[i7],(int)(x+74),(int)(y+j+i15*ax),8);
						i12++;
						i15++;
					}
				}
			}
			setFont(0,(int)KEY_DIR_10);
			// For a weapon, the saved item is re-packed with the stored byte from 1734 before
			// item_soubi_sub puts it back. An empty slot is restored with 9999.
			if(i4>=0) {
				if(((mode==0)&&(i13_2>0))) {
					i4=(int)(((i13_2&(int)0xff))<<(int)KEY_DIR_2)|((i4&(int)0xffff));
				}
				item_soubi_sub(app,(int)mode,(int)i4,(int)chr,(int)-1,1,1,(bool)false);
			}
			else {
				item_soubi_sub(app,(int)mode,9999,(int)chr,(int)-1,1,1,(bool)false);
			}
		}
	}
	/// <summary>
	/// Picks the highest-scoring item for each slot of chr: three slots, or two when mode is
	/// non-zero. soubi_list_set_sub fills app.have_item_list for each slot. Weapons are scored by
	/// trying each one and reading get_equ_wep_atk; other slots use get_soubi_dat_chr. Only a
	/// strictly higher score replaces the current item, so on ties the current item stays.
	/// </summary>
	private void saikyou_soubi_set(gameSystem.GameLib app, int chr, int mode) {
		int i, j, k, w, m;
		int n=3;
		if(mode !=0) {
			n--;
		}
		i=0;
		for(;i<n;i++ ) {
			soubi_list_set_sub(app,chr,i);
			if((app.have_item_list_max>0)) {
				bool flg;
				int best;
				int i_idx, type;
				int cur_idx;
				int best_atk;
				flg=false;
				best=(int)-1;
				type=(int)-1;
				cur_idx=(int)-1;
				if(i==0) {
					type=(int)(app.scr_hensu[514+chr]);
					cur_idx=(int)(app.scr_hensu[1734+chr]);
				}
				else {
					type=(int)(app.scr_hensu[(int)soubi_idx_tbl[i]+chr]);
				}
				if(i==0) {
					best_atk=(int)(get_equ_wep_atk(app,chr,0));
				}
				else {
					best_atk=(int)(get_soubi_dat_chr(app,chr,(int)(app.scr_hensu[(int)soubi_idx_tbl[i]+chr])));
				}
				j=0;
				for(;j<app.have_item_list_max;j++ ) {
					// Entries of 9999 are skipped and never become the best.
					if(app.have_item_list[j] !=9999) {
						if(i==0) {
							// Weapon entries index the 1740 block and decode to an item number in
							// the same way as in soubi_para_draw.
							m=(int)((((int)app.scr_hensu[1740+app.have_item_list[j]])&(int)0xff));
							m=(int)(((((int)(((int)(((int)app.scr_hensu[1740+app.have_item_list[j]])>>8))&(int)0xff))&(int)0xff)<<(int)KEY_DIR_2)|(m&(int)0xff)+100);
							item_soubi_sub(app,0,(int)m,(int)chr,(int)-1,1,1,(bool)false);
							k=(int)(get_equ_wep_atk(app,chr,0));
							flg=true;
						}
						else {
							k=(int)(get_soubi_dat_chr(app,chr,(int)(app.have_item_list[j])));
						}
						if(k>best_atk) {
							best=(int)j;
							best_atk=(int)k;
						}
					}
				}
				// The original weapon is put back only if some weapon was actually tried, so that
				// the final equip starts from the real current state.
				if(((i==0)&&(flg !=false))) {
					if(type>=0) {
						item_soubi_sub(app,0,(int)(((cur_idx&(int)0xff))<<(int)KEY_DIR_2)|((type&(int)0xffff)),(int)chr,(int)-1,1,1,(bool)false);
					}
					else {
						item_soubi_sub(app,0,9999,(int)chr,(int)-1,1,1,(bool)false);
					}
				}
				else if( ( i !=0)) {
					if(type>=0) {
						item_soubi_sub(app,(int)soubi_type_tbl2[i],(int)type,(int)chr,(int)-1,1,1,(bool)false);
					}
					else {
						item_soubi_sub(app,(int)soubi_type_tbl2[i],9999,(int)chr,(int)-1,1,1,(bool)false);
					}
				}
				// Only when a better item was found does item_soubi, with a final argument of 0,
				// equip it. A weapon is decoded first unless the entry is 9999.
				if(best>=0) {
					m=(int)app.have_item_list[best];
					if(((i==0)&&(m !=9999))) {
						m=(int)((((int)app.scr_hensu[1740+app.have_item_list[best]])&(int)0xff));
						m=(int)(((((int)(((int)(((int)app.scr_hensu[1740+app.have_item_list[best]])>>8))&(int)0xff))&(int)0xff)<<(int)KEY_DIR_2)|(m&(int)0xff)+100);
					}
					item_soubi(app,(int)soubi_type_tbl2[i],(int)m,(int)chr,(int)-1,0);
				}
			}
		}
	}
}
