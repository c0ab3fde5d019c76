/*
 * Runs the card-game client window: it reads the server address from a config file, opens a TCP
 * connection and keeps a background thread that gathers framed messages from the socket and acts
 * on each one by its two-character command code. Incoming player lists go through PlayerList,
 * whose setter rebuilds the local player and the four surrounding seats on the UI thread and
 * starts a dealing animation. Mouse and button handlers select cards, check them with CardHelper
 * and send short command strings back through SendMsg with the same framing. The receive thread
 * and the UI share Player, PlayerList and the bound flags, and the local player is found only once
 * _myRemoteEndPoint has arrived.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Xml.Linq;
using Spring.Public;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;

namespace Spring.Client
{
    public partial class MainWindow : Window,INotifyPropertyChanged
    {
        #region 1.私有变量  
        /// <summary>
        /// Background thread that runs ThreadReceive; it is started only after a successful
        /// connect.
        /// </summary>
        Thread threadclient = null;
        /// <summary>
        /// The single TCP socket used both by the receive thread and by every SendMsg call.
        /// </summary>
        Socket socketclient = null;
        /// <summary>
        /// Filled by the "04" message and compared with each PlayerInfo.UserNo in InitPlayer to
        /// pick out which entry is this client.
        /// </summary>
        private string _myRemoteEndPoint;//客户端自己链接地址
        String _serverIP; //连接服务器地址
        Int32 _serverPoint; //连接服务器端口
        /// <summary>
        /// Sent after the "14" prefix right after connecting; the server answers "16" when it does
        /// not match, and the client then exits.
        /// </summary>
        const string _version = "20180917-1";
        List<PlayerInfo> _pList = new List<PlayerInfo>();
        /// <summary>
        /// Local player shown at the bottom seat; it starts with bShowPlayer set and is replaced by
        /// the matching entry of each new player list.
        /// </summary>
        PlayerInfo _Player = new PlayerInfo { bShowPlayer = true };
        /// <summary>
        /// The four seat fields are filled by InitPlayer by following NextPlayer from the local
        /// player, and are blank PlayerInfo objects when a seat is empty.
        /// </summary>
        PlayerInfo _RightDownPlayer = new PlayerInfo();
        PlayerInfo _RightUpPlayer = new PlayerInfo();
        PlayerInfo _LeftDownPlayer = new PlayerInfo();
        PlayerInfo _LeftUpPlayer = new PlayerInfo();
        /// <summary>
        /// Bound flag telling whether the currently selected cards may be played; it is recomputed
        /// after each selection and by Auto_Click.
        /// </summary>
        bool _bOutCard = false;
        bool _bNotOutCard = false;//不出禁用
        string _PublicMessage;
        private bool _isMouseDown = false;
        /// <summary>
        /// Thread for the dealing animation in DealCard; a new one is created each time a list
        /// arrives that gives the local player cards.
        /// </summary>
        private Thread _thread;
        #endregion

        /// <summary>
        /// Raised by every seat and flag property setter so bound controls refresh; PlayerList does
        /// not raise it and instead rebuilds the seats directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region 2.属性

        /// <summary>
        /// Order matters here: the config must supply the port before Connect, and the username is
        /// sent only after Connect has started the receive thread.
        /// </summary>
        public MainWindow(string username = null)
        {

             //初始化界面
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            //加载配置文件
            XDocument xd = XDocument.Load("../Config/Config.xml");
            XElement root = xd.Root;
            XElement xelServer = root.Element("Server");

            _serverIP = xelServer.Element("IP").Value;
            try
            {
                // If the port text is missing or not a number, a message box is shown and
                // _serverPoint keeps its default of 0, which Connect then uses.
                _serverPoint = Convert.ToInt32(xelServer.Element("Point").Value);
            }
            catch
            {
                MessageBox.Show("config文件设置不正确");
            }

            //网络连接
            Connect();

            // Command "99" carries the serialized username; the server's "99" reply is handled in
            // ThreadReceive by copying UserName onto the matching list entry.
            SendMsg("99" + Pubfunc.ObjectToString(username));
        }
        /// <summary>
        /// Assigned from the receive thread, so the setter uses Dispatcher.Invoke to run InitPlayer
        /// synchronously on the UI thread before the next message is handled.
        /// </summary>
        public List<PlayerInfo> PlayerList
        {
            get { return _pList; }
            set
            {
                _pList = value;
                // Invoke blocks the receive thread until InitPlayer finishes, so later messages in
                // the same buffer see the new seats already in place.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    InitPlayer();
                }));
            }
        }
        public PlayerInfo Player
        {
            get { return _Player; }
            set
            {
                _Player = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Player"));
            }
        }
        public PlayerInfo RightDownPlayer
        {
            get { return _RightDownPlayer; }
            set
            {
                _RightDownPlayer = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RightDownPlayer"));
            }
        }
        public PlayerInfo RightUpPlayer
        {
            get { return _RightUpPlayer; }
            set
            {
                _RightUpPlayer = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RightUpPlayer"));
            }
        }
        public PlayerInfo LeftDownPlayer
        {
            get { return _LeftDownPlayer; }
            set
            {
                _LeftDownPlayer = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LeftDownPlayer"));
            }
        }
        public PlayerInfo LeftUpPlayer
        {
            get { return _LeftUpPlayer; }
            set
            {
                _LeftUpPlayer = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LeftUpPlayer"));
            }
        }
        public bool bOutCard
        {
            get { return _bOutCard; }
            set { _bOutCard = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("bOutCard")); }
        }
        public string PublicMessage
        {
            get { return _PublicMessage; }
            set { _PublicMessage = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PublicMessage")); }
        }
        public bool bNotOutCard
        {
            get { return _bNotOutCard; }
            set { _bNotOutCard = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("bNotOutCard")); }
        }
        #endregion
        #region 3.方法

        /// <summary>
        /// 初始化玩家数据
        /// </summary>
        private void InitPlayer()
        {
            foreach (var item in PlayerList)
            {
                // Matching needs _myRemoteEndPoint from an earlier "04" message; if no entry
                // matches, Player keeps its previous value and the seats are built from it.
                if (item.UserNo == _myRemoteEndPoint)
                {
                    Player = item;
                    // When the new list already holds the player's cards, they are copied, the
                    // bound list is emptied, and DealCard adds them back one by one as an
                    // animation.
                    if (Player.CardList.Count > 0)
                    {
                        //创建发牌动画
                        ObservableCollection<CardInfo> obcList = new ObservableCollection<CardInfo>(item.CardList);
                        Player.CardList.Clear();
                        _thread = new Thread(new ParameterizedThreadStart(DealCard));
                        _thread.Start(obcList);

                    }
                    break;
                }
            }
            // Seats are filled around the table in NextPlayer order: right-down, right-up,
            // left-up, then left-down. With 3 players, RightDownPlayer is Player.NextPlayer,
            // RightUpPlayer is that player's NextPlayer, and both left seats get blank objects. A
            // count of 0 or above 5 matches no case and leaves the seats as they were.
            switch (PlayerList.Count)
            {
                case 1:
                    RightDownPlayer = new PlayerInfo();
                    RightUpPlayer = new PlayerInfo();
                    LeftUpPlayer = new PlayerInfo();
                    LeftDownPlayer = new PlayerInfo();
                    break;
                case 2:
                    RightDownPlayer = Player.NextPlayer;
                    RightUpPlayer = new PlayerInfo();
                    LeftUpPlayer = new PlayerInfo();
                    LeftDownPlayer = new PlayerInfo();
                    break;
                case 3:
                    RightDownPlayer = Player.NextPlayer;
                    RightUpPlayer = RightDownPlayer.NextPlayer;
                    LeftUpPlayer = new PlayerInfo();
                    LeftDownPlayer = new PlayerInfo();
                    break;
                case 4:
                    RightDownPlayer = Player.NextPlayer;
                    RightUpPlayer = RightDownPlayer.NextPlayer;
                    LeftUpPlayer = RightUpPlayer.NextPlayer;
                    LeftDownPlayer = new PlayerInfo();
                    break;
                case 5:
                    RightDownPlayer = Player.NextPlayer;
                    RightUpPlayer = RightDownPlayer.NextPlayer;
                    LeftUpPlayer = RightUpPlayer.NextPlayer;
                    LeftDownPlayer = LeftUpPlayer.NextPlayer;
                    break;
            }
        }
        /// <summary>
        /// Runs on its own thread and posts one card to the UI every 200 ms; the loop stops early
        /// if the application has shut down, since Application.Current is then null.
        /// </summary>
        private void DealCard(object obj)
        {
            var list = obj as ObservableCollection<CardInfo>;
            for (int i = 0; i < list.Count && Application.Current != null; i++)
            {
                // The card is copied into a local inside the loop so each queued lambda adds its
                // own card rather than whatever i points at when the lambda runs.
                var dealtCard = list[i];
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Player.CardList.Add(dealtCard);
                    // Only the card just dealt ends with IsTop 1; every earlier card is reset to 0
                    // each time. After three cards, only the third has IsTop 1.
                    Array.ForEach(Player.CardList.ToArray(), card => card.IsTop = 0);
                    dealtCard.IsTop = 1;
                }));
                Thread.Sleep(200);
            }
        }
        /// <summary>
        /// 连接服务器
        /// </summary>
        private void Connect()
        {

            //创建套接字
            socketclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // IPAddress.Parse needs a literal address, so a host name in the config throws here,
            // outside the try block.
            IPAddress ip = IPAddress.Parse(_serverIP);

            //建立网络对象
            IPEndPoint point = new IPEndPoint(ip, _serverPoint); //服务器IP地址和端口号   

            //客户端已经连接
            try
            {
                // Connect blocks until the server accepts or refuses; on failure the error text is
                // shown through PublicMessage and no receive thread is started, so later SendMsg
                // calls find the socket not connected.
                socketclient.Connect(point);
            }
            catch (Exception e)
            {
                Pubfunc.WriteLog("连接失败\r\n", "UserLog");
                PublicMessage = "连接失败:" + e.Message;
                return;
            }

            threadclient = new Thread(ThreadReceive);
            // As a background thread it does not keep the process alive once the window and
            // foreground threads end.
            threadclient.IsBackground = true;//启动为后台线程
            threadclient.Start();//开启新的线程，用于之后接收服务器返回的信息
            // Command "14" with the version string is the first message sent on every new
            // connection.
            SendMsg("14" + _version);
        }

        /// <summary>
        /// Keeps a growing byte buffer because one Receive may hold part of a message or several
        /// messages. Each message has a 6-byte header followed by MessageContentLength bytes of
        /// UTF-8 text, whose first two characters are the command code and the rest its payload.
        /// </summary>
        private void ThreadReceive()
        {
            MessageXieYi msgParser = new MessageXieYi();
            byte[] data;
            byte[] recBuffer = new byte[0];
            while (true)
            {
                try
                { 
                    // A fresh 1 MB array is allocated on each pass; only the first receivedLength
                    // bytes are copied into recBuffer.
                    data = new byte[1024 * 1024];
                   
                    int receivedLength = socketclient.Receive(data);
                    // A zero-length read means the server closed the connection; the socket is
                    // closed and the thread ends, with no reconnect.
                    if (receivedLength == 0) //服务器已断开
                    {
                        socketclient.Close();
                        PublicMessage = "无法连接服务器";
                        return;
                    }
                    // Appends the newly received bytes after any unparsed bytes left from earlier
                    // reads.
                    recBuffer = CombineBytes.ToArray(recBuffer, 0, recBuffer.Length,
                        data, 0, receivedLength);

                    // Below 6 bytes even the header is incomplete, so the loop waits for more data
                    // before parsing.
                    if (recBuffer.Length < 6) //头两个字节、第三、第四个字节、第五六两个字节
                        continue;

                //解析数据
                msgParser = MessageXieYi.FromBytes(recBuffer);
                // Example: a 16-byte buffer whose header gives a content length of 10 holds one
                // full message (16 - 6 = 10, not less than 10), while a 13-byte buffer (7 < 10) is
                // kept until more bytes arrive.
                int iMessageContentLength =msgParser.MessageContentLength;

                //循环 判断是否需要多次解析
                while (!((recBuffer.Length - 6) < iMessageContentLength))
                {
                    //清空之前解析的实例
                    msgParser = null;
                    msgParser = MessageXieYi.FromBytes(recBuffer);
                    // The message content is UTF-8 text, matching the encoding used by SendMsg.
                    string str = Encoding.UTF8.GetString(msgParser.MessageContent);
                    if (!string.IsNullOrEmpty(str))
                    {
                        switch (str.Substring(0, 2))
                        {
                            // Commands "00", "01" and "22" all replace the whole player list,
                            // which through the PlayerList setter rebuilds every seat.
                            case "00": //所有玩家列表
                                PlayerList = Pubfunc.StringToObject(str.Substring(2)) as List<PlayerInfo>;
                                break;
                            case "01": //开始游戏
                                       //牌局开始重新绑定
                                PublicMessage = "游戏已经开始";
                                PlayerList = Pubfunc.StringToObject(str.Substring(2)) as List<PlayerInfo>;
                                break;
                            // Marks only the asked player with bShowDrumSpring; "12" and "13"
                            // later clear it.
                            case "02": //询问鼓春
                                var player = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                PublicMessage = "鼓春询问（" + player.UserName + "）";
                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == player.UserNo)
                                    {
                                        item.bShowDrumSpring = true;
                                        break;
                                    }
                                }
                                break;
                            case "03":
                                break;
                            case "04": //客户端自己链接地址
                                // The payload is the plain endpoint text, not a serialized object.
                                _myRemoteEndPoint = str.Substring(2);
                                break;
                            case "05": //接收玩家出牌信息

                                // The sender's whole PlayerInfo arrives; its cards with IsSelected
                                // set to 1 are the ones just played, the same flag the local
                                // selection handlers set before "05" is sent.
                                var pPlayer = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                Player.LastOutPlayer = pPlayer;
                                Player.CurrentOutCardList = new ObservableCollection<CardInfo>(pPlayer.CardList.Where(card => card.IsSelected == 1));

                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == pPlayer.UserNo)
                                    {
                                        // Leaves the matching player with only the cards not in
                                        // CurrentOutCardList, as decided by CardInfo's equality.
                                        item.CardList = new ObservableCollection<CardInfo>(pPlayer.CardList.Except(Player.CurrentOutCardList));
                                        break;
                                    }
                                }
                                break;
                            case "06": //房间人数已满
                                // Invoke waits until the message box is closed, and the process
                                // then exits.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    MessageBox.Show("房间人数已满");
                                }));
                                GC.Collect();
                                //释放资源
                                Environment.Exit(0);
                                break;
                            case "07":
                                // The payload type depends on local state: while Player.IsRun is
                                // set it is a bare UserNo marked as dropped and put into trustee
                                // mode, otherwise it is a serialized player list.
                                if (Player.IsRun)
                                {
                                    foreach (var item in PlayerList)
                                    {
                                        if (item.UserNo == str.Substring(2))
                                        {
                                            item.IsDropLine = true;
                                            item.IsTrustee = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    PlayerList = Pubfunc.StringToObject(str.Substring(2)) as List<PlayerInfo>;
                                }
                                break;
                            case "08":
                                // Commands "08", "09", "10", "12", "13", "19", "20" and "99" all
                                // find the one list entry with the payload's UserNo and change a
                                // single flag or name; if no entry matches, nothing changes.
                                var winner = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == winner.UserNo)
                                    {
                                        item.IsWinner = true;
                                        PublicMessage = item.UserName + "获胜";
                                        break;
                                    }
                                }
                                break;
                            case "09":
                                var Readyplayer = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == Readyplayer.UserNo)
                                    {
                                        item.IsReady = true;
                                        break;
                                    }
                                }
                                break;
                            case "10":
                                var Trusteeplayer = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == Trusteeplayer.UserNo)
                                    {
                                        item.IsTrustee = true;
                                        break;
                                    }
                                }
                                break;
                            case "12":
                                var DrumSpringplayer = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == DrumSpringplayer.UserNo)
                                    {
                                        item.bShowDrumSpring = false;
                                        item.IsDrumSpring = true;
                                        PublicMessage = item.UserName + "鼓春";
                                        break;
                                    }
                                }
                                break;
                            case "13":
                                var NotDrumSpring = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == NotDrumSpring.UserNo)
                                    {
                                        item.bShowDrumSpring = false;
                                        break;
                                    }
                                }
                                break;
                            case "15": //下一局开始
                                // Starts a new turn: clears the message and the play flag, marks
                                // nobody as playing and drops the local selection before marking
                                // the player named in the payload.
                                PublicMessage = null;
                                bOutCard = false;
                                Array.ForEach(PlayerList.ToArray(), temp => temp.IsPlaying = false);
                                Array.ForEach(Player.CardList.ToArray(), temp => temp.IsSelected = 0);
                                var NextPlaying = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;

                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == NextPlaying.UserNo)
                                    {
                                        item.IsPlaying = true;
                                        // bNotOutCard is false only when the next player made the
                                        // last play themselves, meaning everyone else passed and
                                        // that player must lead. Example: if A played and B is
                                        // next, LastOutPlayer is A, not B, so it is true.
                                        if (NextPlaying.LastOutPlayer != null && NextPlaying.LastOutPlayer.UserNo == NextPlaying.UserNo)
                                            bNotOutCard = false;
                                        else
                                            bNotOutCard = true;
                                        break;
                                    }
                                }
                                break;
                            case "16": //版本不匹配
                                // Same exit path as "06": a blocking message box, then the process
                                // ends.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    MessageBox.Show("当前程序和服务端版本不匹配");

                                }));
                                GC.Collect();
                                //释放资源
                                Environment.Exit(0);
                                break;
                            case "19":
                                var CancelReadyplayer = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == CancelReadyplayer.UserNo)
                                    {
                                        item.IsReady = false;
                                        break;
                                    }
                                }
                                break;
                            case "20":
                                var CancelTrusteeplayer = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == CancelTrusteeplayer.UserNo)
                                    {
                                        item.IsTrustee = false;
                                        break;
                                    }
                                }
                                break;
                            case "21":
                                break;
                            case "22":
                                PlayerList = Pubfunc.StringToObject(str.Substring(2)) as List<PlayerInfo>;
                                break;
                            case "99":
                                var userPlayer = Pubfunc.StringToObject(str.Substring(2)) as PlayerInfo;
                                foreach (var item in PlayerList)
                                {
                                    if (item.UserNo == userPlayer.UserNo)
                                    {
                                        item.UserName = userPlayer.UserName;
                                        break;
                                    }
                                }
                                break;

                        }
                    }

                    //如果数据还有没解析的
                    if(msgParser.DuoYvBytes!=null)
                        recBuffer = msgParser.DuoYvBytes;
                    else
                        recBuffer=new byte[0];
                    // When at least a header remains, the next length is read so the while
                    // condition can decide whether another whole message is already buffered;
                    // otherwise the inner loop ends and the outer loop waits on Receive.
                    if (!(recBuffer.Length < 6))
                    {
                        msgParser = MessageXieYi.FromBytes(recBuffer);
                        iMessageContentLength = msgParser.MessageContentLength;
                    }
                    else
                    {
                        break;
                    }
                }
                }
                catch (Exception ex)
                {
                    // Any parse or handling error is logged and shown, and the receive thread
                    // stops for good.
                    Pubfunc.WriteLog(ex.Message, "UserLog");
                    PublicMessage = ex.Message;
                    return;
                }
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        private void SendMsg(string sendMsg)
        {
            // When the socket is not connected the message is dropped, and only a log entry and
            // PublicMessage report it.
            if (socketclient.Connected)
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sendMsg);
                // Wraps the UTF-8 text in the same framing that ThreadReceive parses, with both
                // leading header values set to 0.
                MessageXieYi msg = new MessageXieYi(0,0,bytes);
                socketclient.Send(msg.ToBytes());
            }
            else
            {
                Pubfunc.WriteLog("无法连接服务器\r\n\n","UserLog");
                PublicMessage = "无法连接服务器\r\n\n";
            }
        }
        /// <summary>
        /// 鼠标经过
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown)
                if (sender is Border)
                {
                    var card = (sender as Border).DataContext as CardInfo;
                    if (card != null && card.IsChanged == false)
                    {
                        card.IsSelected = card.IsSelected == 1 ? 0 : 1;
                        card.IsChanged = true;
                    }
                }
        }
        /// <summary>
        /// Preview events fire before child controls handle the press, so the drag starts wherever
        /// the press lands inside the card area.
        /// </summary>
        private void ItemsControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;
        }
        private void ItemsControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A plain click toggles the card under the pointer unless the drag already toggled it.
            if (_isMouseDown)
                if (e.OriginalSource is Image)
                {
                    var card = (e.OriginalSource as Image).DataContext as CardInfo;
                    if (card != null && card.IsChanged == false)
                    {
                        card.IsSelected = card.IsSelected == 1 ? 0 : 1;
                        card.IsChanged = true;
                    }
                }
            _isMouseDown = false;
            // IsChanged is cleared on all cards so the next drag can toggle them again.
            Array.ForEach(Player.CardList.ToArray(), card => card.IsChanged = false);
            List<int> current = new List<int>();
            // An earlier play by someone else must be beaten; if there is none, or the last play
            // was the local player's own, any valid combination may be led.
            if (Player.LastOutPlayer != null && Player.LastOutPlayer.UserNo != Player.UserNo)
                current = Player.CurrentOutCardList.Select(tmp => tmp.CardNum).ToList();
            // The selected card numbers are sorted ascending before being checked, so CardHelper
            // always gets them in order.
            List<int> mine = new List<int>(Player.CardList.Where(item => item.IsSelected == 1).OrderBy(item => item.CardNum).Select(item => item.CardNum));
            if (current.Count == 0)
                bOutCard = CardHelper.IsValid(mine);
            else
                bOutCard = CardHelper.CanOutCard(current, mine);

        }
        /// <summary>
        /// 出牌
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OutCard_Click(object sender, RoutedEventArgs e)
        {
            // IsPlaying is cleared locally before sending, and the whole Player, with its selected
            // cards, is sent under command "05".
            Player.IsPlaying = false;
            SendMsg("05" + Pubfunc.ObjectToString(Player));
        }
        /// <summary>
        /// 自动出牌
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears every selection first so only the suggested cards end up selected.
                Array.ForEach(Player.CardList.ToArray(), card => card.IsSelected = 0);
                List<int> current = new List<int>();
                if (Player.LastOutPlayer != null && Player.LastOutPlayer.UserNo != Player.UserNo)
                    current = Player.CurrentOutCardList.Select(tmp => tmp.CardNum).ToList();
                List<int> mine = new List<int>(Player.CardList.OrderBy(item => item.CardNum).Select(item => item.CardNum));
                // The result is a list of card numbers; an empty list means no suggestion and
                // leaves the play flag off.
                List<int> newList = CardHelper.AutoPlayCard(current, mine);
                if (newList.Count > 0)
                {
                    // Each number selects one card not yet selected, so repeated numbers pick
                    // distinct cards. Example: for [5, 5] with two cards of number 5, the first
                    // pass selects one and the second skips it and selects the other.
                    foreach (int i in newList)
                    {
                        foreach (var item in Player.CardList)
                        {
                            if (i == item.CardNum && item.IsSelected == 0)
                            {
                                item.IsSelected = 1;
                                break;
                            }
                        }
                    }
                    bOutCard = true;
                }
                else
                    bOutCard = false;
            }
            catch (Exception ex)
            {
                // An error from the helper is only shown; any cards already selected stay
                // selected.
                PublicMessage = ex.Message;
            }
        }
        /// <summary>
        /// 准备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ready_Click(object sender, RoutedEventArgs e)
        {
            // The ready, cancel-ready, trustee, cancel-trustee, drum-spring, decline and pass
            // buttons send a bare command code with no payload; the server's "09", "19", "10",
            // "20", "12", "13" and "15" replies update the flags.
            SendMsg("09");
        }
        /// <summary>
        /// 取消准备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelReady_Click(object sender, RoutedEventArgs e)
        {
            SendMsg("19");
        }
        /// <summary>
        /// 托管
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Trustee_Click(object sender, RoutedEventArgs e)
        {
            SendMsg("10");
        }
        /// <summary>
        /// 取消托管
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelTrustee_Click(object sender, RoutedEventArgs e)
        {
            SendMsg("20");
        }
        /// <summary>
        /// 鼓春
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DrumSpring_Click(object sender, RoutedEventArgs e)
        {
            SendMsg("12");
        }

        private void NotDrumSpring_Click(object sender, RoutedEventArgs e)
        {
            SendMsg("13");
        }

        /// <summary>
        /// 不出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotOutCard_Click(object sender, RoutedEventArgs e)
        {
            // Passing sends "21"; an incoming "21" is ignored here, and the next turn arrives as
            // "15".
            SendMsg("21");
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Environment.Exit ends the whole process, which also stops the receive and dealing
            // threads.
            GC.Collect();
            //释放资源
            Environment.Exit(0);
        }

        #endregion
    }
}
