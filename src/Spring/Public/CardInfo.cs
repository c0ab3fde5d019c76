/*
 * Represents one card whose four property setters each raise PropertyChanged with the property's
 * name, so a bound view can follow changes.
 */
using System;
using System.ComponentModel;

namespace Spring.Public
{
    /// <summary>
    /// 一张牌：CardNum 3-10，J 11，Q 12，K 13，A 14，2 15，小王 16，大王 17
    /// </summary>
    [Serializable]
    public class CardInfo : INotifyPropertyChanged
    {
        int _CardNum;
        /// <summary>
        /// IsSelected and IsTop are ints; where the other code shows selection, 1 marks a selected
        /// card and 0 an unselected one.
        /// </summary>
        int _IsSelected;
        bool _IsChanged;
        int _IsTop;

        /// <summary>
        /// NonSerialized on the event's backing field keeps subscribers out of binary
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public int CardNum
        {
            get { return _CardNum; }
            // The event is raised even when the new value equals the old one.
            set { _CardNum = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CardNum")); }
        }
        public int IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected")); }
        }
        public bool IsChanged
        {
            get { return _IsChanged; }
            set { _IsChanged = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChanged")); }
        }
        public int IsTop
        {
            get { return _IsTop; }
            set { _IsTop = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsTop")); }
        }
    }
}
