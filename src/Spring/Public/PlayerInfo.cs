/*
 * Holds player state that is binary-serialized and sent between server and clients, and raises
 * PropertyChanged from every setter through OnPropertyChanged. NextPlayer and LastOutPlayer point
 * at other PlayerInfo objects, so serializing one player also carries the players it links to.
 * Because the serializer keeps shared references, a ring of players formed by NextPlayer comes
 * back as a ring rather than as separate copies.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Spring.Public
{
    /// <summary>
    /// 玩家信息：UserNo 是服务端看到的客户端链接地址
    /// </summary>
    [Serializable]
    public class PlayerInfo : INotifyPropertyChanged
    {
        string _UserNo;
        string _UserName;
        /// <summary>
        /// Both card collections start out empty rather than null.
        /// </summary>
        ObservableCollection<CardInfo> _CardList = new ObservableCollection<CardInfo>();
        ObservableCollection<CardInfo> _CurrentOutCardList = new ObservableCollection<CardInfo>();
        PlayerInfo _NextPlayer;
        PlayerInfo _LastOutPlayer;
        bool _bShowPlayer, _bShowDrumSpring, _IsDrumSpring, _IsReady, _IsTrustee, _IsDropLine, _IsPlaying, _IsWinner, _IsRun;

        /// <summary>
        /// Keeping handlers out of the serialized graph means subscribers do not have to be
        /// serializable and are not carried along with the player.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter calls this, so the event fires even when a value is unchanged, but only if
        /// a handler is attached.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string UserNo { get { return _UserNo; } set { _UserNo = value; OnPropertyChanged("UserNo"); } }
        public string UserName { get { return _UserName; } set { _UserName = value; OnPropertyChanged("UserName"); } }
        /// <summary>
        /// Assigning null stores a new empty collection instead, so code reading CardList need not
        /// check for null.
        /// </summary>
        public ObservableCollection<CardInfo> CardList { get { return _CardList; } set { _CardList = value ?? new ObservableCollection<CardInfo>(); OnPropertyChanged("CardList"); } }
        public ObservableCollection<CardInfo> CurrentOutCardList { get { return _CurrentOutCardList; } set { _CurrentOutCardList = value; OnPropertyChanged("CurrentOutCardList"); } }
        public PlayerInfo NextPlayer { get { return _NextPlayer; } set { _NextPlayer = value; OnPropertyChanged("NextPlayer"); } }
        public PlayerInfo LastOutPlayer { get { return _LastOutPlayer; } set { _LastOutPlayer = value; OnPropertyChanged("LastOutPlayer"); } }
        public bool bShowPlayer { get { return _bShowPlayer; } set { _bShowPlayer = value; OnPropertyChanged("bShowPlayer"); } }
        public bool bShowDrumSpring { get { return _bShowDrumSpring; } set { _bShowDrumSpring = value; OnPropertyChanged("bShowDrumSpring"); } }
        public bool IsDrumSpring { get { return _IsDrumSpring; } set { _IsDrumSpring = value; OnPropertyChanged("IsDrumSpring"); } }
        public bool IsReady { get { return _IsReady; } set { _IsReady = value; OnPropertyChanged("IsReady"); } }
        public bool IsTrustee { get { return _IsTrustee; } set { _IsTrustee = value; OnPropertyChanged("IsTrustee"); } }
        public bool IsDropLine { get { return _IsDropLine; } set { _IsDropLine = value; OnPropertyChanged("IsDropLine"); } }
        public bool IsPlaying { get { return _IsPlaying; } set { _IsPlaying = value; OnPropertyChanged("IsPlaying"); } }
        public bool IsWinner { get { return _IsWinner; } set { _IsWinner = value; OnPropertyChanged("IsWinner"); } }
        public bool IsRun { get { return _IsRun; } set { _IsRun = value; OnPropertyChanged("IsRun"); } }
    }
}
