/*
 * Judges plays given as lists of card numbers. IsValid checks a play's shape, CanOutCard builds on
 * it to compare two plays, and AutoPlayCard returns the first of Plays' ascending candidates that
 * CanOutCard accepts.
 */
using System.Collections.Generic;
using System.Linq;

namespace Spring.Public
{
    /// <summary>
    /// 出牌规则：单张、对子、三张、炸弹（四张）、顺子（五张以上连续，最大到 A）
    /// </summary>
    public static class CardHelper
    {
        /// <summary>
        /// 牌型是否有效
        /// </summary>
        public static bool IsValid(List<int> mine)
        {
            if (mine.Count == 0)
                return false;
            if (mine.Count <= 4)
                return mine.All(num => num == mine[0]);
            List<int> sorted = mine.OrderBy(num => num).ToList();
            // Value minus position stays constant only for a run with no gaps or repeats: 10..14
            // gives all 10s, while 3,4,4,5,6 gives 3,3,2,2,2. The cap at 14 keeps the 2 and the
            // jokers out of runs.
            return sorted.Last() <= 14 && sorted.Select((num, i) => num - i).Distinct().Count() == 1;
        }

        /// <summary>
        /// mine 能否压过 current：同牌型同张数且更大，或者炸弹压非炸弹
        /// </summary>
        public static bool CanOutCard(List<int> current, List<int> mine)
        {
            if (!IsValid(mine))
                return false;
            // Plays of equal size compare only their highest card, so 4-8 beats 3-7 whatever the
            // order.
            if (mine.Count == current.Count)
                return mine.Max() > current.Max();
            return mine.Count == 4 && current.Count != 4;
        }

        /// <summary>
        /// 提示：从整手牌 mine 中找出能压过 current 的最小出法，没有时返回空列表
        /// </summary>
        public static List<int> AutoPlayCard(List<int> current, List<int> mine)
        {
            if (current.Count == 0)
                return mine.Count == 0 ? new List<int>() : new List<int> { mine.Min() };
            // Same-size plays are tried first and bombs second, so a longer run is never
            // suggested.
            return Plays(mine, current.Count).Concat(Plays(mine, 4))
                .FirstOrDefault(play => CanOutCard(current, play)) ?? new List<int>();
        }

        /// <summary>
        /// 手牌中张数为 count 的出法，从小到大
        /// </summary>
        static IEnumerable<List<int>> Plays(List<int> mine, int count)
        {
            foreach (int num in mine.Distinct().OrderBy(num => num))
            {
                if (count <= 4 && mine.Count(n => n == num) >= count)
                    yield return Enumerable.Repeat(num, count).ToList();
                else if (count > 4 && Enumerable.Range(num, count).All(mine.Contains))
                    yield return Enumerable.Range(num, count).ToList();
            }
        }
    }
}
