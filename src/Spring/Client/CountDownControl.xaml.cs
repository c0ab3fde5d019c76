/*
 * Runs a one-second countdown shown in SecondArea. Loading builds the timer and a ProcessCount
 * from the displayed seconds. Becoming visible restarts the count from 30. Each tick raises
 * CountDown, updating the text while a handler returns true and stopping the timer otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Spring.Client
{
    /// <summary>
    /// CountDownControl.xaml 的交互逻辑
    /// </summary>
    public partial class CountDownControl : UserControl
    {
        /// <summary>
        /// Created in UserControl_Loaded but started only by the visibility handler, which does
        /// nothing while this is still null.
        /// </summary>
        DispatcherTimer timer;
        ProcessCount processCount;
        public CountDownControl()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            //处理进度
            int i_second = Convert.ToInt32(this.SecondArea.Text);
            // Convert.ToInt32 above throws FormatException if SecondArea does not hold an integer.
            this.processCount = new ProcessCount(i_second);
            this.CountDown += processCount.ProcessCountDown;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (this.OnCountDown())
            {
                this.SecondArea.Text = this.processCount.GetSecond();
            }
            else
            {
                // Once stopped, the timer stays stopped until the control is shown again, since
                // only the visibility handler starts it.
                timer.Stop();
            }
        }


        public delegate bool CountDownHandler();
        public event CountDownHandler CountDown;

        /// <summary>
        /// 触发处理进度
        /// </summary>
        /// <returns>如果事件为空返回false，否则返回事件处理结果</returns>
        public bool OnCountDown()
        {
            if (this.CountDown != null)
                return this.CountDown();
            return false;
        }
        /// <summary>
        /// 显隐事件
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible && this.timer != null)
            {
                this.SecondArea.Text = "30";
                int s = Convert.ToInt32(this.SecondArea.Text);
                // The old instance is unsubscribed first; otherwise both would run on every tick
                // and only the last handler's result would decide whether the timer continues.
                this.CountDown -= processCount.ProcessCountDown;
                this.processCount = new ProcessCount(s);
                this.CountDown += processCount.ProcessCountDown;
                this.timer.Start();
            }
            else if (this.timer != null)
            {
                this.timer.Stop();
            }
        }

    }
}
