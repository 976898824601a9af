public partial class gameSystem
{
    /// <summary>
    /// Holds a count and two pattern numbers, each stored as a short. In C#'s default unchecked
    /// context, a value outside the short range keeps only its low 16 bits.
    /// </summary>
    private class PTN_DRAW
    {
        public short cnt;
        public short[] ptn = new short[2];

        /// <summary>
        /// The arguments go in order: PTN_DRAW(3, 10, 11) gives cnt 3 and ptn {10, 11}. The ptn
        /// array always has exactly two slots, so there is no room for a third pattern.
        /// </summary>
        public PTN_DRAW(int _cnt, int ptn1, int ptn2)
        {
            this.cnt = (short)_cnt;
            this.ptn[0] = (short)ptn1;
            this.ptn[1] = (short)ptn2;
        }
    }

    /// <summary>
    /// Pattern control state built around a PTN_DRAW table: num, img, ptn_idx and ptn_cnt sit
    /// beside a fixed six-entry cut array. The constructor sets nothing, so tbl is null until a
    /// caller assigns it.
    /// </summary>
    private class GCHR_PTN_CTRL
    {
        public GCHR_PTN_CTRL()
        {
        }

        /// <summary>
        /// Null after construction; code that indexes tbl needs an assigned table first, or it
        /// throws NullReferenceException.
        /// </summary>
        public gameSystem.PTN_DRAW[] tbl;
        /// <summary>
        /// Always six entries, zero-filled until written.
        /// </summary>
        public short[] cut = new short[6];
        public short num;
        public short img;
        public short ptn_idx;
        public short ptn_cnt;
    }

    /// <summary>
    /// One data row: type and init values plus position, size and pattern type. typ and ini are
    /// narrowed to sbyte (-128..127) and the rest to short, so larger int arguments wrap in an
    /// unchecked context.
    /// </summary>
    private class COBWEB_DAT
    {
        public COBWEB_DAT(int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp)
        {
            this.typ = (sbyte)_typ;
            this.ini = (sbyte)_ini;
            this.posX = (short)_posX;
            this.posY = (short)_posY;
            this.sizX = (short)_sizX;
            this.sizY = (short)_sizY;
            this.ptntyp = (short)_ptntyp;
        }

        public sbyte typ;
        public sbyte ini;
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short ptntyp;
    }

    /// <summary>
    /// Pairs an array of COBWEB_DAT rows with a map number. The array reference is stored as
    /// passed, not copied, so later changes to the caller's array show up through adr.
    /// </summary>
    private class COBWEB_TBL
    {
        public COBWEB_TBL(gameSystem.COBWEB_DAT[] _adr, int _mapNum)
        {
            this.adr = _adr;
            this.mapNum = (short)_mapNum;
        }

        public gameSystem.COBWEB_DAT[] adr;
        public short mapNum;
    }

    /// <summary>
    /// Per-instance timing and pattern state; every field starts at zero.
    /// </summary>
    private class COBWEB_TCB
    {
        public COBWEB_TCB()
        {
        }

        public sbyte act;
        public sbyte ptn;
        public sbyte ptn_mem;
        public sbyte par;
        public short timer;
    }

    /// <summary>
    /// Repeats the COBWEB_DAT fields (typ, ini, ptntyp, position, size) and adds mapX/mapY,
    /// cntX/cntY and a tcb array. Nothing is set here, so every number starts at zero and tcb
    /// starts null.
    /// </summary>
    private class COBWEB_CTRL
    {
        public COBWEB_CTRL()
        {
        }

        /// <summary>
        /// Null until assigned; each element must also be created before use, because a new array
        /// of a class type holds only nulls.
        /// </summary>
        public gameSystem.COBWEB_TCB[] tcb;
        public sbyte typ;
        public sbyte ini;
        public short ptntyp;
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short mapX;
        public short mapY;
        public short cntX;
        public short cntY;
    }

    /// <summary>
    /// Two title strings and eight item/rate pairs kept in parallel arrays: item[i] goes with
    /// rnd[i].
    /// </summary>
    public class SetumeiWinTbl
    {
        public string[] title = new string[2];
        public int[] item = new int[8];
        public int[] rnd = new int[8];

        /// <summary>
        /// Leaves both titles null and every item and rnd entry at zero. CloneWinTbl starts from
        /// this form and then overwrites all of them.
        /// </summary>
        public SetumeiWinTbl()
        {
        }

        // Item and rate pairs as the 18-argument form takes them, with no titles; the closing -1, 0
        // pair only ends the row.
        public SetumeiWinTbl(int[] tbl) : this(string.Empty, string.Empty, tbl[0], tbl[1], tbl[2], tbl[3],
            tbl[4], tbl[5], tbl[6], tbl[7], tbl[8], tbl[9], tbl[10], tbl[11], tbl[12], tbl[13], tbl[14], tbl[15])
        {
        }

        /// <summary>
        /// Arguments alternate item, then rate. Passing (…, 5, 30, 7, 70, …) after the titles gives
        /// item[0]=5, rnd[0]=30, item[1]=7, rnd[1]=70.
        /// </summary>
        public SetumeiWinTbl(string title0, string title1, int item0,
            int rnd0, int item1, int rnd1, int item2, int rnd2, int item3, int rnd3, int item4,
            int rnd4, int item5, int rnd5, int item6, int rnd6, int item7, int rnd7)
        {
            this.title[0] = title0;
            this.title[1] = title1;
            this.item[0] = item0;
            this.item[1] = item1;
            this.item[2] = item2;
            this.item[3] = item3;
            this.item[4] = item4;
            this.item[5] = item5;
            this.item[6] = item6;
            this.item[7] = item7;
            this.rnd[0] = rnd0;
            this.rnd[1] = rnd1;
            this.rnd[2] = rnd2;
            this.rnd[3] = rnd3;
            this.rnd[4] = rnd4;
            this.rnd[5] = rnd5;
            this.rnd[6] = rnd6;
            this.rnd[7] = rnd7;
        }

        /// <summary>
        /// Builds a new instance and copies each element into its fresh arrays. Writing to the
        /// clone's item or rnd later leaves the source unchanged; the title strings are shared
        /// references, and strings are immutable.
        /// </summary>
        public SetumeiWinTbl CloneWinTbl()
        {
            gameSystem.SetumeiWinTbl winClone = new gameSystem.SetumeiWinTbl();

            winClone.title[0] = this.title[0];
            winClone.title[1] = this.title[1];
            winClone.item[0] = this.item[0];
            winClone.item[1] = this.item[1];
            winClone.item[2] = this.item[2];
            winClone.item[3] = this.item[3];
            winClone.item[4] = this.item[4];
            winClone.item[5] = this.item[5];
            winClone.item[5] = this.item[5];
            winClone.item[5] = this.item[5];
            winClone.item[6] = this.item[6];
            winClone.item[7] = this.item[7];
            winClone.rnd[0] = this.rnd[0];
            winClone.rnd[1] = this.rnd[1];
            winClone.rnd[2] = this.rnd[2];
            winClone.rnd[3] = this.rnd[3];
            winClone.rnd[4] = this.rnd[4];
            winClone.rnd[5] = this.rnd[5];
            winClone.rnd[5] = this.rnd[5];
            winClone.rnd[5] = this.rnd[5];
            winClone.rnd[6] = this.rnd[6];
            winClone.rnd[7] = this.rnd[7];
            return winClone;
        }
    }


    /// <summary>
    /// Placement and text-layout values for one window, filled in by set from a short int parameter
    /// array. clear sets num to -1, which is also the num that set produces when it is given no
    /// parameters.
    /// </summary>
    public class SetumeiWinCtrl
    {
        public int type;
        public int num;
        public int pos;
        public int x;
        public int y;
        public int w;
        public int h;

        public int tofy;
        public int tady;
        public int iofy;
        public int iady;

        public int fsize;
        public int fcol;
        public int tcol;

        private int[] SetumeiWinPosXTbl = new int[]{
            0,
            598
        };

        public SetumeiWinCtrl()
        {
        }

        /// <summary>
        /// Only num is reset here, through clear; position, size and colour fields keep whatever
        /// the last set stored.
        /// </summary>
        public void init()
        {
            this.clear();
        }

        public void clear()
        {
            this.num = -1;
        }

        /// <summary>
        /// Reads up to six leading entries of para, in this order: num, pos, y, w, h, type. cnt
        /// says how many are valid, and entries past cnt are never read, so para needs at least
        /// min(cnt, 6) elements. Any value not supplied keeps its default (y 88, w 362, h 392, type
        /// 0). The text offsets, font size and both colours are never taken from para.
        /// </summary>
        public void set(int[] para, int cnt, int ofx)
        {
            int x, y, w, h;
            int tofy, tady, iofy, iady, fsize, fcol, tcol, type;
            int num = -1;
            // pos is reset before para is read, so with cnt below 2 it stays -1. That case then
            // falls through the selection below to x = -1.
            this.pos = -1;
            x = 0;
            y = 88;
            w = 362;
            h = 392;
            type = 0;
            tofy = 14;
            tady = 22;
            iofy = 92;
            iady = 22;
            fsize = 18;
            fcol = 0xffffff;
            tcol = 0x00ffff;

            if (cnt > 0) num = para[0];
            if (cnt > 1) this.pos = para[1];
            if (cnt > 2) y = para[2];
            if (cnt > 3) w = para[3];
            if (cnt > 4) h = para[4];
            if (cnt > 5) type = para[5];

            // Two pos values are special and depend on ofx. With pos 10000 and ofx 20, x is -20;
            // with pos 10001 and ofx 20, x is 618 (598 + 20). Any other pos, such as 150, is used
            // directly as x.
            if (pos == 10000)
                x = -ofx;
            else if (pos == 10001)
                x = 598 + ofx;
            else
                x = this.pos;

            this.type = type;
            this.num = num;
            this.pos = this.pos;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
            this.tofy = tofy;
            this.tady = tady;
            this.iofy = iofy;
            this.iady = iady;
            this.fsize = fsize;
            this.fcol = fcol;
            this.tcol = tcol;
        }
    }

    /// <summary>
    /// An item range with two picture numbers and a colour index. The three- and four-argument
    /// constructors default itemEd to 0 and colIdx to -1. The parameterless constructor leaves
    /// colIdx at 0 instead.
    /// </summary>
    private class ItemTbxPicChangeTbl
    {
        public int picCl;
        public int picOp;
        public int itemSt;
        public int itemEd;
        public int colIdx;

        public ItemTbxPicChangeTbl()
        {
        }

        public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt)
        {
            this.picCl = picCl;
            this.picOp = picOp;
            this.itemSt = itemSt;
            this.itemEd = 0;
            this.colIdx = -1;
        }


        public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt, int itemEd)
        {
            this.picCl = picCl;
            this.picOp = picOp;
            this.itemSt = itemSt;
            this.itemEd = itemEd;
            this.colIdx = -1;
        }

        public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt, int itemEd, int colIdx)
        {
            this.picCl = picCl;
            this.picOp = picOp;
            this.itemSt = itemSt;
            this.itemEd = itemEd;
            this.colIdx = colIdx;
        }
    }

    /// <summary>
    /// A command string with two int values. The (int) casts below do not change the values, since
    /// idx and dat are already int.
    /// </summary>
    public class MessageGameWaitPara
    {
        public string cmd;
        public int idx;
        public int dat;

        public MessageGameWaitPara(string cmd, int idx, int dat)
        {
            this.cmd = cmd;
            this.idx = (int)idx;
            this.dat = (int)dat;
        }
    }

    /// <summary>
    /// A class, not a struct: assigning a Pos2Int shares one object rather than copying it.
    /// ImgCtrl.Req relies on this, because it stores the same instance in both pos and posDst.
    /// </summary>
    private class Pos2Int
    {
        public int x;
        public int y;

        public Pos2Int()
        {
            this.x = 0;
            this.y = 0;
        }

        public Pos2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// A rectangle with integer x, y, width and height; every field is zero unless the
    /// four-argument form is used.
    /// </summary>
    private class RectInt
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public RectInt()
        {
            this.x = 0;
            this.y = 0;
            this.width = 0;
            this.height = 0;
        }

        public RectInt(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>
    /// Drives one GameObject with a GUITexture. Req sets target values and either applies them at
    /// once or starts iTween tweens. MoveCalc copies the object's live position, scale and colour
    /// back into pos, sca, color, alp and rgb, and Exit destroys the object. Fields ending in Dst
    /// keep the last requested target, while the fields without the suffix track what the object
    /// currently shows.
    /// </summary>
    private class ImgCtrl
    {
        public ImgCtrl()
        {
            this.act = false;

            this.name = string.Empty;
            this.pos = new gameSystem.Pos2Int(0, 0);
            this.sca = new gameSystem.Pos2Int(0, 0);
            // alp uses a 0..100 scale, rgb -1 has every colour byte set, and color starts opaque
            // white.
            this.alp = 100;
            this.rgb = -1;
            this.color = new UnityEngine.Color(1f, 1f, 1f, 1f);

            this.posDst = new gameSystem.Pos2Int(0, 0);
            this.scaDst = new gameSystem.Pos2Int(0, 0);
            this.alpDst = 100;
            this.rgbDst = -1;

            this.time = 0f;
            this.easeType = "easeOutExpo";

            this.gobj = null;
        }

        public bool act;
        public string name;
        public gameSystem.Pos2Int pos;
        public gameSystem.Pos2Int sca;
        public int alp;
        public int rgb;
        public UnityEngine.Color color;

        public gameSystem.Pos2Int posDst;
        public gameSystem.Pos2Int scaDst;
        public int alpDst;
        public int rgbDst;

        public float time;
        public string easeType;

        public UnityEngine.GameObject gobj;

        public void Req(string name, gameSystem.Pos2Int pos, gameSystem.Pos2Int sca, int alp, int rgb, float time, string easeType)
        {
            // Unpacks rgb as 0xRRGGBB into 0..1 channels and turns alp from percent into alpha.
            // For rgb 0xFF8000 and alp 50 this gives (1, 128/255 ≈ 0.502, 0, 0.5). For rgb -1,
            // each channel is 0xff, which is white.
            var _r = ((float)((rgb >> 16) & 0xff)) / 255f;
            var _g = ((float)((rgb >> 8) & 0xff)) / 255f;
            var _b = ((float)(rgb & 0xff)) / 255f;
            var _a = ((float)alp) / 100f;
            var col = new UnityEngine.Color(_r, _g, _b, _a);

            // A null scale becomes 100 by 100; this replacement is what posDst, scaDst and the
            // object receive.
            if (sca == null)
                sca = new gameSystem.Pos2Int(100, 100);

            this.act = true;
            this.name = name;
            // With no duration, the current values jump to the target at once. Otherwise they stay
            // as they were until MoveCalc reads them back from the object as it tweens. When time
            // is 0 or less, pos and posDst end up as the same object as the caller's argument.
            // Later MoveCalc writes to pos.x then also change posDst and the caller's Pos2Int.
            if (time <= 0f)
            {
                this.pos = pos;
                this.sca = sca;
                this.alp = alp;
                this.rgb = rgb;
                this.color = col;
            }

            this.posDst = pos;
            this.scaDst = sca;
            this.alpDst = alp;
            this.rgbDst = rgb;

            this.time = time;
            this.easeType = easeType;

            // Only an existing object can be tweened. On a first request the object is created and
            // placed at the target at once, whatever time is; the stored time and easeType affect
            // later requests only.
            if (this.gobj != null)
            {
                if (time > 0f)
                {
                    // Each iTween call receives a Hash of property/value pairs and runs for time
                    // seconds with the requested ease. Position, scale and colour are tweened
                    // separately but share the same duration and ease.
                    iTween.MoveTo(this.gobj, iTween.Hash("x", pos.x, "y", pos.y, "easetype", easeType, "time", time));
                    iTween.ScaleTo(this.gobj, iTween.Hash("x", sca.x, "y", sca.y, "easetype", easeType, "time", time));
                    iTween.ColorTo(this.gobj, iTween.Hash("color", col, "easetype", easeType, "time", time));
                }
                else
                {
                    // The snap path sets z to 0 for both position and scale, the same as the
                    // creation path below.
                    this.gobj.transform.position = new UnityEngine.Vector3(pos.x, pos.y, 0f);
                    this.gobj.transform.localScale = new UnityEngine.Vector3(sca.x, sca.y, 0f);
                    gobj.GetComponent<UnityEngine.GUITexture>().color = col;
                }
            }
            else
            {
                this.gobj = new UnityEngine.GameObject();
                this.gobj.AddComponent<UnityEngine.GUITexture>();
                this.gobj.transform.position = new UnityEngine.Vector3(pos.x, pos.y, 0f);
                this.gobj.transform.localScale = new UnityEngine.Vector3(sca.x, sca.y, 0f);
                gobj.GetComponent<UnityEngine.GUITexture>().color = col;
            }

            // The name is reapplied on every call, so the GameObject's name always follows the
            // latest name passed to Req.
            this.gobj.name = "ImgCtrl_" + this.name;
        }

        /// <summary>
        /// Packs color as 0xAARRGGBB, truncating each channel times 255. With alpha in the top
        /// byte, the int is negative once alpha is 128/255 or more. For example, (1, 0.5, 0, 1)
        /// gives g = 127 (127.5 truncated) and a result of 0xFFFF7F00.
        /// </summary>
        public int GetRGBA()
        {
            return (((int)(this.color.b * 255f)) & 0xff) + ((((int)(this.color.g * 255f)) & 0xff) << 8) + ((((int)(this.color.r * 255f)) & 0xff) << 16) + ((((int)(this.color.a * 255f)) & 0xff) << 24);
        }

        public int GetRGB()
        {
            // Same packing as GetRGBA, but bits 24..31 are forced to 0xff, so the result is always
            // negative. A colour set from rgb 0xFFFFFF therefore comes back from MoveCalc as rgb
            // -1 (0xFFFFFFFF).
            return ((((int)(this.color.b * 255f)) & 0xff) + ((((int)(this.color.g * 255f)) & 0xff) << 8) + ((((int)(this.color.r * 255f)) & 0xff) << 16) + unchecked((int)0xff000000));
        }

        public int GetAlpha()
        {
            // Alpha 0..1 becomes a truncated percentage: 0.5 gives 50, 0.999 gives 99.
            return (int)(this.color.a * 100f);
        }

        /// <summary>
        /// Call this after tweens have advanced so the int fields reflect the object; float
        /// positions and scales are truncated toward zero. Before the first Req, gobj is null and
        /// nothing changes.
        /// </summary>
        public void MoveCalc()
        {
            if (this.gobj != null)
            {
                this.pos.x = (int)(this.gobj.transform.position.x);
                this.pos.y = (int)(this.gobj.transform.position.y);
                this.sca.x = (int)(this.gobj.transform.localScale.x);
                this.sca.y = (int)(this.gobj.transform.localScale.y);
                this.color = gobj.GetComponent<UnityEngine.GUITexture>().color;
                this.alp = GetAlpha();
                this.rgb = GetRGB();
            }
        }

        /// <summary>
        /// Nulling gobj after Destroy makes the next Req build a fresh object instead of touching
        /// the destroyed one.
        /// </summary>
        public void Exit()
        {
            if (this.gobj != null)
            {
                UnityEngine.Object.Destroy(this.gobj);
                this.gobj = null;
            }
        }
    }

    /// <summary>
    /// The chosen constructor sets type. 0 is the parameterless default, 1 carries position, scale,
    /// alpha and rgb only, 2 is a pattern with a key, 3 is text, and 4 is a frame whose width and
    /// height sit in scax and scay. The int-only forms are told apart by arity: six ints give type
    /// 1, eight give type 2 and seven give type 4.
    /// </summary>
    private class LayoutItem
    {
        public LayoutItem()
        {
            this.type = 0;
            this.ptn = 0;
            this.str = string.Empty;
            this.x = 0;
            this.y = 0;
            this.scax = 100;
            this.scay = 100;
            this.alp = 100;
            this.rgb = 100;
            this.fsize = 0;
            this.col = 0;
            this.dtype = 0;
            this.cols = 0;
            this.key = 0;
        }

        public LayoutItem(int x, int y, int scax, int scay, int alp, int rgb)
        {
            this.type = 1;
            this.ptn = 0;
            this.str = string.Empty;
            this.x = x;
            this.y = y;
            this.scax = scax;
            this.scay = scay;
            this.alp = alp;
            this.rgb = rgb;
            this.fsize = 0;
            this.col = 0;
            this.dtype = 0;
            this.cols = 0;
            this.key = 0;
        }

        public LayoutItem(int ptn, int x, int y, int scax, int scay, int alp, int rgb, int key)
        {
            this.type = 2;
            this.ptn = ptn;
            this.str = string.Empty;
            this.x = x;
            this.y = y;
            this.scax = scax;
            this.scay = scay;
            this.alp = alp;
            this.rgb = rgb;
            this.fsize = 0;
            this.col = 0;
            this.dtype = 0;
            this.cols = 0;
            this.key = key;
            // スプライトの文字枠表示
            if (ptn < 0)
            {
                this.type = 4;
                this.ptn = 16;
                this.col = 0;
                this.cols = 0;
            }
        }

        /// <summary>
        /// Text items take fsize, col, cols and dtype from the caller. Scale and alpha stay at 100,
        /// the same fixed values as the parameterless default.
        /// </summary>
        public LayoutItem(string str, int x, int y, int fsize, int col, int cols, int dtype)
        {
            this.type = 3;
            this.ptn = 0;
            this.str = str;
            this.x = x;
            this.y = y;
            this.scax = 100;
            this.scay = 100;
            this.alp = 100;
            this.rgb = 100;
            this.fsize = fsize;
            this.col = col;
            this.dtype = dtype;
            this.cols = cols;
            this.key = 0;
        }

        /// <summary>
        /// Width and height are stored in scax and scay, and alp is fixed at 100. This is the only
        /// constructor that gives ptn a value without checking its sign.
        /// </summary>
        public LayoutItem(int w_ptn, int x, int y, int w, int h, int rgb, int key)
        {
            this.type = 4;
            this.ptn = w_ptn;
            this.str = string.Empty;
            this.x = x;
            this.y = y;
            this.scax = w;
            this.scay = h;
            this.alp = 100;
            this.rgb = rgb;
            this.fsize = 0;
            this.col = 0;
            this.dtype = 0;
            this.cols = 0;
            this.key = key;
        }

        public int type;
        public int ptn;
        public string str;
        public int x;
        public int y;
        public int scax;
        public int scay;
        public int alp;
        public int rgb;
        public int fsize;
        public int col;
        public int dtype;
        public int cols;
        public int key;

    }

    /// <summary>
    /// A fading mark with a fixed lifetime. Live instances are kept in the shared static _list,
    /// which the constructor does not add to; callers add to it themselves. time and alpha both
    /// start at 60 and fall by one on each Run, so after 60 calls both are 0. The 61st call sets
    /// endFlag, and Remove then drops the entry. count goes up once per construction; Remove and
    /// Clear leave it unchanged.
    /// </summary>
    public class FootPrint
    {
        public static System.Collections.Generic.List<gameSystem.FootPrint> _list = new System.Collections.Generic.List<gameSystem.FootPrint>();

        public FootPrint(int image, int x, int y)
        {
            this.image = image;
            this.x = x;
            this.y = y;
            this.time = 60;
            this.alpha = 60;
            this.endFlag = false;
            gameSystem.FootPrint.count++;
        }

        /// <summary>
        /// Once time reaches 0, each further call only sets endFlag again; alpha never goes below 0
        /// through Run.
        /// </summary>
        public void Run()
        {
            if (this.time <= 0)
            {
                this.endFlag = true;
                return;
            }
            this.time--;
            this.alpha--;
        }

        public static void Remove()
        {
            // Walking from the end keeps RemoveAt from shifting entries that have not been checked
            // yet. A forward loop would skip the element right after each removal.
            for (int i = gameSystem.FootPrint._list.Count - 1; i >= 0; i--)
            {
                if (gameSystem.FootPrint._list[i].endFlag)
                {
                    gameSystem.FootPrint._list.RemoveAt(i);
                }
            }
        }

        public static void Clear()
        {
            // Removes every entry from the end, so the list ends empty with the same result as
            // emptying it in one step.
            for (int i = gameSystem.FootPrint._list.Count - 1; i >= 0; i--)
            {
                gameSystem.FootPrint._list.RemoveAt(i);
            }
        }

        public int x;
        public int y;
        public int image;
        public int alpha;
        public bool endFlag;
        private int time;
        public static int count;
        public static bool cnt;
    }

    /// <summary>
    /// A label plus an int array of values, with value_cnt saying how many entries are in use.
    /// </summary>
    public class VersionData
    {
        public VersionData()
        {
            this.clear();
        }

        /// <summary>
        /// Resets label and value_cnt only; old numbers stay in value but fall outside the counted
        /// range.
        /// </summary>
        public void clear()
        {
            this.label = string.Empty;
            this.value_cnt = 0;
        }

        public string label;
        public int value_cnt;
        // as many as ver_text_chk parses on one line
        public int[] value = new int[USER_KEY_BUTTON_MAX];
    }

    /// <summary>
    /// One shared bag of sound, key, menu, font, drawing and effect state. Every array has a fixed
    /// length set here: 256 images, 200 entries in each efe_buff_data_* array, 436 texture centres,
    /// 35 one-draw effect indices, 18 fonts and 11 key offsets. Numbers start at zero.
    /// </summary>
    private class SHARED_DATA
    {
        public int[] all_img = new int[256];
        public long menuKeyChk;
        public long analog_key_dir_flg;
        public long analog_key_dir_flg_old;
        public float sound_main_vol;
        public int sound_init_flg;
        public int se_not_req;
        public int sound_all_stop_flg;
        public int _soundFlg;
        public int bgm_no;
        public int bgm_wait;
        public int offwidth;
        public int offheight;
        public int err_code;
        public int enable_vol;
        public int dialog_put_flg;
        public int crack_flg;
        public int spc_record_flg;
        public int touch_sensor_flg;
        public int sys_key_req_wait;
        /// <summary>
        /// Four entries each, zero-filled; GameWork keeps the same names as single ints.
        /// </summary>
        public int[] analog_gage_x_w = new int[4];
        public int[] analog_gage_y_w = new int[4];
        public int analog_gage_y;
        public int analog_key_dir_idx_old;
        public int spr_req_cnt;
        public int frate_high;
        public int system_nor_font;
        public int system_small_font;
        public int system_font;
        public int sys_window_flg;
        public int syswindow_key_on_wait;
        public int chr_key_icon_flg;
        public int key_spr_not_draw;
        public int not_chg_bgm;
        public int menu_select_flg;
        public int StringEdgeFlg;
        public int texture_spr_zoom;
        public int main_menu_flg;
        public int menu_str_num;
        public int menu_spr_start_no;
        /// <summary>
        /// A fixed 4 by 4 grid, indexed [row, column].
        /// </summary>
        public short[,] menu_spr_ptn = new short[4, 4];
        public int sys_spc_col_flg;
        public int sys_2d_ofs_x;
        public int sys_2d_ofs_y;
        public short menu_ply_idx;
        public int fill_tex_no;
        public int map_write_texture;
        public int old_color_r;
        public int old_color_g;
        public int old_color_b;
        public int old_color_a;
        public int now_col;
        public int draw_string_add_x;
        public int code_string_add_x_w;
        public int sys_flag_3gs;
        public int dl_file_per;
        public int dl_file_mode;
        public int chg_bgm;
        public int scr_bgm_stop;
        public int menu_one_select;
        public int _cur_sel_wait;
        public int _selNum;
        public int _cur_next;
        public int _cur;
        public int not_sel_cnt;
        public int key_off_stop_cnt;
        public int menu_timer;
        /// <summary>
        /// The array has 11 slots, but each starts null; a KeyOfs must be created before its ofsX
        /// or ofsY is read.
        /// </summary>
        public gameSystem.KeyOfs[] key_disp_ofs = new gameSystem.KeyOfs[11];
        public int key_deg;
        public sbyte alpha_mode;
        public short cut_cen_idx;
        public int efe_pri;
        public short[] one_draw_efe_idx = new short[35];
        public int eve_skip_adr;
        public short efe_req_idx_start;
        public sbyte back_shake;
        public sbyte precious_menu_flg;
        public sbyte result_menu_flg;
        public sbyte pause_flg;
        public sbyte scr_bgm_set_flg;
        public sbyte system_key_wait;
        public bool gamIniFlg;
        public short draw_counter;
        public sbyte sprite_hanten_flg;
        public sbyte effect_data_num;
        public short[] efe_tex_center = new short[436];
        /// <summary>
        /// The five efe_buff_data_* arrays each have 200 entries and are read by the same index.
        /// </summary>
        public short[] efe_buff_data_efe_no = new short[200];
        public short[] efe_buff_data_x = new short[200];
        public short[] efe_buff_data_y = new short[200];
        public short[] efe_buff_data_z = new short[200];
        public sbyte now_effect_draw_flg;
        public sbyte efe_chr_draw_flg;
        public int kyu_timer;
        public short[] efe_buff_data_flg = new short[200];
        public int[] sys_tex_font = new int[18];
        public int btl_scr_ofs_x;
        public int btl_scr_ofs_x_sub;
        public int btl_scr_ofs_spd;
        public sbyte wait_ofs;
        public sbyte draw_3d_flg;
        public sbyte effect_req_cnt;
    }

    /// <summary>
    /// An x and y offset pair as shorts, both zero until set.
    /// </summary>
    private class KeyOfs
    {
        public short ofsX;
        public short ofsY;
    }

    /// <summary>
    /// Position, size, offset, hit, limit and area values, each narrowed to short. The rendou array
    /// is kept as the same reference the caller passed.
    /// </summary>
    private class KeyPos
    {
        public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou)
        {
            this.posX = (short)posX;
            this.posY = (short)posY;
            this.sizX = (short)sizX;
            this.sizY = (short)sizY;
            this.ofsX = (short)ofsX;
            this.ofsY = (short)ofsY;
            this.hitX = (short)hitX;
            this.hitY = (short)hitY;
            this.minX = (short)minX;
            this.minY = (short)minY;
            this.maxX = (short)maxX;
            this.maxY = (short)maxY;
            this.areaL = (short)areaL;
            this.areaR = (short)areaR;
            this.areaU = (short)areaU;
            this.areaD = (short)areaD;
            this.rendou = rendou;
        }

        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short ofsX;
        public short ofsY;
        public short hitX;
        public short hitY;
        public short minX;
        public short minY;
        public short maxX;
        public short maxY;
        public short areaL;
        public short areaR;
        public short areaU;
        public short areaD;
        public short[] rendou;
    }

    /// <summary>
    /// Until a caller fills it in, every number is zero, str is null and col is all-zero, which is
    /// transparent black.
    /// </summary>
    private class FontStrReqPos
    {
        public FontStrReqPos()
        {
        }

        public float x;
        public float y;
        public float r;
        public float b;
        public UnityEngine.Color col;
        public int flg;
        public string str;
        public int cx;
        public int cy;
        public int cw;
        public int ch;
        public int font_idx;
    }

    /// <summary>
    /// Three float components start at 0 and init_wait at 0.
    /// </summary>
    public class KATAMUKI
    {
        public KATAMUKI()
        {
            this.x = this.y = this.z = 0f;
            this.init_wait = 0;
        }

        public float x;
        public float y;
        public float z;
        public int init_wait;
    }

    /// <summary>
    /// Key and analog input state for the game. The constructor zeroes the analog fields
    /// explicitly; all other fields keep their defaults, so msg is null and every key field is 0.
    /// </summary>
    public class GameWork
    {
        public GameWork()
        {
            analog_key_dir_flg = 0;
            analog_key_dir_flg_old = 0;
            analog_key_dir_idx = 0;
            analog_key_dir_idx_old = 0;
            // The chained assignment evaluates right to left, giving all four gauge fields the
            // value 0.
            analog_gage_x = analog_gage_y = analog_gage_x_w = analog_gage_y_w = 0;
        }

        public long analog_key_dir_flg;
        public long analog_key_dir_flg_old;
        public int analog_key_dir_idx;
        public int analog_key_dir_idx_old;
        public int key_deg;
        public int key_dis;
        public int analog_gage_x;
        public int analog_gage_y;
        public int analog_gage_x_w;
        public int analog_gage_y_w;
        public string msg;
        public long key_buff;
        public long key;
        public long key_trg;
        public long key_cnter;
        public long key_cnt;
        public int gameMode;
        public long up_key;
    }

    /// <summary>
    /// Every field starts at its default: zero numbers and a null ani_name. Nothing here checks
    /// obj_idx or ani_name.
    /// </summary>
    public class ObjAniReq
    {
        public int obj_idx;
        public int mode;
        public int wait;
        public float fade_time;
        public string ani_name;
    }
}
