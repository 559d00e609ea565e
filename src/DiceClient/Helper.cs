// The game's own helper functions (missing from the first commit): byte marshalling for the
// protocol structs, server time, NGUI text markup and colours, layer/transform/panel helpers,
// camera conversions, the "new card" marks and a few table and string helpers. Each member is
// written from what its callers in src/ expect.
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace DiceClient
{
    public static class Helper
    {
        #region Marshalling

        /// <summary>
        /// Copies a marshalled struct (or formatted class) into a new byte array, laid out as
        /// Marshal.SizeOf gives it (Pack = 1 structs have no padding).
        /// </summary>
        public static byte[] StructureToPtr(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
                Marshal.DestroyStructure(ptr, obj.GetType());
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }

        /// <summary>
        /// Builds T from the bytes at the start of data. Data shorter than the struct is padded
        /// with zeros (the user-info struct is read with the length the server states); extra
        /// bytes are ignored.
        /// </summary>
        public static T PtrToStructure<T>(byte[] data)
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] buffer = new byte[size];
            if (data != null)
            {
                Buffer.BlockCopy(data, 0, buffer, 0, Math.Min(size, data.Length));
            }

            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(buffer, 0, ptr, size);
                return Marshal.PtrToStructure<T>(ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Reads Marshal.SizeOf(T) bytes from the reader and marshals them into T.
        /// </summary>
        public static T ReadStruct<T>(BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes(Marshal.SizeOf(typeof(T)));
            return PtrToStructure<T>(bytes);
        }

        /// <summary>
        /// Reads a little-endian UInt16 (error codes and counts).
        /// </summary>
        public static ushort ReadUShort(BinaryReader reader)
        {
            return reader.ReadUInt16();
        }

        /// <summary>
        /// Writes a primitive value in little-endian order into dest at offset; it takes
        /// Marshal.SizeOf(value) bytes, as the hand-built diamond purchase request expects.
        /// </summary>
        public static void BytesCopy<T>(T value, byte[] dest, int offset) where T : unmanaged
        {
            MemoryMarshal.Write(dest.AsSpan(offset), in value);
        }

        /// <summary>
        /// Joins byte arrays in order into a new array.
        /// </summary>
        public static byte[] Concat(params byte[][] arrays)
        {
            int length = 0;
            for (int i = 0; i < arrays.Length; ++i)
            {
                length += arrays[i].Length;
            }

            byte[] result = new byte[length];
            int offset = 0;
            for (int i = 0; i < arrays.Length; ++i)
            {
                Buffer.BlockCopy(arrays[i], 0, result, offset, arrays[i].Length);
                offset += arrays[i].Length;
            }
            return result;
        }

        #endregion Marshalling

        #region Time

        // Server dates are whole seconds since 1970-01-01 UTC.
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Server seconds to a UTC DateTime (callers compare it with DateTime.UtcNow and
        /// MyInfo.Now, and call ToLocalTime on it).
        /// </summary>
        public static DateTime GetDateTime(long seconds)
        {
            return Epoch.AddSeconds(seconds);
        }

        /// <summary>
        /// A DateTime to server seconds. Local times are converted to UTC first; unspecified ones
        /// are taken as UTC.
        /// </summary>
        public static int GetSecondTime(DateTime time)
        {
            if (time.Kind == DateTimeKind.Local)
            {
                time = time.ToUniversalTime();
            }
            return (int)Math.Floor((time - Epoch).TotalSeconds);
        }

        /// <summary>
        /// When the server time falls on the same (UTC) day as the game's clock, returns the
        /// seconds left until that day ends; otherwise -1 (so a negative result means "not today").
        /// </summary>
        public static int IsToday(long seconds)
        {
            DateTime now = DateTime.UtcNow;
            GameMgr gameMgr = MonoSingleton<GameMgr>.Instance;
            if (gameMgr != null && gameMgr.MyInfo != null)
            {
                now = gameMgr.MyInfo.Now;
            }

            DateTime time = GetDateTime(seconds);
            if (time.Date != now.Date)
            {
                return -1;
            }
            return (int)(now.Date.AddDays(1) - now).TotalSeconds;
        }

        /// <summary>
        /// A remaining time as "HH:MM:SS" (hours are not wrapped at 24). Negative spans show
        /// as zero.
        /// </summary>
        public static string TimeStringWithColon(TimeSpan span)
        {
            if (span < TimeSpan.Zero)
            {
                span = TimeSpan.Zero;
            }
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }

        /// <summary>
        /// A duration given in minutes (table OpenTime) as "HH:MM".
        /// </summary>
        public static string MinuteTimeStringWithColon(int minutes)
        {
            if (minutes < 0)
            {
                minutes = 0;
            }
            return string.Format("{0:D2}:{1:D2}", minutes / 60, minutes % 60);
        }

        #endregion Time

        #region Text

        public static string Bold(string text)
        {
            return "[b]" + text + "[/b]";
        }

        public static string Italic(string text)
        {
            return "[i]" + text + "[/i]";
        }

        public static string BoldItalic(string text)
        {
            return "[b][i]" + text + "[/i][/b]";
        }

        /// <summary>
        /// Wraps the label's current text in bold markup, once.
        /// </summary>
        public static void ToBold(this UILabel label)
        {
            if (label == null)
            {
                return;
            }

            string text = label.text ?? string.Empty;
            if (text.StartsWith("[b]") == false)
            {
                label.text = Bold(text);
            }
        }

        /// <summary>
        /// Applies a Unity font style as NGUI markup.
        /// </summary>
        public static string SetFontStyle(FontStyle style, string text)
        {
            switch (style)
            {
                case FontStyle.Bold:
                    return Bold(text);
                case FontStyle.Italic:
                    return Italic(text);
                case FontStyle.BoldAndItalic:
                    return BoldItalic(text);
                default:
                    return text;
            }
        }

        /// <summary>
        /// A colour from 0-255 channel values.
        /// </summary>
        public static Color GetColor(float r, float g, float b, float a)
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        /// <summary>
        /// Wraps text in NGUI colour markup: [rrggbb]text[-].
        /// </summary>
        public static string ColoredString(string text, Color32 color)
        {
            return string.Format("[{0:X2}{1:X2}{2:X2}]{3}[-]", color.r, color.g, color.b, text);
        }

        /// <summary>
        /// The red used for prices the player cannot pay and for losses.
        /// </summary>
        public static Color WarningColor
        {
            get { return GetColor(255, 88, 88, 255); }
        }

        /// <summary>
        /// The green used for gains.
        /// </summary>
        public static Color PositiveColor
        {
            get { return GetColor(166, 234, 48, 255); }
        }

        /// <summary>
        /// Outline colour of a card name by grade.
        /// </summary>
        public static Color GetGradeOutlineColor(GameData.eGrade grade)
        {
            switch (grade)
            {
                case GameData.eGrade.rare:
                    return GetColor(20, 82, 114, 255);
                case GameData.eGrade.epic:
                    return GetColor(78, 30, 120, 255);
                case GameData.eGrade.legend:
                    return GetColor(120, 66, 6, 255);
                default:
                    return GetColor(60, 60, 60, 255);
            }
        }

        /// <summary>
        /// Sort weight of a grade; callers multiply it by the card count, so a higher grade
        /// weighs ten times the one below it.
        /// </summary>
        public static int GetGradeSortValue(GameData.eGrade grade)
        {
            switch (grade)
            {
                case GameData.eGrade.rare:
                    return 10;
                case GameData.eGrade.epic:
                    return 100;
                case GameData.eGrade.legend:
                    return 1000;
                default:
                    return 1;
            }
        }

        #endregion Text

        #region Objects

        /// <summary>
        /// Sets the layer of the object and of everything under it.
        /// </summary>
        public static void ChangeLayers(GameObject go, int layer)
        {
            if (go == null)
            {
                return;
            }

            go.layer = layer;
            Transform trans = go.transform;
            for (int i = 0; i < trans.childCount; ++i)
            {
                ChangeLayers(trans.GetChild(i).gameObject, layer);
            }
        }

        /// <summary>
        /// Sets the layer of the object, and of its children when includeChildren is set.
        /// </summary>
        public static void SetLayer(this GameObject go, int layer, bool includeChildren = false)
        {
            if (go == null)
            {
                return;
            }

            if (includeChildren)
            {
                ChangeLayers(go, layer);
            }
            else
            {
                go.layer = layer;
            }
        }

        /// <summary>
        /// Resets the local position, rotation and scale.
        /// </summary>
        public static void InitialTransform(this GameObject go)
        {
            InitialTransform(go, Vector3.zero, Quaternion.identity, Vector3.one);
        }

        /// <summary>
        /// Sets the local position, rotation and scale.
        /// </summary>
        public static void InitialTransform(this GameObject go, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
        {
            if (go == null)
            {
                return;
            }

            Transform trans = go.transform;
            trans.localPosition = localPosition;
            trans.localRotation = localRotation;
            trans.localScale = localScale;
        }

        /// <summary>
        /// Moves the object under the panel (keeping its world position) so its widgets draw
        /// with that panel, e.g. to lift a widget above a dimmed screen in the tutorial.
        /// </summary>
        public static void ChangePanel(UIPanel panel, GameObject target)
        {
            if (panel == null)
            {
                return;
            }
            ChangePanel(panel, panel.transform, target);
        }

        /// <summary>
        /// Moves the object under parent (keeping its world position), parent being a transform
        /// inside the given panel, and lets its widgets find their new panel.
        /// </summary>
        public static void ChangePanel(UIPanel panel, Transform parent, GameObject target)
        {
            if (panel == null || parent == null || target == null)
            {
                return;
            }

            target.transform.SetParent(parent);

            UIWidget[] widgets = target.GetComponentsInChildren<UIWidget>(true);
            for (int i = 0; i < widgets.Length; ++i)
            {
                widgets[i].MarkAsChanged();
            }
        }

        /// <summary>
        /// Stops the animation and puts the object back at the first frame of its clip.
        /// </summary>
        public static void StopInit(Animation anim)
        {
            if (anim == null)
            {
                return;
            }

            anim.Stop();
            if (anim.clip != null)
            {
                anim.clip.SampleAnimation(anim.gameObject, 0f);
            }
        }

        #endregion Objects

        #region Cameras

        /// <summary>
        /// A point of an NGUI object (world position under the UI camera) as a world position
        /// of the given camera, at the same screen point.
        /// </summary>
        public static Vector3 Get3DPosFromNGUIObj(Camera camera, Vector3 nguiWorldPos)
        {
            Camera uiCamera = UICamera.mainCamera;
            if (camera == null || uiCamera == null)
            {
                return nguiWorldPos;
            }

            Vector3 screen = uiCamera.WorldToScreenPoint(nguiWorldPos);
            return camera.ScreenToWorldPoint(screen);
        }

        public static Vector3 Get3DPosFromNGUIObj(Camera camera, GameObject go)
        {
            if (go == null)
            {
                return Vector3.zero;
            }
            return Get3DPosFromNGUIObj(camera, go.transform.position);
        }

        /// <summary>
        /// Same with the main camera.
        /// </summary>
        public static Vector3 Get3DPosFromNGUIObj(GameObject go)
        {
            return Get3DPosFromNGUIObj(Camera.main, go);
        }

        /// <summary>
        /// A board position (seen by the main camera) as a position of the flat 2D camera, at
        /// the same screen point. The depth is dropped unless keepDepth is set.
        /// </summary>
        public static Vector3 Get2DPosFrom3DPos(Camera camera2D, Vector3 pos, bool keepDepth = false)
        {
            Camera camera3D = Camera.main;
            if (camera2D == null || camera3D == null)
            {
                return pos;
            }

            Vector3 screen = camera3D.WorldToScreenPoint(pos);
            Vector3 result = camera2D.ScreenToWorldPoint(screen);
            if (keepDepth == false)
            {
                result.z = 0f;
            }
            return result;
        }

        /// <summary>
        /// A board position (seen by the main camera) as an NGUI world position under the UI
        /// camera. The depth is dropped unless keepDepth is set.
        /// </summary>
        public static Vector3 GetUIPosFrom3DPos(Vector3 pos, bool keepDepth = false)
        {
            Camera camera3D = Camera.main;
            Camera uiCamera = UICamera.mainCamera;
            if (camera3D == null || uiCamera == null)
            {
                return pos;
            }

            Vector3 screen = camera3D.WorldToScreenPoint(pos);
            Vector3 result = uiCamera.ScreenToWorldPoint(screen);
            if (keepDepth == false)
            {
                result.z = 0f;
            }
            return result;
        }

        public static Vector3 GetNGUIPosFrom3DPos(Vector3 pos, bool keepDepth = false)
        {
            return GetUIPosFrom3DPos(pos, keepDepth);
        }

        #endregion Cameras

        #region Cards

        // One PlayerPrefs entry per user, goods type, id and slot: 1 while the item is new.
        private static string NewCardKey(GoodsType type, int id, int slot)
        {
            int uid = 0;
            GameMgr gameMgr = MonoSingleton<GameMgr>.Instance;
            if (gameMgr != null && gameMgr.MyInfo != null)
            {
                uid = gameMgr.MyInfo.UID;
            }
            return string.Format("NewCard_{0}_{1}_{2}_{3}", uid, (int)type, id, slot);
        }

        /// <summary>
        /// True while an obtained card (or a box in a slot) has not been looked at yet.
        /// </summary>
        public static bool IsNewCard(GoodsType type, int id, int slot = -1)
        {
            return PlayerPrefs.GetInt(NewCardKey(type, id, slot), 0) == 1;
        }

        public static void SetNewCard(GoodsType type, int id, int slot = -1)
        {
            PlayerPrefs.SetInt(NewCardKey(type, id, slot), 1);
            PlayerPrefs.Save();
        }

        public static void SetOldCard(GoodsType type, int id, int slot = -1)
        {
            PlayerPrefs.SetInt(NewCardKey(type, id, slot), 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// True for ids of the material table (card pieces). The currency and goods ids
        /// (11-14, 50-55) are not materials. Before the tables load, any id above the goods
        /// range counts as a material.
        /// </summary>
        public static bool IsMaterial(int id)
        {
            GameMgr gameMgr = MonoSingleton<GameMgr>.Instance;
            if (gameMgr != null && gameMgr.GameTableData != null && gameMgr.GameTableData.MaterialData != null)
            {
                return gameMgr.GameTableData.MaterialData.FindBase(id) != null;
            }
            return id > (int)GoodsType.MissionGoal;
        }

        #endregion Cards

        #region Blue VIP

        /// <summary>
        /// Badge sprite for the VIP block: year, super or plain, with the level. Invalid VIP
        /// still gets a name; callers hide the badge then.
        /// </summary>
        public static string GetBlueVipSprite(sBlueVipInfo info)
        {
            if (info.isBlueYearVip != 0)
            {
                return "bluevip_year_" + info.blueVipLevel;
            }
            if (info.isBlueSuperVip != 0)
            {
                return "bluevip_super_" + info.blueVipLevel;
            }
            return "bluevip_" + info.blueVipLevel;
        }

        public static bool IsBlueVipValide(sBlueVipInfo info)
        {
            return info.isBlueVip != 0 || info.isBlueSuperVip != 0 || info.isBlueYearVip != 0;
        }

        public static bool IsYearVip(sBlueVipInfo info)
        {
            return info.isBlueYearVip != 0;
        }

        #endregion Blue VIP

        #region Status rows

        // The four status rows share one shape: the localized name (team or card prefix), the
        // value and the table's maximum for the bar.
        private static void SetStatus(int idx, string key, int value, UIPlayerDetailStatusItem_2 item, bool isTeam)
        {
            if (item == null)
            {
                return;
            }

            string prefix = isTeam ? "name_teamstatus_" : "name_status_";
            string configKey = isTeam ? "TeamMaxStatusValue" : "MaxStatusValue";

            int maxValue = 100;
            GameMgr gameMgr = MonoSingleton<GameMgr>.Instance;
            if (gameMgr.GameTableData != null && gameMgr.GameTableData.Config != null)
            {
                ConfigTable.Status.Param param = gameMgr.GameTableData.Config.FindStatus(configKey);
                if (param != null && param.Value > 0)
                {
                    maxValue = (int)param.Value;
                }
            }

            item.SetStaturs(idx, NJGLocalization.Get(prefix + key), value, maxValue);
        }

        public static void SetStatus_DiceGaugeSpeedReduction(int idx, sTeamStatus status, UIPlayerDetailStatusItem_2 item, bool isTeam = false)
        {
            SetStatus(idx, "dicegaugespeedreduction", status.DiceGaugeSpeedReduction, item, isTeam);
        }

        public static void SetStatus_ManaChargeIncrease(int idx, sTeamStatus status, UIPlayerDetailStatusItem_2 item, bool isTeam = false)
        {
            SetStatus(idx, "manachargeincrease", status.ManaChargeIncrease, item, isTeam);
        }

        public static void SetStatus_DiceControl(int idx, sTeamStatus status, UIPlayerDetailStatusItem_2 item, bool isTeam = false)
        {
            SetStatus(idx, "dicecontrol", status.DiceControl, item, isTeam);
        }

        public static void SetStatus_GoldGetIncrease(int idx, sTeamStatus status, UIPlayerDetailStatusItem_2 item, bool isTeam = false)
        {
            SetStatus(idx, "goldgetincrease", status.GoldGetIncrease, item, isTeam);
        }

        #endregion Status rows

        #region Paths and versions

        /// <summary>
        /// Drops the extension of a file name or path ("a/b.prefab" becomes "a/b").
        /// </summary>
        public static void DeleteExt(ref string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            int dot = name.LastIndexOf('.');
            int slash = Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\'));
            if (dot > slash)
            {
                name = name.Substring(0, dot);
            }
        }

        /// <summary>
        /// The file name part of a path ("Sound/Eff/hit.wav" gives "hit.wav").
        /// </summary>
        public static string GetNameFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            int slash = Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
            return path.Substring(slash + 1);
        }

        /// <summary>
        /// True when the client version ("a.b.c") is the same as or newer than the server's,
        /// compared part by part as numbers; missing parts count as 0.
        /// </summary>
        public static bool CompareVersion(string clientVersion, string serverVersion)
        {
            string[] client = (clientVersion ?? string.Empty).Split('.');
            string[] server = (serverVersion ?? string.Empty).Split('.');
            int count = Math.Max(client.Length, server.Length);
            for (int i = 0; i < count; ++i)
            {
                int c = 0;
                int s = 0;
                if (i < client.Length)
                {
                    int.TryParse(client[i], out c);
                }
                if (i < server.Length)
                {
                    int.TryParse(server[i], out s);
                }

                if (c != s)
                {
                    return c > s;
                }
            }
            return true;
        }

        #endregion Paths and versions
    }
}
