/*
 * Clamps samples to the configured range, then shifts them down by either a running mean or a
 * fixed centre value, and reports how far the shifted values spread. RemoveIsoline works fragment
 * by fragment: it keeps a circular history of clamped samples across calls and restarts that
 * history when told a fragment is the first. GetDifference handles one channel column of a
 * two-dimensional block and uses only that block's mean. Both methods overwrite the shared min and
 * max fields, so calls on one instance should not overlap.
 */
using System;

namespace WinOxy
{
    class Isoline
    {
        /// <summary>
        /// Circular history of recent clamped samples. Cleared slots hold -max, so while max is
        /// positive they fail the "&gt; 0" checks and stay out of the mean and the range scan.
        /// </summary>
        private short[] cicle_buffer;
        private int buffer_length = 250;
        /// <summary>
        /// Next write slot in the circular history; it wraps back to 0 at buffer_length.
        /// </summary>
        private short counter;
        private short min;
        private short max = Config.MAX_VALUE;

 
       
        internal Isoline()
        {
            // The configured interval replaces the 250 default before the array is sized from it.
            buffer_length = Config.IsolineCorrectionInterval;
            cicle_buffer = new short[buffer_length];
            clearCicleBuffer();
        }

        /// <summary>
        /// Callers must set max first, because every slot is filled with -max.
        /// </summary>
        private void clearCicleBuffer()
        {
            for (int i = 0; i < buffer_length; i++)
            {
                cicle_buffer[i] = (short)(-max);
            }
        }
        /// <summary>
        /// Stores the clamped fragment in the history, then shifts the fragment in place. It
        /// returns the shifted history's maximum for a first fragment, and its max-minus-min span
        /// otherwise.
        /// </summary>
        internal short RemoveIsoline(short[] samples, int index, int length, bool bFirstFragment)
        {
            if (bFirstFragment)
            {
                counter = 0;
                // max is reset before clearCicleBuffer runs, so cleared slots get -MAX_VALUE and
                // not the last scan's maximum.
                max = Config.MAX_VALUE;
                min = 0;
                buffer_length = Config.IsolineCorrectionInterval;
                cicle_buffer = new short[buffer_length];
                clearCicleBuffer();
            }
            for (int c = index; c < index + length; c++)
            {
                if (samples[c] < Config.MIN_VALUE)
                {
                    samples[c] = Config.MIN_VALUE;
                }
                if (samples[c] > Config.MAX_VALUE)
                {
                    samples[c] = Config.MAX_VALUE;
                }

                // The history keeps the clamped value, not the shifted one, so later means stay in
                // raw units.
                cicle_buffer[counter++] = samples[c];
                if (counter >= buffer_length)
                {
                    counter = 0;
                }
            }

            // The mean covers the whole history, including samples from earlier fragments, not
            // just this fragment.
            short difference = mean();

            if (Config.IsolineCorrection)
            {
                for (int c = index; c < index + length; c++)
                {          
                    samples[c] -= difference;
                }  
            }          
            else
            {
                for (int c = index; c < index + length; c++)
                {
                    samples[c] -= Config.CENTER_VALUE;
                } 
            }           
            // Rescans the full history, not just this fragment, applying the same shift to each
            // positive slot.
            max = 0;
            min = Config.MAX_VALUE;
            for (int c = 0; c < buffer_length; c++)
            {
                if (cicle_buffer[c] > 0)
                {
                    if (Config.IsolineCorrection)
                    {
                        if (cicle_buffer[c] - difference < min)
                        {
                            min = (short)(cicle_buffer[c] - difference);
                        }
                        if (cicle_buffer[c] - difference > max)
                        {
                            max = (short)(cicle_buffer[c] - difference);
                        }
                    }
                    else
                    {
                        if (cicle_buffer[c] - Config.CENTER_VALUE < min)
                        {
                            min = (short)(cicle_buffer[c] - Config.CENTER_VALUE);
                        }
                        if (cicle_buffer[c] - Config.CENTER_VALUE > max)
                        {
                            max = (short)(cicle_buffer[c] - Config.CENTER_VALUE);
                        }

                    }
                }
            }            
            if (bFirstFragment)
            {
                return max;
            }
            else
            {
                return (short)Math.Abs(max - min);
            }           
        }

        /// <summary>
        /// Averages the positive history slots with integer division. For example, 100, 200, 301
        /// and two cleared slots give 601 / 3 = 200.
        /// </summary>
        private short mean()
        {
            int sum = 0;
            int count = 0;
            for (int c = 0; c < buffer_length; c++)
            {
                if (cicle_buffer[c] > 0)
                { 
                    sum += cicle_buffer[c];
                    count++;
                }
            }
            if (count != 0)
            {
                return (short)(sum / count);
            }
            // This line is reached only when no slot counted, so sum is still 0.
            return (short)sum;  
        }

        /// <summary>
        /// Shifts one channel column of rows index to index+length-1 in place and returns the
        /// shifted values' max-minus-min span.
        /// </summary>
        internal short GetDifference(short[,] buffer, int channel, int index, int length)
        {
            max = 0;
            min = Config.MAX_VALUE;          
            short difference = 0;
            // This mean uses only positive raw values from this block, and it is taken before
            // clamping.
            if (Config.IsolineCorrection)
            {
                int sum = 0;
                int count = 0;
                for (int c = index; c < index + length; c++)
                {
                    if (buffer[c, channel] > 0)
                    {
                        sum += buffer[c, channel];
                        count++;
                    }
                }
                if (count != 0)
                {
                    difference = (short)(sum / count);
                }
            }
            for (int c = index; c < index + length; c++)
            {
                if (buffer[c, channel] < Config.MIN_VALUE)
                {
                    buffer[c, channel] = Config.MIN_VALUE;
                }
                if (buffer[c, channel] > Config.MAX_VALUE)
                {
                    buffer[c, channel] = Config.MAX_VALUE;
                }
                if (Config.IsolineCorrection)
                {
                    buffer[c, channel] -= difference;
                }
                else
                {
                    buffer[c, channel] -= Config.CENTER_VALUE; 
                }
                if (buffer[c, channel] < min)
                {
                    min = buffer[c, channel];
                }
                if (buffer[c, channel] > max)
                {
                    max = buffer[c, channel];
                }               
            }
            // For example, values 10 and 30, both within the clamp range, give a mean of 20. They
            // shift to -10 and 10, so the span is 20.
            return (short)Math.Abs(max - min);
        }
    }
}
