/*
 * Blinks two labels red while their alarm flags are set and beeps for alarms that also have their
 * sound flag set. Run stores the labels, clears the flags and starts a background thread running
 * Work. Other code sets the internal flags and calls Beep, and the worker reads them. Each pass of
 * the worker toggles the blink phase every 250 ms, or beeps or sleeps briefly in between, and then
 * plays any one-off beep request. Stop clears threadWork, and the loop exits at its next check.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

namespace WinOxy
{
    class Alarms
    {
        /// <summary>
        /// The sound flags below only take effect while the matching alarm flag is also set.
        /// </summary>
        internal bool pulseAlarm;
        internal bool soundPulseAlarm;
        internal bool saturAlarm;
        internal bool soundSaturAlarm;

        /// <summary>
        /// Holds the thread Run started last, which Work compares against itself.
        /// </summary>
        Thread ioThread;
        bool threadWork;

        /// <summary>
        /// Environment.TickCount value at the last blink toggle, in milliseconds.
        /// </summary>
        int tickCount;
        Label wndPulse;
        Label wndSatur;
        /// <summary>
        /// Current blink phase, where true means the label is shown red.
        /// </summary>
        bool fillPulse;
        bool fillSatur;

        bool bBeep;     // boolean flag
        int iFrequency; // passed in parameter
        int iDuration;  // passed in parameter

        /// <summary>
        /// On failure, shows the error in a message box and returns false. The labels are stored
        /// before the thread starts because Work reads them.
        /// </summary>
        internal bool Run(Label wndPulse, Label wndSatur)
        {

            this.wndPulse = wndPulse;
            this.wndSatur = wndSatur;

            pulseAlarm = false;
            soundPulseAlarm = false;
            saturAlarm = false;
            soundSaturAlarm = false;
            // A second ago, so the first pass toggles at once whatever the tick counter reads.
            tickCount = Environment.TickCount - 1000;

            try
            {
                ThreadStart threadDelegate = new ThreadStart(Work);
                ioThread = new Thread(threadDelegate);
                ioThread.Name = "OxyAlarmsIOThread";
                ioThread.Priority = ThreadPriority.Normal;
                // A background thread does not keep the process alive once the foreground threads
                // end.
                ioThread.IsBackground = true;

                // Set before Start so that the new loop's first check passes.
                threadWork = true;
                ioThread.Start();
            }
            catch (Exception e)
            {
                MessageBox.Show(ToString() + " Exception: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only signals the worker and does not wait for it, so the loop ends after any beep or
        /// sleep in progress. Returns true if Run never created a thread.
        /// </summary>
        internal bool Stop()
        {
            if (ioThread == null) return true;

            try
            {
                if (ioThread.IsAlive)
                {
                    threadWork = false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(ToString() + " Exception: " + e.Message);
                return false;
            }
            return true;
        }

        void Work()
        {
            // A loop whose thread a later Run has replaced ends, even if it missed the Stop between.
            while (threadWork && ioThread == Thread.CurrentThread)
            {
                try
                {
                    int tickCurrent = Environment.TickCount;
                    // Int subtraction stays correct when Environment.TickCount wraps around.
                    int tickDelta = tickCurrent - tickCount;

                    // Example: last toggle at 10000 and now 10260 gives a delta of 260, so both
                    // labels update and tickCount becomes 10260. An alarmed label then alternates
                    // red and normal, about 500 ms per cycle.
                    if (tickDelta > 250)  // 250ms
                    {
                        tickCount = tickCurrent;

                        // With the alarm off, the phase is forced false, so the label returns to
                        // the normal colour at the next toggle.
                        if (pulseAlarm) fillPulse = !fillPulse;
                        else fillPulse = false;

                        if (fillPulse)
                        {
                            setBackColor(wndPulse, Color.Red);
                        }
                        else
                        {
                            setBackColor(wndPulse, SystemColors.Control);
                        }

                        if (saturAlarm) fillSatur = !fillSatur;
                        else fillSatur = false;

                        if (fillSatur)
                        {
                            setBackColor(wndSatur, Color.Red);
                        }
                        else
                        {
                            setBackColor(wndSatur, SystemColors.Control);
                        }

                    }
                    else if ((pulseAlarm && soundPulseAlarm) || (saturAlarm && soundSaturAlarm))
                    {
                        Console.Beep(1000, 100);
                        Thread.Sleep(25);
                    }
                    else
                    {
                        // A short sleep stops the loop spinning while still checking the 250 ms
                        // mark often.
                        Thread.Sleep(4);
                    }

                    if (bBeep)
                    {
                        // Cleared first, so a request made during the beep is played next.
                        bBeep = false;
                        Console.Beep(iFrequency, iDuration);
                    }

                }
                catch (ThreadAbortException e)
                {
                    MessageBox.Show(ToString() + " ThreadAbortException: " + e.Message);
                }
                catch (StackOverflowException e)
                {
                    MessageBox.Show(ToString() + " StackOverflowException: " + e.Message);
                }
                catch (TimeoutException e)
                {
                    MessageBox.Show(ToString() + " TimeoutException: " + e.Message);
                }
                catch (InvalidOperationException e)
                {
                    MessageBox.Show(ToString() + " InvalidOperationException: " + e.Message);
                }
                catch (Exception e)
                {
                    MessageBox.Show(ToString() + " Exception: " + e.Message);
                }
            }
        }

        /// <summary>
        /// The labels belong to the window's thread: the colour is set there once the label has a
        /// window.
        /// </summary>
        void setBackColor(Label wnd, Color color)
        {
            if (wnd.InvokeRequired)
            {
                // BeginInvoke queues the change on the window's thread without waiting for it.
                wnd.BeginInvoke(new MethodInvoker(delegate { wnd.BackColor = color; }));
            }
            else
            {
                wnd.BackColor = color;
            }
        }

        /// <summary>
        /// Stores a request for one beep that the worker plays on its next pass. A second call
        /// before then overwrites the first. The request stays pending until a running worker plays
        /// it.
        /// </summary>
        internal void Beep(int frequency, int duration)
        {
            iFrequency = frequency;
            iDuration = duration;
            bBeep = true;
        }

    }
}
