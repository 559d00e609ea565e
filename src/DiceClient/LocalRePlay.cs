/*
 * Records one player's match to a binary log file and later plays such a log back with no live
 * server. CreateLog writes a header with the player's UID, PID and Name; StampLog appends one
 * LogStamp per event; UploadLog ends recording and sends the file by FTP. ProcessLog loads a log
 * into lLogStamp through LoadLog and starts IEProcessLog. That coroutine paces the stamps by their
 * recorded times, feeds Server stamps to the game server proxy as incoming packets and re-invokes
 * the UI or player actions that User stamps name. The started and processing flags keep recording
 * and replay from overlapping.
 */
using System;

namespace DiceClient
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using UnityEngine;

    public class LocalRePlay : MonoSingleton<LocalRePlay>
    {
        /// <summary>
        /// These values are stored as an int32 in each stamp (User 1, Server 2, MachineEnv 3), so
        /// their numbers are part of the file format and renumbering would misread existing logs.
        /// </summary>
        public enum Type
        {
            User = 1,
            Server,
            MachineEnv,
        }

        /// <summary>
        /// One logged event: its sequence index, source type, timestamp text in dateFormat, an
        /// event ID and an optional payload.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class LogStamp
        {
            public int index;
            public Type type;
            public string dateTime;
            public string eventID;
            public byte[] data;

            public LogStamp(int _index, Type _type, string _dateTime, string _eventID, byte[] _data)
            {
                this.index = _index;
                this.type = _type;
                this.dateTime = _dateTime;
                this.eventID = _eventID;
                this.data = _data;
            }

            /// <summary>
            /// Reads fields in exactly the order Write emits them; when the presence flag is false,
            /// data stays null.
            /// </summary>
            public LogStamp(BinaryReader br)
            {
                this.index = br.ReadInt32();

                this.type = (Type)br.ReadInt32();
                this.dateTime = br.ReadString();
                this.eventID = br.ReadString();

                bool exisitData = br.ReadBoolean();
                if (exisitData == true)
                {
                    int dataLength = br.ReadInt32();

                    this.data = br.ReadBytes(dataLength);
                }
            }

            public override string ToString()
            {
                // data is concatenated as an array, so it prints as its type name, not its bytes.
                return ("index : " + this.index + " type : " + this.type + " dateTime : " + this.dateTime + " eventID : " + this.eventID + " data : " + this.data + "\n");
            }

            /// <summary>
            /// Layout: int32 index, int32 type, length-prefixed dateTime and eventID strings, a
            /// bool, then an int32 length and the raw bytes when data is present. dateTime and
            /// eventID must be non-null, since BinaryWriter.Write(string) throws on null.
            /// </summary>
            public void Write(BinaryWriter bw)
            {
                bw.Write(this.index);

                bw.Write((int)this.type);
                bw.Write(this.dateTime);
                bw.Write(this.eventID);

                if (this.data == null)
                {
                    bw.Write(false);
                }
                else
                {
                    bw.Write(true);
                    bw.Write(this.data.Length);
                    bw.Write(this.data, 0, this.data.Length);
                }
            }
        }

        public const string FTPURL = "ftp.example/Log/DiceClient/UserGameData";
        public const string FtpUserName = "FTP_USER_PLACEHOLDER";
        public const string FtpUserPw = "FTP_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Identity written as the log header by CreateLog and read back by LoadLog; IEProcessLog
        /// copies it into MyInfo.
        /// </summary>
        public LogPlayer logPlayer;

        public string logFileName = "GamePlayLog";
        /// <summary>
        /// Used both for the log file name suffix and for every stamp's dateTime, which
        /// IEProcessLog parses back with ParseExact. Changing it makes older logs fail to parse.
        /// Its resolution is one second, so stamps in the same second get a zero gap.
        /// </summary>
        public string dateFormat = "yyyyMMddhhmmss";
        public string LoadLogFileName = "GamePlayLog날짜";
        /// <summary>
        /// Restarts at 0 on each CreateLog and rises by one per stamp.
        /// </summary>
        public int logIndex;
        public DateTime logStartTime;

        /// <summary>
        /// True from CreateLog until UploadLog; StampLog and UploadLog do nothing while it is
        /// false.
        /// </summary>
        public bool started;
        /// <summary>
        /// Set while IEProcessLog runs, so ProcessLog refuses to start a second replay.
        /// </summary>
        bool processing;
        /// <summary>
        /// Set by PlaySceneLoadEnd; IEProcessLog waits on it before replaying the loading-end
        /// message.
        /// </summary>
        bool playSceneLoaded;

        /// <summary>
        /// Applied to Time.timeScale during replay; WaitForSeconds runs on scaled time, so 2.0
        /// halves the real pauses.
        /// </summary>
        float replayTimeScale = 2.0f;

        /// <summary>
        /// Filled by LoadLog in file order and walked by IEProcessLog.
        /// </summary>
        List<LogStamp> lLogStamp = new List<LogStamp>();

        void Awake()
        {
            // Keeps this object across scene loads, so recording and replay continue through the
            // Play scene load.
            this.DontDestroyOnLoad();

            this.logPlayer = new LogPlayer();
        }

        string FullPath
        {
            // File name plus start time and no extension, e.g. "GamePlayLog" followed by the
            // formatted logStartTime. It depends on logStartTime, so each CreateLog call points it
            // at a new file.
            get { return Application.persistentDataPath + "/" + this.logFileName + logStartTime.ToString(this.dateFormat); }
        }

        public string LoadLogPath
        {
            // Unlike FullPath, this does not depend on logStartTime; it names a fixed file under
            // persistentDataPath.
            get { return Application.persistentDataPath + "/" + this.LoadLogFileName; }
        }

        /// <summary>
        /// Starts a log at FullPath: the recorded player (UID, PID, Name) first, then the stamps
        /// as they come, so a match left half way still has its log.
        /// </summary>
        public void CreateLog()
        {
            // Must be set before FullPath is read below, because the file name is derived from it.
            this.logStartTime = DateTime.Now;
            this.logIndex = 0;

            this.logPlayer.UID = MonoSingleton<GameMgr>.Instance.MyInfo.UID;
            this.logPlayer.PID = MonoSingleton<GameMgr>.Instance.MyInfo.PID;
            this.logPlayer.Name = MonoSingleton<GameMgr>.Instance.MyInfo.Name;

            // FileMode.Create truncates any file already at this path.
            using (BinaryWriter bw = new BinaryWriter(File.Open(this.FullPath, FileMode.Create)))
            {
                bw.Write(this.logPlayer.UID);
                bw.Write(this.logPlayer.PID);
                bw.Write(this.logPlayer.Name);
            }

            // Set only after the header is written, so an exception while writing leaves stamping
            // off.
            this.started = true;
        }

        public void StampLog(Type type, string eventID, byte[] data = null)
        {
            // Outside a recorded match (and during a replay) nothing is stamped.
            if (this.started == false)
            {
                return;
            }

            // Post-increment: the first stamp of a log gets index 0.
            LogStamp logStamp = new LogStamp(this.logIndex++, type, DateTime.Now.ToString(this.dateFormat), eventID, data);
            // The file is reopened in append mode for each stamp and closed by the using block, so
            // every stamp is on disk before StampLog returns.
            using (BinaryWriter bw = new BinaryWriter(File.Open(this.FullPath, FileMode.Append)))
            {
                logStamp.Write(bw);
            }
        }

        /// <summary>
        /// Ends the recording and sends the log to the FTP server; the file is deleted only when
        /// it got there and bDelete is set.
        /// </summary>
        public void UploadLog(bool bDelete = true)
        {
            if (this.started == false)
            {
                return;
            }
            // Cleared before uploading so no further stamps are appended to the file being sent.
            this.started = false;

            // Captured now because FullPath recomputes from logStartTime, which a later CreateLog
            // would change before the upload completes.
            string fullPath = this.FullPath;
            WebClient client = new WebClient();
            client.Credentials = new NetworkCredential(FtpUserName, FtpUserPw);
            // Runs when the async upload finishes; on an error, or with bDelete false, the file
            // stays.
            client.UploadFileCompleted += (sender, e) =>
            {
                if (e.Error == null && bDelete)
                {
                    File.Delete(fullPath);
                }
            };
            client.UploadFileAsync(new Uri("ftp://" + FTPURL + "/" + Path.GetFileName(fullPath)), fullPath);
        }

        public void LoadLog(string logPath)
        {
            // Cleared first so loading a second log does not append to the previous one's stamps.
            this.lLogStamp.Clear();

            using (BinaryReader br = new BinaryReader(File.OpenRead(logPath)))
            {
                // Header order must mirror CreateLog: int32 UID, then PID and Name strings.
                this.logPlayer.UID = br.ReadInt32();
                this.logPlayer.PID = br.ReadString();
                this.logPlayer.Name = br.ReadString();

                // Reads stamps until the stream ends; a stamp cut off at the end makes the reader
                // throw EndOfStreamException.
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    this.lLogStamp.Add(new LogStamp(br));
                }
            }
        }

        /// <summary>
        /// Plays a log back with no server: the game server proxy is made without a socket, as
        /// ReplayMode makes it, and the stored packets load the Play scene and play the match.
        /// </summary>
        public void ProcessLog(string fullPath)
        {
            if (this.processing)
            {
                return;
            }

            // Loads before setting any replay flag, so a missing or unreadable file throws before
            // replay state changes.
            LoadLog(fullPath);

            MonoSingleton<AppMgr>.Instance.ReplayMode = true;
            // The recorded player replaces MyInfo, which holds no tutorial step; a rejoin plays
            // the match the same way.
            MonoSingleton<GameMgr>.Instance.SkipCheckTutorial = true;
            // Connects the game proxy with a null argument; replay packets then arrive through
            // TestAddPacketData.
            MonoSingleton<ServerProxyMgr>.Instance.ConnectServer(ServerProxyMgr.eType.Game, null);

            StartCoroutine(IEProcessLog());
        }

        public void PlaySceneLoadEnd()
        {
            this.playSceneLoaded = true;
        }
    
        public IEnumerator IEProcessLog()
        {
            // playSceneLoaded is reset so a signal from an earlier replay does not release the
            // loading wait.
            processing = true;
            playSceneLoaded = false;

            int logCnt = 0;
            bool orderingShown = false;

            // An empty log ends here, before MyInfo, the lobby connection or the time scale are
            // touched.
            if (this.lLogStamp.Count == 0)
            {
                processing = false;
                yield break;
            }
            // Starting from the first stamp's own time gives it a zero gap, which the clamp below
            // raises to 0.2 seconds.
            DateTime preTime = DateTime.ParseExact(this.lLogStamp[0].dateTime, this.dateFormat, CultureInfo.CurrentCulture);

            // Replaces MyInfo with a fresh UserInfo carrying the recorded identity, so the
            // replayed packets match this player.
            MonoSingleton<GameMgr>.Instance.SetMyInfo(new UserInfo());
            MonoSingleton<GameMgr>.Instance.MyInfo.UID = this.logPlayer.UID;
            MonoSingleton<GameMgr>.Instance.MyInfo.PID = this.logPlayer.PID;
            MonoSingleton<GameMgr>.Instance.MyInfo.Name = this.logPlayer.Name;

            MonoSingleton<ServerProxyMgr>.Instance.DisconnectServer(ServerProxyMgr.eType.Lobby);

            Time.timeScale = this.replayTimeScale;

            while (logCnt < this.lLogStamp.Count)
            {
                float delaly = 0.0f;

                LogStamp logStamp = this.lLogStamp[logCnt];

                // Holds the loading-end message until PlaySceneLoadEnd reports the Play scene is
                // ready.
                if (logStamp.eventID == eNetMessageID.MSG_BS_ON_LOADING_END.ToString())
                {
                    while (this.playSceneLoaded == false)
                    {
                        yield return null;
                    }
                }

                // The user's first ordering card pick came once the intro had shown the cards;
                // the replies to it wait for them the same way.
                if (orderingShown == false && logStamp.type == Type.User && logStamp.eventID == eNetMessageID.MSG_BS_SELECT_ORDERING_CARD.ToString())
                {
                    orderingShown = true;
                    // Needs a UIPlay in the scene; it polls every frame until the ordering cards
                    // are active.
                    while (GameObject.FindObjectOfType<UIPlay>().IsActiveOrderingCards() == false)
                    {
                        yield return null;
                    }
                }

                DateTime currentTime = DateTime.ParseExact(this.lLogStamp[logCnt].dateTime, this.dateFormat, CultureInfo.CurrentCulture);

                // Example: stamps 5 seconds apart give 5.0, clamped to 1.5 game seconds, which is
                // 0.75 real seconds at time scale 2; a zero gap becomes 0.2.
                delaly = (float)currentTime.Subtract(preTime).TotalSeconds;

                yield return new WaitForSeconds(Mathf.Clamp(delaly, 0.2f, 1.5f));

                if (logStamp.type == Type.Server)
                {
                    // Server stamps carry raw packet bytes, injected as if received from the game
                    // server.
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.TestAddPacketData(logStamp.data);
                }
                else
                {
                    if (logStamp.type == Type.User)
                    {
                        // Dispatched by event ID; IDs not listed here, and all MachineEnv stamps,
                        // only advance the timing.
                        switch (logStamp.eventID)
                        {
                            case "UIChanceCard_BtnOK":
                                {
                                    // Skipped quietly when no chance card panel is present.
                                    if (GameObject.FindObjectOfType<UIChanceCardPanel>() != null)
                                    {
                                        GameObject.FindObjectOfType<UIChanceCardPanel>().BtnOK();
                                    }
                                }
                                break;
                            case "UIPlayerInfo_BtnSelectPlayer":
                                {
                                    // Acts on whichever player is current, not a slot from the
                                    // payload.
                                    MonoSingleton<BasePlayScene>.Instance.GetCurrentPlayer().GetUIPlayerInfo().BtnSelectPlayer();
                                }
                                break;
                            case "UIPlayerDetailInfo_OnBtnClose":
                                {
                                    MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPlayerDetailInfo>().OnBtnClose();
                                }
                                break;
                            case "Player_BtnChangePawn":
                                {
                                    int Slot = 0;
                                    int Idx = 0;

                                    // Payload is two int32 values: player slot, then pawn index.
                                    using (MemoryStream memoryStream = new MemoryStream(logStamp.data))
                                    {
                                        using (BinaryReader br = new BinaryReader(memoryStream))
                                        {
                                            Slot = br.ReadInt32();
                                            Idx = br.ReadInt32();
                                        }
                                    }

                                    var player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(Slot);
                                    var pawn = player.GetPawn(Idx);
                                    // The pawn is looked up by the logged slot, but the change is
                                    // sent through the current player.
                                    MonoSingleton<BasePlayScene>.Instance.GetCurrentPlayer().BtnChangePawn(pawn);
                                }
                                break;

                            case "Player_SelectNode":
                                {
                                    int Slot = 0;
                                    int nodeId = 0;
                                    Node node = null;

                                    using (MemoryStream memoryStream = new MemoryStream(logStamp.data))
                                    {
                                        using (BinaryReader br = new BinaryReader(memoryStream))
                                        {
                                            // Payload is two int32 values: player slot, then board
                                            // node ID.
                                            Slot = br.ReadInt32();
                                            nodeId = br.ReadInt32();
                                            node = MonoSingleton<Board>.Instance.GetNodeById(nodeId);
                                        }
                                    }

                                    var player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(Slot);
                                    player.SelectNode(node);
                                }
                                break;
                            case "Player_Update_SelectInstallNode":
                                {
                                    int Slot = 0;

                                    using (MemoryStream memoryStream = new MemoryStream(logStamp.data))
                                    {
                                        using (BinaryReader br = new BinaryReader(memoryStream))
                                        {
                                            // Payload is a single int32 player slot.
                                            Slot = br.ReadInt32();
                                        }
                                    }

                                    var player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(Slot);
                                    player.SetState(Player.eState.None);
                                }
                                break;
                            case "Player_Update_SelectPawn":
                                {
                                    int Slot = 0;

                                    using (MemoryStream memoryStream = new MemoryStream(logStamp.data))
                                    {
                                        using (BinaryReader br = new BinaryReader(memoryStream))
                                        {
                                            Slot = br.ReadInt32();
                                        }
                                    }

                                    var player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(Slot);
                                    player.SetState(Player.eState.None);
                                    // Hides the board's nodes and, when the player has active
                                    // pawns, sets them back to default depth and state.
                                    MonoSingleton<Board>.Instance.HideAllNode(false);
                                    if (player.ListActivePawn != null)
                                    {
                                        player.SetPawnDepthAndState(player.ListActivePawn, Player.SPR_DEPTH_DEFAULT, Pawn.eState.None);
                                    }
                                }
                                break;
                            case "UISkillInfo_OnBtnUse":
                                {
                                    if (GameObject.FindObjectOfType<UISkillInfo>() != null)
                                    {
                                        GameObject.FindObjectOfType<UISkillInfo>().OnBtnUse();
                                    }
                                }
                                break;
                            case "UISkillInfo_OnBtnCancel":
                                {
                                    if (GameObject.FindObjectOfType<UISkillInfo>() != null)
                                    {
                                        GameObject.FindObjectOfType<UISkillInfo>().OnBtnCancel();
                                    }
                                }
                                break;
                            case "Player_DefenceOk":
                                {
                                    int Slot = 0;

                                    using (MemoryStream memoryStream = new MemoryStream(logStamp.data))
                                    {
                                        using (BinaryReader br = new BinaryReader(memoryStream))
                                        {
                                            Slot = br.ReadInt32();
                                        }
                                    }

                                    var player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(Slot);
                                    player.DefenceOk();
                                }
                                break;
                            case "Player_DefenceCancel":
                                {
                                    int Slot = 0;

                                    using (MemoryStream memoryStream = new MemoryStream(logStamp.data))
                                    {
                                        using (BinaryReader br = new BinaryReader(memoryStream))
                                        {
                                            Slot = br.ReadInt32();
                                        }
                                    }

                                    var player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(Slot);
                                    player.DefenceCancel();
                                }
                                break;
                            // A recorded lock needs no action here.
                            case "Lock":
                                {
                                }
                                break;
                            case "Unlock":
                                {
                                    // Releases the game server lock that the replayed packets are
                                    // waiting on.
                                    MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                                }
                                break;
                        }
                    }
                }

                logCnt++;
                // Each gap is measured from the previous stamp, not from the first.
                preTime = currentTime;

            }

            // Both flags are reset so a later ProcessLog can run again.
            processing = false;
            playSceneLoaded = false;
        }

        /// <summary>
        /// Identity stored at the head of each log file.
        /// </summary>
        public class LogPlayer
        {
            public int UID;
            public string PID;
            public string Name;
        }
    }
}
