/*
 * Tests the shared helpers with xUnit: a round trip of two linked players through Pubfunc, the
 * frame-splitting loop over a buffer holding two frames and part of a third, the CardHelper play
 * rules, and the ProcessCount countdown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Spring.Client;
using Spring.Public;
using Xunit;

namespace Spring.Tests
{
    public class PubfuncTests
    {
        [Fact]
        public void PlayerRingSurvivesRoundTripWithHandlerAttached()
        {
            var a = new PlayerInfo { UserNo = "127.0.0.1:1", UserName = "甲" };
            var b = new PlayerInfo { UserNo = "127.0.0.1:2", NextPlayer = a };
            a.NextPlayer = b;
            a.CardList.Add(new CardInfo { CardNum = 17, IsSelected = 1 });
            var seen = new List<string>();
            // These handlers capture a local list. The round trip works because the NonSerialized
            // event fields on the player and the card keep the handlers out of the stream.
            a.PropertyChanged += (s, e) => seen.Add(e.PropertyName);
            a.CardList[0].PropertyChanged += (s, e) => seen.Add(e.PropertyName);
            a.CardList.CollectionChanged += (s, e) => seen.Add("CardList");

            // a and b point at each other. The asserts check that the ring comes back as the same
            // two deserialized objects, not as extra copies.
            var list = (List<PlayerInfo>)Pubfunc.StringToObject(Pubfunc.ObjectToString(new List<PlayerInfo> { a, b }));

            Assert.Equal("甲", list[0].UserName);
            Assert.Same(list[1], list[0].NextPlayer);
            Assert.Same(list[0], list[1].NextPlayer);
            Assert.Equal(1, list[0].CardList.Single(card => card.CardNum == 17).IsSelected);
            // A plain string also makes the round trip, which is how a player name is carried.
            Assert.Equal("名字", Pubfunc.StringToObject(Pubfunc.ObjectToString("名字")));
        }
    }

    public class MessageXieYiTests
    {
        [Fact]
        public void BufferWithTwoFramesAndPartOfThirdIsReadAsThreadReceiveDoes()
        {
            // Builds what one receive could hold: two full frames, then seven bytes of the third
            // frame, which are its six-byte header and one of its two payload bytes.
            byte[] first = new MessageXieYi(0, 0, Encoding.UTF8.GetBytes("04127.0.0.1:5")).ToBytes();
            byte[] second = new MessageXieYi(0, 0, Encoding.UTF8.GetBytes("15鼓春")).ToBytes();
            byte[] third = new MessageXieYi(0, 0, Encoding.UTF8.GetBytes("21")).ToBytes();
            byte[] recBuffer = CombineBytes.ToArray(first, 0, first.Length, second, 0, second.Length);
            recBuffer = CombineBytes.ToArray(recBuffer, 0, recBuffer.Length, third, 0, 7);

            var texts = new List<string>();
            var msg = MessageXieYi.FromBytes(recBuffer);
            // The loop stops when the buffer holds less payload than the header announces. This is
            // the same test that makes FromBytes leave MessageContent null.
            while (!((recBuffer.Length - 6) < msg.MessageContentLength))
            {
                texts.Add(Encoding.UTF8.GetString(msg.MessageContent));
                recBuffer = msg.DuoYvBytes ?? new byte[0];
                if (recBuffer.Length < 6)
                    break;
                msg = MessageXieYi.FromBytes(recBuffer);
            }

            Assert.Equal(new[] { "04127.0.0.1:5", "15鼓春" }, texts);
            // The header of the partial third frame is already readable, showing length 2 with one
            // payload byte present.
            Assert.Equal(2, msg.MessageContentLength);
            // Appending the last byte completes the frame. Nothing follows it, so DuoYvBytes stays
            // null.
            recBuffer = CombineBytes.ToArray(recBuffer, 0, recBuffer.Length, third, 7, third.Length - 7);
            msg = MessageXieYi.FromBytes(recBuffer);
            Assert.Equal("21", Encoding.UTF8.GetString(msg.MessageContent));
            Assert.Null(msg.DuoYvBytes);
        }
    }

    public class CardHelperTests
    {
        static List<int> L(params int[] nums) => nums.ToList();

        [Fact]
        public void ValidKinds()
        {
            Assert.True(CardHelper.IsValid(L(17)));
            Assert.True(CardHelper.IsValid(L(5, 5)));
            Assert.True(CardHelper.IsValid(L(9, 9, 9)));
            Assert.True(CardHelper.IsValid(L(15, 15, 15, 15)));
            Assert.True(CardHelper.IsValid(L(10, 11, 12, 13, 14)));
            Assert.False(CardHelper.IsValid(L()));
            Assert.False(CardHelper.IsValid(L(5, 6)));
            Assert.False(CardHelper.IsValid(L(3, 3, 3, 4)));
            Assert.False(CardHelper.IsValid(L(3, 4, 5, 6)));
            // A run that reaches 15, the 2, fails the cap at 14.
            Assert.False(CardHelper.IsValid(L(11, 12, 13, 14, 15)));
            Assert.False(CardHelper.IsValid(L(3, 4, 4, 5, 6)));
        }

        [Fact]
        public void WhatBeatsWhat()
        {
            Assert.True(CardHelper.CanOutCard(L(8, 8), L(9, 9)));
            Assert.False(CardHelper.CanOutCard(L(9, 9), L(9, 9)));
            Assert.False(CardHelper.CanOutCard(L(8), L(9, 9)));
            // Runs compare by their top card: 8 over 7, whatever the input order.
            Assert.True(CardHelper.CanOutCard(L(7, 6, 5, 4, 3), L(4, 5, 6, 7, 8)));
            Assert.False(CardHelper.CanOutCard(L(4, 5, 6, 7, 8), L(4, 5, 6, 7, 8, 9)));
            // Any bomb beats any non-bomb, even the single 17.
            Assert.True(CardHelper.CanOutCard(L(17), L(3, 3, 3, 3)));
            Assert.True(CardHelper.CanOutCard(L(4, 4, 4, 4), L(5, 5, 5, 5)));
            Assert.False(CardHelper.CanOutCard(L(5, 5, 5, 5), L(17)));
        }

        [Fact]
        public void HintLeadsLowestSingleThenWeakestBeaterThenBombThenNothing()
        {
            // Against 10,10 the pairs are tried in ascending order 5, 9, 12, and 12 is the first
            // to win. Against 13,13 no pair wins, so the bomb of 9s is next. Against a bomb of
            // 10s, the 9s lose and nothing is left.
            var hand = L(3, 5, 5, 9, 9, 9, 9, 12, 12, 17);
            Assert.Equal(L(3), CardHelper.AutoPlayCard(L(), hand));
            Assert.Equal(L(12, 12), CardHelper.AutoPlayCard(L(10, 10), hand));
            Assert.Equal(L(9, 9, 9, 9), CardHelper.AutoPlayCard(L(13, 13), hand));
            Assert.Equal(L(), CardHelper.AutoPlayCard(L(10, 10, 10, 10), hand));
        }
    }

    public class ProcessCountTests
    {
        [Fact]
        public void CountsThirtySecondsDownThenStops()
        {
            var count = new ProcessCount(30);
            // Each of thirty calls succeeds and leaves 29 down to 0. The thirty-first call returns
            // false, and the count stays at 0.
            for (int second = 29; second >= 0; second--)
            {
                Assert.True(count.ProcessCountDown());
                Assert.Equal(second.ToString(), count.GetSecond());
            }
            Assert.False(count.ProcessCountDown());
            Assert.Equal("0", count.GetSecond());
        }
    }
}
