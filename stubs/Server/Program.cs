// 游戏服务端的替身（stand-in）：不是真正的游戏服务端，只做让客户端代码能运行的事。
// 读取 src/Config/Config.xml 的 IP 和 Point，最多五个座位，按 MessageXieYi 收发消息。
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Spring.Public;

namespace Server
{
    class Program
    {
        const string _version = "20180917-1";
        static readonly object _lock = new object();
        static readonly List<PlayerInfo> _players = new List<PlayerInfo>();
        static readonly Dictionary<PlayerInfo, Socket> _sockets = new Dictionary<PlayerInfo, Socket>();
        static PlayerInfo _playing; //当前该行动的玩家
        static PlayerInfo _lastOut; //最后出牌的玩家
        static List<int> _lastCards = new List<int>();
        static bool _asking; //鼓春询问阶段

        static void Main()
        {
            XElement xelServer = XDocument.Load("src/Config/Config.xml").Root.Element("Server");
            TcpListener listener = new TcpListener(IPAddress.Parse(xelServer.Element("IP").Value), Convert.ToInt32(xelServer.Element("Point").Value));
            listener.Start();
            Console.WriteLine("listening on " + listener.LocalEndpoint);
            while (true)
            {
                Socket socket = listener.AcceptSocket();
                PlayerInfo player = new PlayerInfo { UserNo = socket.RemoteEndPoint.ToString() };
                lock (_lock)
                {
                    if (_players.Count >= 5)
                    {
                        Send(socket, "06");
                        socket.Shutdown(SocketShutdown.Send);
                        continue;
                    }
                    _players.Add(player);
                    _sockets[player] = socket;
                    Link();
                    Send(socket, "04" + player.UserNo);
                    SendAll("00" + Pubfunc.ObjectToString(_players));
                }
                new Thread(() => Receive(socket, player)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// 接收一个客户端的消息，缓冲区里可能有多条或半条消息
        /// </summary>
        static void Receive(Socket socket, PlayerInfo me)
        {
            byte[] data = new byte[1024 * 1024];
            byte[] recBuffer = new byte[0];
            try
            {
                int receivedLength;
                while ((receivedLength = socket.Receive(data)) > 0)
                {
                    recBuffer = CombineBytes.ToArray(recBuffer, 0, recBuffer.Length, data, 0, receivedLength);
                    while (recBuffer.Length >= 6)
                    {
                        MessageXieYi msg = MessageXieYi.FromBytes(recBuffer);
                        if (msg.MessageContent == null)
                            break;
                        recBuffer = msg.DuoYvBytes ?? new byte[0];
                        lock (_lock)
                            Handle(me, Encoding.UTF8.GetString(msg.MessageContent));
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(me.UserNo + ": " + ex.Message);
            }
            lock (_lock)
                Drop(me);
        }

        static void Handle(PlayerInfo me, string str)
        {
            string code = str.Substring(0, 2), arg = str.Substring(2);
            if (me != _playing && (code == "05" || code == "21" || code == "12" || code == "13"))
                return; //不是该玩家行动
            switch (code)
            {
                case "14":
                    if (arg != _version)
                        Send(_sockets[me], "16");
                    break;
                case "99":
                    me.UserName = Pubfunc.StringToObject(arg) as string;
                    SendAll("99" + Pubfunc.ObjectToString(me));
                    break;
                case "09":
                case "19":
                    me.IsReady = code == "09";
                    SendAll(code + Pubfunc.ObjectToString(me));
                    if (_players.Count >= 2 && !me.IsRun && _players.All(p => p.IsReady))
                        Deal();
                    break;
                case "12":
                case "13":
                    me.IsDrumSpring = code == "12";
                    SendAll(code + Pubfunc.ObjectToString(me));
                    if (me.NextPlayer == _players[0])
                        Turn(_players[0]);
                    else
                        Ask(me.NextPlayer);
                    break;
                case "05":
                    var played = Pubfunc.StringToObject(arg) as PlayerInfo;
                    _lastCards = played.CardList.Where(card => card.IsSelected == 1).Select(card => card.CardNum).ToList();
                    _lastOut = me;
                    foreach (int num in _lastCards)
                        me.CardList.Remove(me.CardList.First(card => card.CardNum == num));
                    SendAll("05" + arg);
                    if (me.CardList.Count > 0)
                    {
                        Turn(me.NextPlayer);
                        break;
                    }
                    SendAll("08" + Pubfunc.ObjectToString(me));
                    _playing = null;
                    foreach (var p in _players)
                        p.IsRun = p.IsReady = false;
                    if (_players.RemoveAll(p => p.IsDropLine) > 0) //牌局结束，让出断线玩家的座位
                    {
                        Link();
                        SendAll("00" + Pubfunc.ObjectToString(_players));
                    }
                    break;
                case "21":
                    Turn(me.NextPlayer);
                    break;
                case "10":
                case "20":
                    me.IsTrustee = code == "10";
                    SendAll(code + Pubfunc.ObjectToString(me));
                    if (me.IsTrustee && me == _playing)
                        Act(me);
                    break;
            }
        }

        /// <summary>
        /// 洗牌、发牌，然后从第一个玩家开始询问鼓春
        /// </summary>
        static void Deal()
        {
            Random random = new Random();
            List<int> deck = Enumerable.Range(3, 13).SelectMany(num => Enumerable.Repeat(num, 4))
                .Concat(new[] { 16, 17 }).OrderBy(num => random.Next()).ToList();
            for (int i = 0; i < _players.Count; i++)
            {
                var p = _players[i];
                p.CardList = new ObservableCollection<CardInfo>(deck.Where((num, j) => j % _players.Count == i)
                    .OrderBy(num => num).Select(num => new CardInfo { CardNum = num }));
                p.IsRun = true;
                p.IsDrumSpring = p.IsWinner = false;
                p.LastOutPlayer = null;
            }
            _lastOut = null;
            _asking = true;
            SendAll("01" + Pubfunc.ObjectToString(_players));
            Ask(_players[0]);
        }

        static void Ask(PlayerInfo p)
        {
            _playing = p;
            SendAll("02" + Pubfunc.ObjectToString(p));
            if (p.IsTrustee)
                Act(p);
        }

        static void Turn(PlayerInfo p)
        {
            _asking = false;
            _playing = p;
            p.LastOutPlayer = _lastOut;
            SendAll("15" + Pubfunc.ObjectToString(p));
            if (p.IsTrustee)
                Act(p);
        }

        /// <summary>
        /// 托管：替玩家不鼓春，或按提示出牌，没有能出的就不出
        /// </summary>
        static void Act(PlayerInfo p)
        {
            if (_asking)
            {
                Handle(p, "13");
                return;
            }
            List<int> current = _lastOut == null || _lastOut == p ? new List<int>() : _lastCards;
            List<int> hint = CardHelper.AutoPlayCard(current, p.CardList.Select(card => card.CardNum).ToList());
            foreach (var card in p.CardList)
                card.IsSelected = 0;
            foreach (int num in hint)
                p.CardList.First(card => card.CardNum == num && card.IsSelected == 0).IsSelected = 1;
            Handle(p, hint.Count > 0 ? "05" + Pubfunc.ObjectToString(p) : "21");
        }

        /// <summary>
        /// 断线：牌局中保留座位并托管，否则让出座位
        /// </summary>
        static void Drop(PlayerInfo me)
        {
            _sockets.Remove(me);
            if (me.IsRun)
            {
                me.IsDropLine = me.IsTrustee = true;
                SendAll("07" + me.UserNo);
                if (me == _playing)
                    Act(me);
                return;
            }
            _players.Remove(me);
            Link();
            SendAll("07" + Pubfunc.ObjectToString(_players));
        }

        /// <summary>
        /// 按座位顺序连成一圈
        /// </summary>
        static void Link()
        {
            for (int i = 0; i < _players.Count; i++)
                _players[i].NextPlayer = _players[(i + 1) % _players.Count];
        }

        static void Send(Socket socket, string text)
        {
            try
            {
                socket.Send(new MessageXieYi(0, 0, Encoding.UTF8.GetBytes(text)).ToBytes());
            }
            catch (SocketException)
            {
            }
        }

        static void SendAll(string text)
        {
            foreach (var socket in _sockets.Values)
                Send(socket, text);
        }
    }
}
