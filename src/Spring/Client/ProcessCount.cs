/*
 * Holds a count of seconds that ProcessCountDown lowers by one per call until it reaches zero, and
 * GetSecond returns the current count as text.
 */
namespace Spring.Client
{
    /// <summary>
    /// 倒计时进度
    /// </summary>
    public class ProcessCount
    {
        int _second;

        public ProcessCount(int second)
        {
            _second = second;
        }

        /// <summary>
        /// 减一秒；已经到零时返回 false
        /// </summary>
        public bool ProcessCountDown()
        {
            // At zero or below, the count is left unchanged.
            if (_second <= 0)
                return false;
            _second--;
            return true;
        }

        public string GetSecond()
        {
            return _second.ToString();
        }
    }
}
