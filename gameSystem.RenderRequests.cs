/*
 * Queues flat 2D draw requests (textured quads, filled rects, triangles and lines) into shared
 * per-request arrays, then builds them into one multi-submesh Unity mesh per camera layer. A frame
 * starts with req_init, and each layer with g2d_req_init, which picks the camera and object pair
 * for cam_layer. The draw calls append into req_vert, req_uv, req_col, req_flg and req_tno and
 * raise req_cnt, and req_flush turns the queue into a mesh before advancing cam_layer. Materials
 * are cached by a packed settings-and-texture key, and textures, fonts and 3D models load from the
 * asset bundle when one is set, otherwise from Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public partial class gameSystem
{
	/// <summary>
	/// Maps the packed key built in makeMaterial to a slot in mtl_tbl.
	/// </summary>
	private Dictionary<long, int> mtl_dict;
	/// <summary>
	/// Next unused mtl_tbl slot; it only grows as new keys appear.
	/// </summary>
	private int mtl_idx;
	/// <summary>
	/// Cached materials, indexed by the slots stored in mtl_dict.
	/// </summary>
	private Material[] mtl_tbl = new Material[500];
	/// <summary>
	/// This array and the three after it are filled per submesh by req_flush: triangle index count,
	/// request flags, texture number and sort bits.
	/// </summary>
	private int[] mtl_tcnt = new int[5000];
	private int[] mtl_flg = new int[5000];
	private int[] mtl_tno = new int[5000];
	private int[] mtl_s = new int[5000];
	/// <summary>
	/// Stack of saved clip rectangles (x, y, w, h) used by setClipPush and setClipPop;
	/// save_clip_idx is its depth.
	/// </summary>
	private int[][] save_clip = new int[10][];
	private int save_clip_idx;
	/// <summary>
	/// Inset in texel units applied by set_uv on every edge of the sampled source rectangle.
	/// </summary>
	private float pofs;
	private int tex_font_st;
	private int tex_font_ed;
	private int text_font_start_flg;
	/// <summary>
	/// Clip rectangle in screen coordinates, used by drawImage and fillRect only while
	/// clip_enable_flg is true.
	/// </summary>
	private int clip_x, clip_y, clip_w, clip_h;
	private bool clip_enable_flg;
	private float draw_ofx, draw_ofy, draw_pofs;
	/// <summary>
	/// Z given to the next request's vertices; it starts at 1 each frame and rises 0.1 per request.
	/// </summary>
	private float float_req_cnt;
	private int font_render_flg, font_reset_flg;
	private Dictionary<int, string> dynamic_font_tex_dict;
	private Dictionary<int, FontStrReqPos> font_str_req_dict;
	private GameObject gobj2d;
	/// <summary>
	/// Index into gcam_tbl and gobj2d_tbl for the layer now being queued; req_flush advances it.
	/// </summary>
	private int cam_layer, end_cam_layer;
	/// <summary>
	/// Name of the image loaded into each texture slot, so makeTexture_png_sub can reuse a slot
	/// that already holds it.
	/// </summary>
	private string[] keep_read_tex_name = new string[300];
	/// <summary>
	/// Per texture slot: marks set by deleteTexRec and cleared when a slot is reloaded.
	/// </summary>
	private bool[] cobj_tex_del_flg = new bool[300];
	// By object number, as cobj_data_obj.
	private bool[] cobj_data_del_flg = new bool[300];
	public static AssetBundle assetBundleResources;

	//描画フレームの一番最初に実行され、初期化処理を行う(req_xxx形式)

	private void g2d_camera_init( float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy, int layer = -1 ){
		bool scr_f = true;
		if( layer == -1 ){
			// With layer -1 the camera takes the current cam_layer as both its depth and its only
			// culled layer, so each layer's camera draws over lower ones and sees only its own 2D
			// object.
			this.gcam.GetComponent<Camera>().depth = (float)this.cam_layer;
			this.gcam.GetComponent<Camera>().cullingMask = 1 << this.cam_layer;
		}else{
			this.gcam.GetComponent<Camera>().depth = (float)layer;
			this.gcam.GetComponent<Camera>().cullingMask = 1 << layer;
		}
		//ビュー設定


		if( scr_f == true ){
			// Camera.rect is normalised, so pixel values are divided by the main camera's pixel
			// size; for example x 160 on a 640-pixel-wide camera gives 0.25.
			this.gcam.GetComponent<Camera>().rect = new Rect( x / this.camera.pixelWidth, y / this.camera.pixelHeight, w / this.camera.pixelWidth, h / this.camera.pixelHeight );
			// Half of the unscaled height over zoom: h2 640 and zoom 1 give 320, one world unit
			// per logical pixel.
			this.gcam.GetComponent<Camera>().orthographicSize = (float)( h2 / 2f / zoom );
		}

		// With the camera at z 1001 looking toward -z (the rotation below turns it 180 degrees
		// about X, which also makes larger y lower on screen), near 1 and far 1001 cover z 1000
		// down to 0, the range the request z values use.
		this.gcam.GetComponent<Camera>().orthographic = true;
		this.gcam.GetComponent<Camera>().near = 1.0f;
		this.gcam.GetComponent<Camera>().far =  1001.0f;														//shared_data.zwrite_limit+1の値の絶対値に+1する
		this.gcam.GetComponent<Camera>().transform.position = new Vector3( cx+G2dCameraOffsetX+0.5f, cy+G2dCameraOffsetY+0.5f, 1001.0f );			//shared_data.zwrite_limit+1の値の絶対値に+1して正の値にする
		this.gcam.GetComponent<Camera>().transform.rotation = new Quaternion( 1f, 0f, 0f, 0f );
	}

	/// <summary>
	/// Starts a frame: hides camera and object pairs 1 to 9 and rewinds the request counters, so
	/// only layers queued this frame show.
	/// </summary>
	public void req_init(){
		int	i;

		for( i = 1;i < 10;i++ ){
			this.gcam_tbl[i].SetActiveRecursively( false );
			this.gobj2d_tbl[i].SetActiveRecursively( false );
		}
		// Later requests get larger z and so sit nearer the camera.
		this.float_req_cnt = 1;
		this.req_cnt     = 0;
		this.g3d_req_cnt = 0;
		this.cam_layer   = 1;
		if (gameLibWork.game_end_flg == 4)	gameLibWork.game_end_flg = 0;
	}

	/// <summary>
	/// Takes the camera and 2D object for cam_layer; a layer_add other than -1 puts both on
	/// cam_layer + layer_add instead.
	/// </summary>
	public void g2d_req_init( float zoom, int layer_add = -1 ){
		this.gcam   = this.gcam_tbl[this.cam_layer];
		this.gobj2d = this.gobj2d_tbl[this.cam_layer];
		if( layer_add != -1 ){
			g2d_camera_init( zoom, this.cam_layer + layer_add );
			this.gobj2d.layer = this.cam_layer + layer_add;
		}else{
			g2d_camera_init( zoom, -1 );
			this.gobj2d.layer = this.cam_layer;
		}
		this.gcam.SetActiveRecursively( true );
		this.gobj2d.SetActiveRecursively( true );
	}

	/// <summary>
	/// Sets up the layer like the overload above, but with a viewport x, y, w, h in 640-high
	/// logical coordinates scaled by view_scale and shifted by view_x and view_y, and with the
	/// camera centred on cx, cy.
	/// </summary>
	public void g2d_req_init( float zoom, float x, float y, float w, float h, float cx, float cy, int layer_add = -1 ){
		this.gcam   = this.gcam_tbl[ this.cam_layer ];
		this.gobj2d = this.gobj2d_tbl[ this.cam_layer ];

		// Turns a top-left origin into Unity's bottom-left viewport origin: y 0 with h 100 becomes
		// 540.
		y = 640f - (y+h);		//上下反転

		if( layer_add != -1 ){
			g2d_camera_init( zoom, this.view_x+x*this.view_scale, this.view_y+y*this.view_scale, w*this.view_scale, h*this.view_scale, w, h, cx, cy, this.cam_layer + layer_add );
			this.gobj2d.layer = this.cam_layer + layer_add;
		}else{
			g2d_camera_init( zoom, this.view_x+x*this.view_scale, this.view_y+y*this.view_scale, w*this.view_scale, h*this.view_scale, w, h, cx, cy, -1 );
			this.gobj2d.layer = this.cam_layer;
		}
		this.gcam.SetActiveRecursively( true );
		this.gobj2d.SetActiveRecursively( true );
	}

	//一部のマテリアル名は加算マテリアルをかけない。
	//加算をかけてしまうとモンスター同士が近づくと光るような画像になってしまうため。
	public int KasanMaterialChk(string mat_name)
	{
		// Returns 1 when mat_name equals one of the listed material names exactly, including the "
		// (Instance)" suffix Unity gives instantiated materials, and 0 otherwise.
		int i;
		int flg = 0;
		string[] str = new string[]
		{
			"mon08_2 (Instance)",
			"mon08_g_2 (Instance)",
		};
		
		for(i=0; i<str.Length; ++i)
		{
			if(mat_name == str[i]) flg=1;
		}
		
		return flg;
	}

	/// <summary>
	/// Finds a shader named from the settings, for example zwrite 1, dblend 2, bind 1, combine 0
	/// gives "db2bi1co0", and zwrite 0 adds a "zw0" prefix; properties_idx does not enter the name.
	/// </summary>
	public Material loadMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx){
		string lmat_name = String.Empty;
		Material lmat = null;

		if( zwrite_idx == 0 ){
			lmat_name += "zw" + zwrite_idx;
		}
		lmat_name += "db" + dblend_idx;
		lmat_name += "bi" + bind_idx;
		if( bind_idx == 1 ){
			lmat_name += "co" + combine_idx;
		}

		try{
			// A material is made only for cull 1 with light 0; other settings, or a thrown
			// exception, give null.
			if( cull_idx == 1 && light_idx == 0 ){
				lmat = new Material( Shader.Find(lmat_name) );
			}
		}catch(Exception e){
		}


		return lmat;
	}

	//textureの設定に応じたマテリアルを作成するが、マテリアルの作成は
	//３パターンのみとする。ただし、カメラがかぶる場合は２つ作る必要がある
	//textureごとに持つマテリアルを作成する
	public Material makeMaterial( int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode ){
		Material now_mtl;
		long now_mkey;
		int now_widx;
		int reset_mode_slot = -1;

		// Each setting takes one decimal digit, and the result is then shifted three digits to
		// hold tno, so keys stay distinct while every index is below 10 and tno below 1000.
		// Example: zwrite 1, dblend 2, cull 1, bind 1, combine 1, light 0 and tno 5 give 111210
		// and then 111210005.
		now_mkey = (int)properties_idx + zwrite_idx*10 + dblend_idx*100 + cull_idx*1000 + bind_idx*10000 + combine_idx*100000 + light_idx*1000000;
		now_mkey = now_mkey * 1000 + tno;

		// 上書きモードのとき先にここで削除


		if( reset_mode != 0 && mtl_dict.ContainsKey( now_mkey ) == true ){
			// A nonzero reset_mode drops the cached material but remembers its slot, so the
			// rebuilt one reuses it instead of taking a new mtl_idx.
			reset_mode_slot = mtl_dict[ now_mkey ];
			mtl_tbl[ reset_mode_slot ] = null;
			mtl_dict.Remove( now_mkey );
		}

		if( mtl_dict.ContainsKey( now_mkey ) == true ){
			now_widx = mtl_dict[ now_mkey ];
			now_mtl = mtl_tbl[ now_widx ];
		}else{
			if( reset_mode_slot == -1 ){
				//新規にマテリアル生成
				mtl_dict.Add( now_mkey, mtl_idx );
				now_mtl = mtl_tbl[ mtl_idx ] = this.loadMaterial( properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx );
				++mtl_idx;
			}else{
				//元いたスロットを再利用して生成
				mtl_dict.Add( now_mkey, reset_mode_slot );
				now_mtl = mtl_tbl[ reset_mode_slot ] = this.loadMaterial( properties_idx, zwrite_idx, dblend_idx, cull_idx, bind_idx, combine_idx, light_idx );
			}
		}

		// The texture is set on every call, so the cached material follows whatever tex_tbl[tno]
		// currently holds.
		if( bind_idx == 1 ){
			now_mtl.mainTexture = tex_tbl[ tno ];
		}

		return now_mtl;
	}

	/// <summary>
	/// Only marks model slot no for deletion; nothing is destroyed here.
	/// </summary>
	public void deleteGameObjectRec( int no ){

		if( GSYS.cobj_data_obj[no] != null ){
			this.cobj_data_del_flg[no] = true;
		}
	}





	/// <summary>
	/// Only marks texture slot no for deletion when it holds a texture.
	/// </summary>
	public void deleteTexRec( int no ){

		if( no >= 0 && this.tex_tbl[no] != null ){
			this.cobj_tex_del_flg[no] = true;
		}
	}





	/// <summary>
	/// Drops every cached material reference; mtl_dict and mtl_idx are left as they are.
	/// </summary>
	private void deleteMaterial(){
		int	i;

		for( i = 0;i < 500;i++ ){
			if( this.mtl_tbl[i] != null ){
				this.mtl_tbl[i] = null;			//GCに任せる、ゲームが終了したすぐにクリアしないと機種変更でエラー
			}
		}

	}




	//reqが積まれた描画リストを描く
	//0ならソートしたリストを描画
	//1なら積まれた順番で描く
	public void req_flush(int mode){
		int					i, j;
		int					sidx = 0;
		int					t_idx = 0;
		int					mtl_num = 0;
		MeshRenderer		r = gobj2d.GetComponent<MeshRenderer>();
		MeshFilter			f = gobj2d.GetComponent<MeshFilter>();
		Mesh				m = f.mesh;
		Vector3[]			vert;
		Vector2[]			uv;
		Color[]				col;
		int[][]				tri;
		Material[]			mtl;
		int					enc_num = 0;
		int					tri_cnt = 0;
		int					mtl_pre = -1;
		int					enc_cnt = 0;

		// Text positions are adjusted before the queue is read.
		this.dynamic_font_pos_recalc();						// 表示位置を調整

		m.Clear();

		// Mode 0 packs a sort key per request: bit 25 marks translucent, bit 24 marks textured,
		// the texture number sits from bit 12 and the request index in the low 12 bits. Ascending
		// order draws opaque before translucent and groups equal textures. Example: translucent
		// textured request 5 on texture 3 gives 0x03003005.
		int[] sort = new int[1];
		if( mode == 0 ){
			sort = new int[ this.req_cnt ];
			// The sort key packs the request index in 12 bits, so this only works while req_cnt
			// stays below 4096.
			for( i = 0;i < this.req_cnt;i++ ){
				int t_data = 0;
				int t_tex = this.req_flg[i] & KEY_DIR_1;
				int tdkey = this.req_flg[i] & 240;
				for( j = 0;j < this.req_vcnt[i];j++ ){
					// A request counts as translucent if any vertex alpha differs from exactly 1.
					if( this.req_col[i][j].a != (byte)1 ){
						t_data |= 0x02000000;
						break;
					}
				}

				// 加算描画は半透明とみなす

				if( tdkey == KEY_DIR_2 ){
					t_data |= 0x02000000;
				}

				if( t_tex == 1 ){
					t_data |= 0x01000000;
					t_data |= (int)this.req_tno[i]<<12;
				}
				t_data |= i<<0;


				sort[i] = t_data;
			}
			// Sorting the packed keys orders requests; the index in the low bits then recovers
			// which request each key came from.
			Array.Sort( sort );
		}



		// First pass: counts vertices and triangle indices and splits the ordered requests into
		// runs, one submesh per run.
		for( sidx = 0;sidx < this.req_cnt;sidx++ ){
			if( mode == 0 ){
				// Recovers the request index from the sorted key, and t_idx is the request that
				// will be drawn next.
				i = (int)(sort[ sidx ]>>0) & 0xFFF;
				if( sidx < this.req_cnt-1 ){
					t_idx = (int)(sort[sidx+1]>>0) & 0xFFF;
				}
			}else{
				i = sidx;
				t_idx = sidx+1;
			}
			int t_tex = this.req_flg[i] & KEY_DIR_1;

			this.req_mtl[i] = mtl_num;

			enc_num += this.req_vcnt[i];
			// A quad adds 6 triangle indices and a triangle adds 3.
			tri_cnt+= (this.req_vcnt[i]-2)*3;

			// A run ends at the last request, when the next request's flags differ, or when a
			// textured request's next one uses another texture.
			if( sidx == this.req_cnt-1 || this.req_flg[i] != this.req_flg[t_idx] || (t_tex == 1 && this.req_tno[i] != this.req_tno[t_idx]) ){
				this.mtl_tcnt[mtl_num] = tri_cnt;
				this.mtl_flg[mtl_num]  = this.req_flg[i];
				this.mtl_tno[mtl_num]  = this.req_tno[i];
				if( mode == 0 ){
					// Keeps the translucent and textured bits of the sort key for the material
					// choice below.
					this.mtl_s[mtl_num]    = sort[ sidx ] & 0x7F000000;
				}else{
					// In queue order, every run is treated as translucent for the zwrite choice.
					this.mtl_s[mtl_num]    = 1<<25;
				}
				mtl_num++;
				tri_cnt = 0;
			}
		}
		// One submesh per run, each with its own material below.
		m.subMeshCount = mtl_num;

		vert = new Vector3[ enc_num ];
		uv   = new Vector2[ enc_num ];
		col  = new Color[ enc_num ];
		tri  = new int[mtl_num][];
		for( i = 0;i < mtl_num;i++ ){
			tri[i] = new int[ this.mtl_tcnt[i] ];
		}
		mtl = new Material[ mtl_num ];
		// Second pass: copies vertices, uvs and colours in the same order and builds each run's
		// triangle list.
		for( sidx = 0;sidx < this.req_cnt;sidx++ ){
			if( mode == 0 ){
				i = (int)(sort[ sidx ]>>0) & 0xFFF;
			}else{
				i = sidx;
			}
			int t_tex  = this.req_flg[i] & KEY_DIR_1;
			int tdkey  = this.req_flg[i] & 240;

			// Each run restarts its triangle list at index 0.
			if( mtl_pre != this.req_mtl[i] ){
				tri_cnt = 0;
				mtl_pre = this.req_mtl[i];
			}
			for( j = 0;j < this.req_vcnt[i];j++ ){
				vert[ enc_cnt+j ] = this.req_vert[i][j];
			}
			// Untextured requests leave their uvs at the default zero.
			if( t_tex == 1 ){
				for( j = 0;j < this.req_vcnt[i];j++ ){
					uv[enc_cnt+j]   = this.req_uv[i][j];
				}
			}
			for( j = 0;j < this.req_vcnt[i];j++ ){
				col[ enc_cnt+j ] = this.req_col[i][j];
			}

			// Triangle (0,1,2) and, for quads, (2,3,0) split the quad along its 0 to 2 diagonal.
			tri[mtl_pre][tri_cnt]     = enc_cnt;
			tri[mtl_pre][tri_cnt+1]   = enc_cnt+1;
			tri[mtl_pre][tri_cnt+2]   = enc_cnt+2;
			if( this.req_vcnt[i] == 4 ){
				tri[mtl_pre][tri_cnt+3]    = enc_cnt+2;
				tri[mtl_pre][tri_cnt+4]    = enc_cnt+3;
				tri[mtl_pre][tri_cnt+5]    = enc_cnt;
			}
			enc_cnt += this.req_vcnt[i];
			tri_cnt += (this.req_vcnt[i]-2)*3;
		}

		m.vertices = vert;
		m.uv       = uv;
		m.colors   = col;
		for( i = 0;i < mtl_num;i++ ){
			int t_tex  = this.mtl_flg[i] & KEY_DIR_1;
			int tdkey  = this.mtl_flg[i] & 240;
			int tdkeyd = tdkey>>4;
			Material mtltmp = null;

			m.SetTriangles( tri[i], i );

			// Runs with the translucent bit give zwrite index 1 and the others 0, and loadMaterial
			// adds the "zw0" prefix only for 0.
			int t_zw_idx = (this.mtl_s[i] & 1<<25) == 0 ? 0 : 1;			//zwrite指定
			if( t_tex == 1 ){
				int bind_idx;
				// Slot 299, where text_font_reload puts the font texture, and above choose the
				// other combine setting; the value called bind_idx here is passed as combine_idx.
				if( this.mtl_tno[i] < 299 ){
					bind_idx = 0;
				}else{
					bind_idx = 1;
				}
				mtltmp = this.makeMaterial(0, t_zw_idx, tdkeyd, 1, 1, bind_idx, 0, this.mtl_tno[i], 0 );
			}else{
				mtltmp = this.makeMaterial(0, t_zw_idx, tdkeyd, 1, 0, 0             , 0, 0, 0 );						//cull_on, bind_off, combine_off, no_light
			}
			mtl[i] = mtltmp;
		}
		r.materials = mtl;

		// Only a layer that queued something moves cam_layer on, so an empty flush leaves the next
		// layer on the same camera.
		if( this.req_cnt > 0 || this.g3d_req_cnt > 0 ){
			this.req_cnt     = 0;
			this.g3d_req_cnt = 0;
			this.cam_layer++;
		}

	}






	/// <summary>
	/// Loads an encoded image file into slot no; LoadImage resizes the 4x4 placeholder to the image
	/// size. Type 0 samples with point filtering, others bilinear, and any exception gives -1.
	/// </summary>
	private int makeTexture( int no, string name, int type ){
		int		rno = -1;

		try{
			this.deleteTexture( no );
			if( type == 0 ){																//「ドット絵風」画像か
				this.tex_tbl[no] = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
				this.tex_tbl[no].filterMode = FilterMode.Point;
			}else{
				this.tex_tbl[no] = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
				this.tex_tbl[no].filterMode = FilterMode.Bilinear;
			}
			int length;
			this.tex_tbl[no].LoadImage( sysFile.fread_buff(name, out length, japan) );
			rno = no;
		}catch(System.Exception e){
		}

		return rno;
	}

	private int makeTexture( int no, byte[] buff, int type ){
		int		rno = -1;

		try{
			this.deleteTexture( no );
			if( type == 0 ){
				this.tex_tbl[no] = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
				this.tex_tbl[no].filterMode = FilterMode.Point;
			}else{
				this.tex_tbl[no] = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
				this.tex_tbl[no].filterMode = FilterMode.Bilinear;
			}
			this.tex_tbl[no].LoadImage( buff );

			// A reloaded slot loses any pending delete mark.
			this.cobj_tex_del_flg[no] = false;
			rno = no;
		}catch(System.Exception e){
		}

		return rno;
	}

	/// <summary>
	/// Reuses the slot whose remembered name matches tex_name; otherwise loads into tex_idx and
	/// records the name there, then textures model obj_idx from that slot.
	/// </summary>
	private void makeTexture_png_sub( int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode ){
		int	i;
		int	texture_hit_no = -1;
		for( i = 0;i < 300;i++ ){
			if( String.Compare( keep_read_tex_name[ i ], tex_name ) == 0 ){
				texture_hit_no = i;
				break;
			}
		}
		if( texture_hit_no == -1 ){
			this.makeTexture_png( tex_idx, tex_name, 1 );
			keep_read_tex_name[ tex_idx ] = tex_name;
			texture_hit_no = tex_idx;
		}
		GSYS.set_material( obj_idx, texture_hit_no, dblend, flg, reset_mode );
	}

	/// <summary>
	/// Loads a texture asset by name into slot no, from the bundle when one is loaded; a missing
	/// asset returns -1 and leaves the slot null.
	/// </summary>
	private int makeTexture_png( int no, string name, int type ){
		int		rno = -1;

		try{
			// Slots filled from assets are released with UnloadAsset rather than destroyed.
			this.deleteTexture2( no );

			if (GSYS.assetBundleResources != null)
				this.tex_tbl[no] = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(name) + ".png") as Texture2D;
			else
				this.tex_tbl[no] = Resources.Load( name ) as Texture2D;

			if( this.tex_tbl[no] == null ){
				return -1;
			}
			this.cobj_tex_del_flg[no] = false;
			rno = no;
		}catch(System.Exception e){
		}

		return rno;
	}

	public void deleteTexture( int no ){
		if( no >= 0 && this.tex_tbl[no] != null ){
			UnityEngine.Object.Destroy( this.tex_tbl[no] );
			this.tex_tbl[no] = null;
		}
	}

	/// <summary>
	/// Counterpart of deleteTexture for textures that came from Resources or a bundle.
	/// </summary>
	public void deleteTexture2( int no ){
		if( no >= 0 && this.tex_tbl[no] != null ){
			Resources.UnloadAsset(this.tex_tbl[no]);
			this.tex_tbl[no] = null;
		}
	}

	// Loads the model name (type is its file kind in a bundle: "prefab", "fbx", "obj") into slot no:
	// gobj3d_tbl keeps the asset and cobj_data_obj its instance. A slot still holding the same name is
	// kept; a missing model leaves the slot empty.
	public static void fbx_data_read( int no, string name, string type ){
		if( GSYS.cobj_data_obj[no] != null && GSYS.keep_read_fbx_name[no] == name ){
			return;
		}
		// A different or reloaded name first destroys the old instance.
		if( GSYS.cobj_data_obj[no] != null ){
			UnityEngine.Object.Destroy( GSYS.cobj_data_obj[no] );
		}
		if (GSYS.assetBundleResources != null)
			GSYS.gobj3d_tbl[no] = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(name) + "." + type) as GameObject;
		else
			GSYS.gobj3d_tbl[no] = Resources.Load( name ) as GameObject;
		GSYS.cobj_data_obj[no] = ( GSYS.gobj3d_tbl[no] != null ) ? UnityEngine.Object.Instantiate( GSYS.gobj3d_tbl[no] ) : null;
		GSYS.keep_read_fbx_name[no] = ( GSYS.cobj_data_obj[no] != null ) ? name : "\0";
	}

	// Hangs model slot no from the node of that name in model slot parent (from the model itself when it has
	// no such node), at the node's origin.
	public static void obj_parent_set( int parent, int no, string node ){
		if( GSYS.cobj_data_obj[parent] == null || GSYS.cobj_data_obj[no] == null ){
			return;
		}
		Transform p = GSYS.cobj_data_obj[parent].transform;
		// The search includes the parent's own transform, and the first matching name in hierarchy
		// order wins.
		foreach( Transform t in p.GetComponentsInChildren<Transform>() ){
			if( t.name == node ){
				p = t;
				break;
			}
		}
		Transform c = GSYS.cobj_data_obj[no].transform;
		c.parent = p;
		c.localPosition = Vector3.zero;
		c.localRotation = Quaternion.identity;
	}

	// Puts textures on the materials of model slot obj_idx. tex_no from 0 gives every material tex_tbl[tex_no];
	// -2 - k gives each material the slot its name numbers plus k (enemy k keeps copies of 108 and 114 at
	// 108 + k and 114 + k; a party model's materials name its own slots).
	public static void set_material( int obj_idx, int tex_no, int dblend, int flg, int reset_mode ){
		if( GSYS.cobj_data_obj[obj_idx] == null ){
			return;
		}
		foreach( Renderer r in GSYS.cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>() ){
			foreach( Material m in r.materials ){
				// A negative tex_no skips materials whose names hold no number.
				int no = ( tex_no >= 0 ) ? tex_no : GSYS.tex_name_to_no( m.name );
				if( no < 0 ){
					continue;
				}
				if( tex_no < 0 ){
					// For example, tex_no -4 on a material named for 108 uses slot 110.
					no += -2 - tex_no;
				}
				set_material_tex( m, Glb.Wk.game_system.tex_tbl[ no ] );
			}
		}
	}

	// Colours a field enemy model with its set coln of btl_mon_tex_tbl[id]: material 108 takes the first
	// texture and every other numbered material the second, as for the field's symbol enemies.
	public static void set_material_obj( GameObject model, int id, int coln ){
		// Loads the textures for this call from the bundle or Resources; any that fail stay null
		// and are skipped by set_material_tex.
		Texture2D[] mon_tex = new Texture2D[ btl_mon_tex_tbl[id][coln].Length ];
		for( int k = 0; k < mon_tex.Length; k++ ){
			string tex_name = "mon/" + btl_mon_tex_tbl[id][coln][k];
			if (GSYS.assetBundleResources != null)
				mon_tex[k] = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(tex_name) + ".png") as Texture2D;
			else
				mon_tex[k] = Resources.Load( tex_name ) as Texture2D;
		}
		foreach( Renderer r in model.GetComponentsInChildren<Renderer>() ){
			foreach( Material m in r.materials ){
				int tex_no = GSYS.tex_name_to_no( m.name );
				// With only one texture in the set, only material 108 is changed.
				int tex_idx = ( tex_no == 108 ) ? 0 : 1;
				if( tex_no >= 0 && tex_idx < mon_tex.Length ){
					set_material_tex( m, mon_tex[tex_idx] );
				}
			}
		}
	}

	/// <summary>
	/// Puts the same texture in all four shader slots; a null texture leaves the material
	/// untouched.
	/// </summary>
	private static void set_material_tex( Material m, Texture2D t ){
		if( t != null ){
			m.SetTexture( "_BaseMap", t );
			m.SetTexture( "_1st_ShadeMap", t );
			m.SetTexture( "_2nd_ShadeMap", t );
			m.SetTexture( "_Outline_Sampler", t );
		}
	}

	// The texture slot a material is named for: the first number in its name, e.g. "m108 (Instance)" gives
	// 108; -1 when the name has none.
	public static int tex_name_to_no( string name ){
		// Skips to the first digit, then takes the run of digits after it: "mon08_2 (Instance)"
		// gives 8.
		int i = 0;
		while( i < name.Length && !char.IsDigit( name[i] ) ){
			i++;
		}
		int j = i;
		while( j < name.Length && char.IsDigit( name[j] ) ){
			j++;
		}
		int no;
		// A digit run too long for an int also gives -1.
		return ( j > i && int.TryParse( name.Substring( i, j - i ), out no ) ) ? no : -1;
	}

	// A bundle names its assets by file name alone: "mon/m01" is "m01" there.
	public static string getFileNameAssetBundleResources( string name ){
		// A name with no slash comes back whole, since LastIndexOf returns -1.
		return name.Substring( name.LastIndexOf( '/' ) + 1 );
	}

	// A material from a bundle takes the player's own compiled shader of the same name.
	public static void setMaterialAssetBundleResources( Material mat ){
		mat.shader = Shader.Find( mat.shader.name );
	}

	// Lets the loaded bundle go (its file is about to be rewritten); assets already loaded stay.
	public static void freeAssetBundleResources(){
		if( GSYS.assetBundleResources != null ){
			GSYS.assetBundleResources.Unload( false );
			GSYS.assetBundleResources = null;
		}
	}

	/// <summary>
	/// Returns 0 for a negative or empty slot.
	/// </summary>
	private int tex_getWidth( int no ){
		if( no >= 0 && this.tex_tbl[no] != null ){
			return this.tex_tbl[no].width;
		}
		return 0;
	}

	private int tex_getHeight( int no ){
		if( no >= 0 && this.tex_tbl[no] != null ){
			return this.tex_tbl[no].height;
		}
		return 0;
	}

	/// <summary>
	/// Sets the texel inset used by set_uv for later requests.
	/// </summary>
	private void set_pofs( float ofs ){
		pofs = ofs;
	}

	/// <summary>
	/// Later vertices are shifted by this offset plus the camera offset, matching the offset
	/// g2d_camera_init adds to the camera.
	/// </summary>
	private void set_draw_ofs( float ofx, float ofy ){
		this.draw_ofx = ofx + G2dCameraOffsetX;
		this.draw_ofy = ofy + G2dCameraOffsetY;
	}

	public void text_font_reload( int mode=0 ){

		// A nonzero mode reloads only after the font has been loaded once.
		if( mode != 0 && this.text_font_start_flg == 0 ){return;}
		this.font_reset_flg = 1;
		this.text_font_start_flg = 1;

		for( int k = 0; k < 1; ++k){
			this.tex_font_res[k] = null;
			string resFilename = "font/ume-tgc5_" + k;
			if (GSYS.assetBundleResources != null){
				this.tex_font_res[k] = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(resFilename)) as Font;
				GSYS.setMaterialAssetBundleResources(this.tex_font_res[k].material);
			}else{
				this.tex_font_res[k] = Resources.Load(resFilename) as Font;
			}
			// The font's atlas goes into texture slot 299, so text draws through the normal
			// texture path.
			this.tex_tbl[299 + k] = (Texture2D)this.tex_font_res[k].material.mainTexture;
		}
	}

	/// <summary>
	/// Resets the text tables, loads the font, and sets font_render_flg to 1 when the font already
	/// has info for 'A'.
	/// </summary>
	private void tex_font_init(){
		this.dynamic_font_tex_dict = new Dictionary<int,string>();
		this.font_str_req_dict = new Dictionary<int,FontStrReqPos>();
		tex_font_st = 0;
		tex_font_ed = 0;
		text_font_reload();

		this.font_render_flg = 0;

		for( int k = 0; k < 1; ++k){
			CharacterInfo info;
			if( this.tex_font_res[k].GetCharacterInfo( 'A', out info ) ){
				this.font_render_flg = 1;
				break;
			}
		}

		font_reset_flg = 1;
	}

	private void tex_font_req( string str, float x, float y, Color col ){
		int			i, j;
		// Sizes are based on 28: font_size 14 gives dot_zoom 0.5.
		float		dot_zoom = this.font_size / 28f;

		// Moves y down by 25 scaled units, for example 12.5 at dot_zoom 0.5.
		y += 25f * dot_zoom;			//補正分

		for( i = 0;i < str.Length;i++ ){

			// While font_render_flg is 0, each character is requested into the font atlas before
			// its info is read.
			if( this.font_render_flg == 0 ){ this.tex_font_res[0].RequestCharactersInTexture(str.Substring(i,1)); }

			for( j = 0; j < 1; ++j ){
				UnityEngine.CharacterInfo rchinfo;
				if (this.tex_font_res[j].GetCharacterInfo( str[i], out rchinfo)) {
					this.draw_dynamic_str_tex( 299, x, y, dot_zoom, dot_zoom, col, 0, rchinfo, j );
					// The full-width space advances a fixed 28 scaled units rather than its glyph
					// width.
					if( str[i] == '　' ){
						x += 28f * dot_zoom;
					}else{
						x += rchinfo.width * dot_zoom;
					}
					break;
				}
			}
			// A character the font has no info for is not drawn but still advances 28 scaled
			// units.
			if( j >= 1 ){
				x += 28f * dot_zoom;
			}
		}
	}

	/// <summary>
	/// Sums the unscaled glyph widths and scales and rounds once at the end; characters without
	/// info add nothing.
	/// </summary>
	private int str_getWidth( string str ){
		int		i, j;
		float	w = 0;
		float	dot_zoom = this.font_size / 28f;

		for( i = 0;i < str.Length;i++ ){

			if( this.font_render_flg == 0 ){ this.tex_font_res[0].RequestCharactersInTexture(str.Substring(i,1)); }

			for( j = 0; j < 1; ++j ){
				UnityEngine.CharacterInfo rchinfo;
				if (this.tex_font_res[j].GetCharacterInfo( str[i], out rchinfo)) {
					w += rchinfo.width;
					break;
				}
			}
		}
		return (int)(w*dot_zoom + 0.5f);
	}

	/// <summary>
	/// Always 28 scaled and rounded: font_size 20 gives 20.
	/// </summary>
	private int str_getHeight(){
		float	h = 28;;
		float	dot_zoom = this.font_size / 28f;

		return (int)(h*dot_zoom + 0.5f);
	}

	/// <summary>
	/// Writes four corners with the draw offset and the current request z; triangles fill the
	/// fourth corner too, but it is unused.
	/// </summary>
	private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3){
		vert[0] = new Vector3( x0 + this.draw_ofx, y0 + this.draw_ofy, this.float_req_cnt );
		vert[1] = new Vector3( x1 + this.draw_ofx, y1 + this.draw_ofy, this.float_req_cnt );
		vert[2] = new Vector3( x2 + this.draw_ofx, y2 + this.draw_ofy, this.float_req_cnt );
		vert[3] = new Vector3( x3 + this.draw_ofx, y3 + this.draw_ofy, this.float_req_cnt );
	}

	/// <summary>
	/// Turns the four corners by roll degrees about rcx, rcy (shifted by the draw offset). Example:
	/// roll 90 moves a point 1 unit right of the centre to 1 unit toward smaller y.
	/// </summary>
	private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy){
		int		i;
		float	px, py;

		rcx += this.draw_ofx;
		rcy += this.draw_ofy;

		for( i = 0;i < 4;i++ ){
			px = vert[i].x - rcx;
			py = vert[i].y - rcy;
			vert[i] = new Vector3( (float)((double)rcx + (double)(px)*Math.Cos(this.toRadians(roll)) + (double)py*Math.Sin(this.toRadians(roll))),
					               (float)((double)rcy - (double)(px)*Math.Sin(this.toRadians(roll)) + (double)py*Math.Cos(this.toRadians(roll))), vert[i].z );
		}
	}

	/// <summary>
	/// Converts a source rectangle in pixels to uvs, flipping v because texture v starts at the
	/// bottom. Example: x 0, w 32 on a 256-wide texture with pofs 0 gives u 0 to 0.125.
	/// </summary>
	private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten){
		float	u0, v0, u1, v1;

		//下部がサンプリングされてしまうため、縮小撮影時に元の画像の範囲外まで
		//サンプリングされて画像の反対側が見えてしまうため4ピクセル内側で撮る

		u0 = (x + this.pofs) / this.tex_tbl[tno].width;
		v0 = 1.0f - (y + this.pofs) / this.tex_tbl[tno].height;
		u1 = (x + w - this.pofs) / this.tex_tbl[tno].width;
		v1 = 1.0f - (y + h - this.pofs) / this.tex_tbl[tno].height;

		// A nonzero hanten swaps the left and right u values to mirror the image horizontally.
		if( hanten == 0 ){
			uv[0] = new Vector2( u0, v0 );
			uv[1] = new Vector2( u1, v0 );
			uv[2] = new Vector2( u1, v1 );
			uv[3] = new Vector2( u0, v1 );
		}else{
			uv[0] = new Vector2( u1, v0 );
			uv[1] = new Vector2( u0, v0 );
			uv[2] = new Vector2( u0, v1 );
			uv[3] = new Vector2( u1, v1 );
		}
	}

	//引数（パターン番号、表示座標、拡大率、ミラー、レベル、
	//回転軸に使う座標、スクロール座標、カメラ番号）

	private void drawImage( int tno, float x, float y, float u, float v, float w, float h, float sx, float sy, float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten ){

		// An empty texture slot queues nothing.
		if( this.tex_tbl[tno] == null ){
			return;
		}

		// draw_pofs widens the rectangle up and left.
		x -= this.draw_pofs;
		y -= this.draw_pofs;
		w += this.draw_pofs;
		h += this.draw_pofs;

		// Clipping also trims the source rectangle, dividing screen overlap by the scale; rotated
		// images are not clipped.
		if( clip_enable_flg == true && roll == 0.0f ){
			// Example: clip_x 10, x 4, sx 2 drop 3 source pixels, moving u on by 3 unless
			// mirrored, where the left screen edge shows the source's right side.
			if( x < this.clip_x ){
				w -= (this.clip_x - x)/sx;
				if( hanten == 0 ){
					u += (this.clip_x - x)/sx;
				}
				x = this.clip_x;
			}
			if( y < this.clip_y ){
				h -= (this.clip_y - y)/sy;
				v += (this.clip_y - y)/sy;
				y = this.clip_y;
			}
			// Mirrored images take the right-edge cut from the start of the source by moving u
			// instead.
			if( x + w*sx > this.clip_x + this.clip_w ){
				if( hanten != 0 ){
					u += w - (this.clip_x + this.clip_w - x)/sx;
				}
				w = (this.clip_x + this.clip_w - x)/sx;
			}
			if( y + h*sy > this.clip_y + this.clip_h ){
				h = (this.clip_y + this.clip_h - y)/sy;
			}
			if( w <= 0 || h <= 0 ){
				return;
			}
		}
		//渡されてくる内容でvertexを作成
		//まとめて描画するために共通の変数に入れておく

		var x1 = x + w*sx;
		// The corners run clockwise from the top-left as the quad indices in req_flush expect.
		var y1 = y + h*sy;

		this.req_tno[ this.req_cnt ] = tno;
		this.set_vert( this.req_vert[ this.req_cnt ], x, y, x1, y, x1, y1, x, y1 );
		// The caller's roll is negated before roll_vert, and the pivot is rcx, rcy scaled from the
		// image's top-left.
		if( roll != 0.0f ){
			roll = 360-roll;
			this.roll_vert( this.req_vert[ this.req_cnt ], roll, x+rcx*sx, y+rcy*sy );
		}
		this.set_uv( this.req_uv[ this.req_cnt ], tno, u, v, w, h, hanten );

		this.req_col[ this.req_cnt ][0] = col0;
		this.req_col[ this.req_cnt ][1] = col1;
		this.req_col[ this.req_cnt ][2] = col2;
		this.req_col[ this.req_cnt ][3] = col3;
		this.req_vcnt[ this.req_cnt ] = 4;					//drawImage

		// Bit 0 marks the request as textured.
		this.req_flg[ this.req_cnt ] = flg|1;
		this.req_cnt++;
		// Every draw call raises z by 0.1, which keeps later requests in front.
		this.float_req_cnt += 0.1f;
	}

	//単色矩形描画

	private void fillRect(float x, float y, float w, float h, int flg,    Color col0, Color col1, Color col2, Color col3) {

		// Same clipping as drawImage, without scaling or uvs.
		if( this.clip_enable_flg == true ){
			if( x < this.clip_x ){
				w -= this.clip_x - x;
				x = this.clip_x;
			}
			if( y < this.clip_y ){
				h -= this.clip_y - y;
				y = this.clip_y;
			}
			if( x + w > this.clip_x + this.clip_w ){
				w = this.clip_x + this.clip_w - x;
			}
			if( y + h > this.clip_y + this.clip_h ){
				h = this.clip_y + this.clip_h - y;
			}
			if( w <= 0 || h <= 0 ){
				return;
			}
		}

		var x1 = x + w;
		var y1 = y + h;

		this.set_vert( this.req_vert[ this.req_cnt ], x, y, x1, y, x1, y1, x, y1 );		//fillRect

		this.req_col[ this.req_cnt ][0] = col0;
		this.req_col[ this.req_cnt ][1] = col1;
		this.req_col[ this.req_cnt ][2] = col2;
		this.req_col[ this.req_cnt ][3] = col3;
		this.req_vcnt[ this.req_cnt ] = 4;					//fillRect

		this.req_flg[ this.req_cnt ] = flg|0;
		this.req_cnt++;
		this.float_req_cnt += 0.1f;
	}




//***************************************************************
//図形描画
//***************************************************************

	private void drawRect( float x, float y, float w, float h, Color col ){

		this.drawLine( x, y, x + w, y, col );		//上線
		this.drawLine( x, y + h, x + w, y + h, col );	//下線
		this.drawLine( x, y, x, y + h, col );		//左線
		this.drawLine( x + w, y, x + w, y + h, col );	//右線
	}

	/// <summary>
	/// Queues one 3-vertex request; additive blend SPR_BLEND_ADD is stored as KEY_DIR_2, which
	/// req_flush sorts as translucent.
	/// </summary>
	private void fillTriangle( float x0, float y0, float x1, float y1, float x2, float y2, int flg,    Color col0, Color col1, Color col2 ) {

		if( flg == Glb.Def.SPR_BLEND_ADD )	{ flg = KEY_DIR_2; }

		this.set_vert( this.req_vert[ this.req_cnt ], x0, y0, x1, y1, x2, y2, 0, 0 );

		this.req_col[ this.req_cnt ][0] = col0;
		this.req_col[ this.req_cnt ][1] = col1;
		this.req_col[ this.req_cnt ][2] = col2;
		this.req_vcnt[ this.req_cnt ] = 3;

		this.req_flg[ this.req_cnt ] = flg|0;
		this.req_cnt++;
		this.float_req_cnt += 0.1f;
	}

	private void drawTriangle( float x0, float y0, float x1, float y1, float x2, float y2, int flg,    Color col ) {

		if( flg == Glb.Def.SPR_BLEND_ADD )	{ flg = KEY_DIR_2; }

		this.drawLine( x0, y0, x1, y1, col, 1, flg );		//	１ピクセル幅を補正して描画するようにしておく
		this.drawLine( x1, y1, x2, y2, col, 1, flg );
		this.drawLine( x0, y0, x2, y2, col, 1, flg );
	}

	//1ピクセル線近似
	//線を0.5pixel単位にしないと線幅は補正できない
	//歪曲はできない

	private void drawLine( float x0, float y0, float x1, float y1, Color col, float h, int flg  ){			//フラグ追加しないとdrawLineで事前に用意したマテリアルが使えない
		// Draws a line as a quad h thick: it builds a horizontal quad from x0, y0 and turns it
		// toward x1, y1.
		double	roll;
		int		i;
		float	w;

		// 描画側から見て左回転を正とする為、ここで回転方向を計算して格納する。
		y0 -= h/2 - 0.5f;
		// With h 1 the shift is 0.
		y1 -= h/2 - 0.5f;

		// 1.4 is added to the length.
		w = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.4f;


		var x2 = x0 + w;
		var y2 = y0 + h;


		// Divides by pi/180 to give degrees. Example: x0, y0 0,0 to 0,10 gives -90, and turning by
		// -90 moves a point right of the pivot toward larger y, along the line.
		roll = Math.Atan2( y0 - y1 , x1 - x0 ) / 0.017453292519943295;
		this.set_vert( this.req_vert[ this.req_cnt ], x0, y0, x2, y0, x2, y2, x0, y2 );
		if( roll != 0.0f ){
			// Pivots on the start pixel's centre at half the thickness.
			this.roll_vert( this.req_vert[ this.req_cnt ], (float)roll,  x0+0.5f, y0+h/2 );
		}

		for( i = 0;i < 4;i++ ){
			this.req_col[ this.req_cnt ][i] = col;
		}

		this.req_vcnt[ this.req_cnt ] = 4;					//drawLine

		this.req_flg[ this.req_cnt ] = flg|0;
		this.req_cnt++;
		this.float_req_cnt += 0.1f;
	}

	private void drawLine( float x0, float y0, float x1, float y1, Color col ){
		this.drawLine( x0, y0, x1, y1, col, 1, 0 );
	}

	/// <summary>
	/// Clamps the clip rectangle to the screen, whose left and top edges are at -screen_ofx and
	/// -screen_ofy. Example: x -20 with screen_ofx 0 gives x 0 and sx reduced by 20.
	/// </summary>
	private void setClip( int x, int y, int sx, int sy ){
		if( x < -this.screen_ofx ){
			sx += x - -this.screen_ofx;
			x = -this.screen_ofx;
		}
		if( y < -this.screen_ofy ){
			sy += y - -this.screen_ofy;
			y = -this.screen_ofy;
		}
		if( x + sx > this.screen_width ){
			sx = this.screen_width - x;
		}
		if( y + sy > this.screen_height ){
			sy = this.screen_height - y;
		}
		this.clip_x = x;
		this.clip_y = y;
		this.clip_w = sx;
		this.clip_h = sy;
	}

	/// <summary>
	/// Sets the clip rectangle as given, with no clamping.
	/// </summary>
	private void setClip2( int x, int y, int sx, int sy ){
		this.clip_x = x;
		this.clip_y = y;
		this.clip_w = sx;
		this.clip_h = sy;
	}

	/// <summary>
	/// Pushes and pops must pair; the stack holds ten rectangles.
	/// </summary>
	private void setClipPush(){
		this.save_clip[ this.save_clip_idx ][0] = this.clip_x;
		this.save_clip[ this.save_clip_idx ][1] = this.clip_y;
		this.save_clip[ this.save_clip_idx ][2] = this.clip_w;
		this.save_clip[ this.save_clip_idx ][3] = this.clip_h;

		++this.save_clip_idx;
	}

	private void setClipPop(){

		--this.save_clip_idx;

		// The restored rectangle goes back through setClip, so it is clamped again.
		this.setClip(this.save_clip[ this.save_clip_idx ][0], this.save_clip[ this.save_clip_idx ][1], this.save_clip[ this.save_clip_idx ][2], this.save_clip[ this.save_clip_idx ][3]);
	}

	/// <summary>
	/// Records the last camera layer used this frame in end_cam_layer: cam_layer, raised by
	/// KEY_DIR_2 + 2 while btl_cam_obj_res is set, then reduced by one when above 1.
	/// </summary>
	public void req_end(){
		int		end_layer = this.cam_layer;

		if( gameLibWork.btl_cam_obj_res != null ){
			end_layer = this.cam_layer + KEY_DIR_2 + 1 + 1;			// MAX-1
		}
		if( end_layer > 1 ){
			--end_layer;				// MAX-1に戻さないとずれる
		}
		this.end_cam_layer = end_layer;
	}

//描画色を設定する
//④描画色を、r=value0、g=value1、b=value2で設定します。
	private void setColor(int rgb){
		// Unpacks 0xRRGGBB into an opaque colour for later fills: 0xFF8000 gives 1, 128/255, 0.
		this.req_col2 = new Color( ((rgb>>16) & 0xFF)/255f,((rgb>>8) & 0xFF)/255f,((rgb>>0) & 0xFF)/255f, 1 );
	}

	private void setColor(int rgb, int a){
		this.req_col2 = new Color( ((rgb>>16) & 0xFF)/255f,((rgb>>8) & 0xFF)/255f,((rgb>>0) & 0xFF)/255f, a/255f );
	}


//**************************************************************************
//ここからは計算処理系
//
//
//**************************************************************************


//パターン情報のwidthを、パターンＮｏから取得します。
	private int ptn_getWidth(int num){
		// Numbers from 200 are patterns whose four ints in all_ptn are base x, base y, width and
		// height; lower numbers are texture slots, measured whole.
		if( num >= 200 ){
			num -= 200;
			return this.gameLibWork.all_ptn[ num*4+2 ];
		}else{
			return tex_getWidth(num);
		}
	}

//パターン情報のheightを、パターンＮｏから取得します。
	private int ptn_getHeight(int num){
		if( num >= 200 ){
			num -= 200;
			return this.gameLibWork.all_ptn[ num*4+3 ];
		}else{
			return tex_getHeight(num);
		}
	}


//パターン番号"num"のパターンを、座標（"x","y"）に拡大率、不透明度を指定して表示します。
	private void _drawImage_f( int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha ){
		int			src_no;
		float		px, py, pw, ph;

		// A pattern resolves to its texture through all_idx and all_img and takes its source
		// rectangle from all_ptn; a plain slot number draws the whole texture.
		if( num >= 200 ){
			num -= 200;
			src_no = shared_data.all_img[(int)this.gameLibWork.all_idx[num]];
			pw = this.gameLibWork.all_ptn[num*4+2];										//width
			ph = this.gameLibWork.all_ptn[num*4+3];										//height
			px = this.gameLibWork.all_ptn[num*4];										//base x
			py = this.gameLibWork.all_ptn[num*4+1];										//base y
		}else{
			src_no = num;
			pw = ptn_getWidth( num );													//width
			ph = ptn_getHeight( num );													//height
			px = 0;
			py = 0;
		}
		// rgb_alpha tints all three channels alike and alpha sets opacity.
		Color	col = new Color( rgb_alpha, rgb_alpha, rgb_alpha, alpha );

		drawImage( src_no, x, y, px, py, pw, ph, perx, pery, 0, 0, 0, col, col, col, col, 0, 0 );
	}

//拡大率、不透明度はパーセントで指定します。通常は100％
	private void _drawImage( int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha ){
		// Percent values become factors: 50 gives 0.5.
		this._drawImage_f( num, x, y, perx/100f, pery/100f, alpha/100f, rgb_alpha/100f );
	}

	private void _drawImage( int num, int x, int y, int perx, int pery ){
		this._drawImage( num, x, y, perx, pery, 100, 100 );
	}

	private void _drawImage( int num, int x, int y ){
		this._drawImage( num, x, y, 100, 100 );
	}

	//中央位置描画

	private void _drawImageCenter(int num, int x, int y){
		// Centres horizontally only; the half width uses integer division.
		x -= ptn_getWidth(num)/2;
		this._drawImage(num, x, y);
	}

	//色をセットした上での長方形の描画

	private void fillRect( int x, int y, int w, int h, int flg ){
		// Fills with the colour last set by setColor.
		this.fillRect(x, y, w, h, flg, this.req_col2, this.req_col2, this.req_col2, this.req_col2);
	}



	private void __fillRect(int x, int y, int w, int h){
		this.fillRect(x, y, w, h, 0);
	}


}
