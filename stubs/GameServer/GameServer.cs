// Stand-in for the game's server, which can't be had here: a plain console program on loopback
// that keeps pilots in memory by account and answers the game service (15838) with the game's own
// MsgBase/NetProtocol classes, so there is one wire format. It speaks the frames of the network
// library stand-in (stubs/Java/NetworkAPI.cs) and sends nothing on the main service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using molonetwork.unity;

public class GameServer : IDisposable
{
    public const int GAME_SERVICE = 15838;
    public const int START_GOLD = 1000;
    /// <summary>A message of one type waits this long after the client read the one before it.</summary>
    private const int SAME_TYPE_GAP_MS = 100;

    public class Record
    {
        public int BestScore;
        public int Medals;
    }

    public class Pilot
    {
        public string Account;
        public string Name;
        public byte Camp;
        public ushort Model;
        public long Id;
        public int Gold;
        public ushort Star;
        public ushort HDoor;
        public byte[] Levels = new byte[(int)eAbilityType.NUM];
        public Dictionary<int, Record> Records = new Dictionary<int, Record>();
        public int CurrentMap;
        public int MapGold;

        public Pilot()
        {
            // A new pilot holds the first level of the bomb and of the three weapons.
            Levels[(int)eAbilityType.BOMB] = 1;
            Levels[(int)eAbilityType.ATT1_LV] = 1;
            Levels[(int)eAbilityType.ATT2_LV] = 1;
            Levels[(int)eAbilityType.ATT3_LV] = 1;
        }
    }

    private class Connection
    {
        public TcpClient Client;
        public NetworkStream Stream;
        public string Account;
        public readonly object Lock = new object();
        public readonly Queue<byte[]> Outgoing = new Queue<byte[]>();
        public long Sent;
        public long Read;
        public readonly Dictionary<byte, long> LastSentOfType = new Dictionary<byte, long>();
        public DateTime LastRead = DateTime.MinValue;
    }

    private readonly TcpListener m_listener;
    private readonly string m_dataPath;
    private readonly Dictionary<byte, Type> m_requestTypes = new Dictionary<byte, Type>();
    private readonly List<Connection> m_connections = new List<Connection>();
    private volatile bool m_bStopped;
    private long m_lNextId = 1;

    /// <summary>Pilots by account.</summary>
    public readonly Dictionary<string, Pilot> Pilots = new Dictionary<string, Pilot>();
    /// <summary>Every message received on the game service, as it was read.</summary>
    public readonly List<MsgBase> Received = new List<MsgBase>();

    public int Port
    {
        get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
    }

    /// <summary>Listens on 127.0.0.1 at the port (0 takes a free one); dataPath is the game's StreamingAssets folder.</summary>
    public GameServer(int port, string dataPath)
    {
        m_dataPath = dataPath;
        foreach (Type t in typeof(NetProtocol).GetNestedTypes())
        {
            if (typeof(MsgBase).IsAssignableFrom(t) && (t.Name.StartsWith("C2") || t.Name.StartsWith("Req_")))
                m_requestTypes[(byte)((MsgBase)Activator.CreateInstance(t)).m_sType] = t;
        }
        m_listener = new TcpListener(IPAddress.Loopback, port);
        m_listener.Start();
        Thread accept = new Thread(AcceptLoop);
        accept.IsBackground = true;
        accept.Start();
    }

    public void Dispose()
    {
        m_bStopped = true;
        m_listener.Stop();
        lock (m_connections)
        {
            foreach (Connection c in m_connections)
                c.Client.Close();
        }
    }

    private void AcceptLoop()
    {
        while (!m_bStopped)
        {
            TcpClient client;
            try
            {
                client = m_listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            Connection c = new Connection();
            c.Client = client;
            c.Stream = client.GetStream();
            lock (m_connections)
                m_connections.Add(c);
            Thread reader = new Thread(() => ReadLoop(c));
            reader.IsBackground = true;
            reader.Start();
            Thread sender = new Thread(() => SendLoop(c));
            sender.IsBackground = true;
            sender.Start();
        }
    }

    private void ReadLoop(Connection c)
    {
        try
        {
            byte kind;
            int service;
            byte[] payload;
            while (NetworkAPI.ReadFrame(c.Stream, out kind, out service, out payload))
            {
                switch (kind)
                {
                    case NetworkAPI.KIND_SIGN_IN:
                        c.Account = Encoding.UTF8.GetString(payload);
                        break;
                    case NetworkAPI.KIND_READ:
                        lock (c.Lock)
                        {
                            c.Read++;
                            c.LastRead = DateTime.UtcNow;
                            Monitor.PulseAll(c.Lock);
                        }
                        break;
                    case NetworkAPI.KIND_DATA:
                        if (service == GAME_SERVICE && payload.Length > 0 && c.Account != null)
                            Handle(c, payload);
                        break;
                }
            }
        }
        catch (Exception e)
        {
            if (!m_bStopped)
                Console.Error.WriteLine("game server: " + e.Message);
        }
        c.Client.Close();
        lock (c.Lock)
            Monitor.PulseAll(c.Lock);
        lock (m_connections)
            m_connections.Remove(c);
    }

    // Sends in order; a message of a type already sent waits until the client has read that one.
    private void SendLoop(Connection c)
    {
        try
        {
            while (!m_bStopped && c.Client.Connected)
            {
                byte[] payload;
                lock (c.Lock)
                {
                    while (c.Outgoing.Count == 0 && c.Client.Connected && !m_bStopped)
                        Monitor.Wait(c.Lock, 200);
                    if (c.Outgoing.Count == 0)
                        continue;
                    payload = c.Outgoing.Peek();
                    long last;
                    if (c.LastSentOfType.TryGetValue(payload[0], out last))
                    {
                        if (c.Read < last || (DateTime.UtcNow - c.LastRead).TotalMilliseconds < SAME_TYPE_GAP_MS)
                        {
                            Monitor.Wait(c.Lock, 20);
                            continue;
                        }
                    }
                    c.Outgoing.Dequeue();
                    c.Sent++;
                    c.LastSentOfType[payload[0]] = c.Sent;
                }
                byte[] frame = NetworkAPI.Frame(NetworkAPI.KIND_DATA, GAME_SERVICE, payload);
                c.Stream.Write(frame, 0, frame.Length);
            }
        }
        catch (Exception)
        {
        }
    }

    private static T New<T>() where T : MsgBase, new()
    {
        T msg = new T();
        msg.Init();
        return msg;
    }

    private void Reply(Connection c, MsgBase msg)
    {
        byte[] payload = msg.WriteToBuffer().ToArray();
        lock (c.Lock)
        {
            c.Outgoing.Enqueue(payload);
            Monitor.PulseAll(c.Lock);
        }
    }

    private void Handle(Connection c, byte[] payload)
    {
        Type type;
        if (!m_requestTypes.TryGetValue(payload[0], out type))
            return;
        MsgBase msg = (MsgBase)Activator.CreateInstance(type);
        msg.Init();
        ByteArray bytes = new ByteArray(payload);
        bytes.readUnsignedByte();
        msg.ReadFromBuffer(bytes);
        lock (Received)
            Received.Add(msg);
        lock (Pilots)
        {
            Pilot pilot;
            Pilots.TryGetValue(c.Account, out pilot);
            if (msg is NetProtocol.C2S_Login)
                OnLogin(c, pilot);
            else if (msg is NetProtocol.C2S_CreateChar)
                OnCreateChar(c, pilot, (NetProtocol.C2S_CreateChar)msg);
            else if (pilot == null)
                return;
            else if (msg is NetProtocol.C2G_EnterRoom)
                OnEnterRoom(c, pilot, (NetProtocol.C2G_EnterRoom)msg);
            else if (msg is NetProtocol.C2G_Upgrade)
                OnUpgrade(c, pilot, (NetProtocol.C2G_Upgrade)msg);
            else if (msg is NetProtocol.C2G_SetWeapon)
                OnSetWeapon(c, pilot, (NetProtocol.C2G_SetWeapon)msg);
            else if (msg is NetProtocol.C2G_ReqEnterMap)
                OnEnterMap(pilot, (NetProtocol.C2G_ReqEnterMap)msg);
            else if (msg is NetProtocol.C2G_GetItem)
                OnGetItem(pilot, (NetProtocol.C2G_GetItem)msg);
            else if (msg is NetProtocol.C2G_GameOver)
                OnGameOver(c, pilot, (NetProtocol.C2G_GameOver)msg);
        }
    }

    private void OnLogin(Connection c, Pilot pilot)
    {
        if (pilot == null)
        {
            NetProtocol.ResAccState state = New<NetProtocol.ResAccState>();
            state.btState = (byte)eLoginState.eNoChar;
            Reply(c, state);
            return;
        }
        NetProtocol.S2C_Login login = New<NetProtocol.S2C_Login>();
        login.btChars = 1;
        Reply(c, login);
        SendPilot(c, pilot);
    }

    private void OnCreateChar(Connection c, Pilot pilot, NetProtocol.C2S_CreateChar msg)
    {
        foreach (Pilot other in Pilots.Values)
        {
            if (other.Name == msg.zCharName && other.Account != c.Account)
            {
                SendError(c, eErrCode.CREATE_FAIL);
                return;
            }
        }
        if (pilot == null)
        {
            pilot = new Pilot();
            pilot.Account = c.Account;
            pilot.Id = m_lNextId++;
            pilot.Gold = START_GOLD;
            Pilots[c.Account] = pilot;
        }
        pilot.Name = msg.zCharName;
        pilot.Camp = msg.btCamp;
        pilot.Model = msg.usModel;
        SendPilot(c, pilot);
    }

    // The character list comes first: the client builds its player data from it on G2C_Login.
    private void SendPilot(Connection c, Pilot pilot)
    {
        NetProtocol.S2C_CharList list = New<NetProtocol.S2C_CharList>();
        list.btCamp = pilot.Camp;
        list.usLv = 1;
        list.usModel = pilot.Model;
        list.zCharName = pilot.Name;
        Reply(c, list);

        NetProtocol.G2C_Login login = New<NetProtocol.G2C_Login>();
        login.iID = new MsgBase.Long6(pilot.Id);
        login.iGold = pilot.Gold;
        login.usHDoor = pilot.HDoor;
        login.usStar = pilot.Star;
        byte[] lv = pilot.Levels;
        login.btWEAPON = lv[(int)eAbilityType.WEAPON];
        login.btGADGET = lv[(int)eAbilityType.GADGET];
        login.btEQUIP = lv[(int)eAbilityType.EQUIP];
        login.btSHIELD = lv[(int)eAbilityType.SHIELD];
        login.btENGINE = lv[(int)eAbilityType.ENGINE];
        login.btBOMB = lv[(int)eAbilityType.BOMB];
        login.btDOUBLE_SHIELD = lv[(int)eAbilityType.DOUBLE_SHIELD];
        login.btDOUBLE_FIX = lv[(int)eAbilityType.DOUBLE_FIX];
        login.btGOLD_SUCTUIN = lv[(int)eAbilityType.GOLD_SUCTUIN];
        login.btATT1_LV = lv[(int)eAbilityType.ATT1_LV];
        login.btATT2_LV = lv[(int)eAbilityType.ATT2_LV];
        login.btATT3_LV = lv[(int)eAbilityType.ATT3_LV];
        Reply(c, login);
    }

    private void SendError(Connection c, eErrCode code)
    {
        NetProtocol.Res_ErrCode error = New<NetProtocol.Res_ErrCode>();
        error.sErrorId = (short)code;
        Reply(c, error);
    }

    private void SendProp(Connection c, int type, int value)
    {
        NetProtocol.G2C_CharProp prop = New<NetProtocol.G2C_CharProp>();
        prop.btType = (byte)type;
        prop.iValue = value;
        Reply(c, prop);
    }

    // The lobby gets the pilot's records from the first map on, in two lists of equal length.
    private void OnEnterRoom(Connection c, Pilot pilot, NetProtocol.C2G_EnterRoom msg)
    {
        if (msg.btRoomType != (byte)eRoomType.LOBBY)
            return;
        List<string> medals = new List<string>();
        List<string> scores = new List<string>();
        int last = -1;
        foreach (int map in pilot.Records.Keys)
            last = Math.Max(last, map);
        for (int map = 0; map <= last; map++)
        {
            Record r;
            pilot.Records.TryGetValue(map, out r);
            medals.Add(r == null ? "0" : r.Medals.ToString());
            scores.Add(r == null ? "0" : r.BestScore.ToString());
        }
        NetProtocol.G2C_QList list = New<NetProtocol.G2C_QList>();
        list.usStartMap = 0;
        list.szMedals = string.Join(",", medals);
        list.szHScores = string.Join(",", scores);
        Reply(c, list);
    }

    // Rows of one of the game's data tables whose first column is the id.
    private Dictionary<int, string[]> ReadTable(string name)
    {
        Dictionary<int, string[]> rows = new Dictionary<int, string[]>();
        string path = Path.Combine(m_dataPath, "datas", name + ".txt");
        if (!File.Exists(path))
            return rows;
        foreach (string line in File.ReadAllLines(path))
        {
            string[] cols = line.Split('\t');
            int id;
            if (cols.Length > 1 && int.TryParse(cols[0], out id))
                rows[id] = cols;
        }
        return rows;
    }

    private void OnUpgrade(Connection c, Pilot pilot, NetProtocol.C2G_Upgrade msg)
    {
        string[] shop, item;
        int price, type;
        if (!ReadTable("shopData").TryGetValue(msg.usItem, out shop) || !int.TryParse(shop[2], out price)
            || !ReadTable("itemData").TryGetValue(msg.usItem, out item) || !int.TryParse(item[2], out type)
            || type <= 0 || type >= (int)eAbilityType.NUM)
        {
            SendError(c, eErrCode.NoUpdate);
            return;
        }
        if (pilot.Gold < price)
        {
            SendError(c, eErrCode.NoGold);
            return;
        }
        pilot.Gold -= price;
        pilot.Levels[type] = msg.btLv;
        SendProp(c, type, msg.usItem);
        SendProp(c, (int)eCharProp.GoldProp, pilot.Gold);
    }

    private void OnSetWeapon(Connection c, Pilot pilot, NetProtocol.C2G_SetWeapon msg)
    {
        pilot.Model = msg.usModel;
        SendProp(c, (int)eCharProp.ModelProp, pilot.Model);
    }

    private void OnEnterMap(Pilot pilot, NetProtocol.C2G_ReqEnterMap msg)
    {
        pilot.CurrentMap = msg.usMapId;
        pilot.MapGold = 0;
    }

    private void OnGetItem(Pilot pilot, NetProtocol.C2G_GetItem msg)
    {
        int gold = msg.btItemType == 8 ? 1 : msg.btItemType == 9 ? 10 : msg.btItemType == 10 ? 20 : 0;
        pilot.Gold += gold;
        pilot.MapGold += gold;
    }

    // Medals count the level's quiz scores that the score reaches; only a finished level earns them.
    private void OnGameOver(Connection c, Pilot pilot, NetProtocol.C2G_GameOver msg)
    {
        int medals = 0;
        string[] quiz;
        if (msg.btFinished == 1 && ReadTable("quizData").TryGetValue(pilot.CurrentMap, out quiz))
        {
            for (int i = 6; i <= 8 && i < quiz.Length; i++)
            {
                int need;
                if (int.TryParse(quiz[i], out need) && msg.uiScore >= need)
                    medals++;
            }
        }
        int map = pilot.CurrentMap - 1;
        Record record;
        if (!pilot.Records.TryGetValue(map, out record))
        {
            record = new Record();
            pilot.Records[map] = record;
        }
        if (medals > record.Medals)
        {
            pilot.Star = (ushort)(pilot.Star + medals - record.Medals);
            record.Medals = medals;
        }
        record.BestScore = Math.Max(record.BestScore, (int)msg.uiScore);
        if (medals > 0 && map >= pilot.HDoor)
            pilot.HDoor++;

        NetProtocol.G2C_GameResult result = New<NetProtocol.G2C_GameResult>();
        result.bOK = msg.btFinished;
        result.btMedal = (byte)medals;
        result.uiTotalScore = msg.uiScore;
        result.usGold = (ushort)pilot.MapGold;
        Reply(c, result);
        SendProp(c, (int)eCharProp.GoldProp, pilot.Gold);
    }
}
