/*
 * Walks a USB data acquisition device through a fixed console demo using the DAQModule native
 * wrappers. It opens the device, chooses the ADC mode, reads per-channel calibration, configures
 * two ADC channels and the sample rate, and reads analog, digital and counter inputs one at a time
 * and in batches. It then drives the DAC and digital outputs, captures a sample block and closes
 * the device. Every wrapper returns a uint treated as success only when zero; a failed call prints
 * a message and the demo carries on, except a failed open, which returns. Voltages are corrected
 * as gain * raw + offset with the coefficients read at the start, and a finally block closes the
 * handle if the normal close was skipped.
 */
using System;

namespace DAQDemo
{
    internal static class MainModule
    {
        [STAThread]
        public static void Main()
        {
            // Any exception from ExeDemo, for example a DllNotFoundException when DAQUSBx64.dll
            // cannot be loaded, is reduced to its message so the exit prompt below is still
            // reached.
            try
            {
                ExeDemo();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Console.ReadLine returns only once a line is entered, which keeps the console window
            // open so the output can be read.
            Console.Write("Please enter any key to exit.");
            Console.ReadLine();
        }

        /// <summary>
        /// Runs the demo steps in a fixed order on one device handle; later steps rely on earlier
        /// ones, since reads use the channels switched on above and every voltage uses the
        /// calibration read at the start.
        /// </summary>
        public static void ExeDemo()
        {
            uint chnNo;
            uint chnOnOff;
            uint chnRang;
            uint rate;
            double pdVolt = 0;
            uint pDgt = 0;
            uint[] pDgts = null;
            uint[] pDgtChnNo = null;
            uint[] pCntChnNo = null;
            // IntPtr.Zero marks that no device is open; the finally block closes only a non-zero
            // handle.
            IntPtr DAQ_Handle = IntPtr.Zero;
            // Calibration arrays are indexed by zero-based channel number. Indices 0-13 are read
            // below, index 14 keeps gain 1, and readings on channel chnNo index them directly.
            double[] AdcCalbGain = new double[15];
            double[] AdcCalbOfst = new double[15];
            // Channel-list buffers like this one hold the count of listed channels in element 0
            // and the zero-based channel numbers from element 1 on, while the matching data array
            // holds one value per listed channel starting at index 0.
            uint[] pADCChl = new uint[16];
            uint[] cnt = null;
            double[] pVolts = new double[15];
            uint pCnter = 0;
            uint SquareSignalPeriod = 0;
            uint uDuty = 0;
            // Room for 1001 samples, one more than the 1000 requested from DAQ_ReadADCEx below.
            double[] pdBlockVolts = new double[1001];
            uint pLen = 0;

            try
            {

                uint result;
                int i;

                // DAQ_Open writes the new handle through the ref argument, and every later call
                // passes that handle back.
                result = DAQModule.DAQ_Open(ref DAQ_Handle);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_Open execution failed.");
                    // Returning here still runs the finally block.
                    return;
                }
                else
                {
                    Console.WriteLine("DAQ_Open succeeded, now device is connected.");
                }

                // The same mode value 2 goes to DAQ_ReadCalibrator below, so the coefficients read
                // there match the mode set here.
                if (0 != DAQModule.DAQ_SetADCMode(DAQ_Handle, 2))
                {
                    Console.WriteLine("DAQ_SetADCMode failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_SetADCMode succeeded, now all ADC channels are in single ended mode.");
                }

                Array.Fill(AdcCalbGain, 1);
                // Each of channels 0 to 13 is reset to gain 1 and offset 0 just before its read,
                // so a read that fails without writing them leaves that channel uncalibrated.
                for (i = 0; i < 14; ++i)
                {
                    AdcCalbGain[i] = 1;
                    AdcCalbOfst[i] = 0;
                    if (0 != DAQModule.DAQ_ReadCalibrator(DAQ_Handle, 2, (uint)i, ref AdcCalbGain[i], ref AdcCalbOfst[i]))
                    {
                        Console.WriteLine("DAQ_ReadCalibrator failed.");
                    }
                    else
                    {
                        // 1 + i turns the zero-based index into the channel number shown to the
                        // user, the same convention as every chnNo + 1 below.
                        Console.WriteLine("DAQ_ReadCalibrator success, ADC channel {0}, gain: {1}, offset: {2}", 1 + i, AdcCalbGain[i], AdcCalbOfst[i]);
                    }
                }

                chnNo = 5;
                chnOnOff = 1;
                chnRang = 1;
                // Arguments are the zero-based channel, 1 to switch it on, and the range code,
                // which the message reads as -10 to +10 V; channel 5 appears as channel 6 in the
                // output.
                result = DAQModule.DAQ_SetADCConf(DAQ_Handle, chnNo, chnOnOff, chnRang);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_SetADCConf failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_SetADCConf succeeded, now ADC channel {0} is on and its range is -10~+10V.", chnNo + 1);
                }

                // chnOnOff and chnRang keep their values from above, so channel 7 is switched on
                // with the same range.
                chnNo = 7;
                result = DAQModule.DAQ_SetADCConf(DAQ_Handle, chnNo, chnOnOff, chnRang);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_SetADCConf failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_SetADCConf succeeded, now ADC channel {0} is on and its range is -10~+10V.", chnNo + 1);
                }

                rate = 100;
                result = DAQModule.DAQ_SetADCRate(DAQ_Handle, rate);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_SetADCRate failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_SetADCRate succeeded, now ADC sampling rate is {0} Hz.", rate);
                }

                pdVolt = 0;
                chnNo = 7;
                // Channel 7 is one of the two channels switched on above.
                result = DAQModule.DAQ_ReadADC(DAQ_Handle, chnNo, ref pdVolt);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_ReadADC failed.");
                }
                else
                {
                    // The raw reading is corrected with this channel's coefficients: with gain
                    // 1.002, offset -0.01 and a raw 2.5 V, the printed value is 1.002 * 2.5 - 0.01
                    // = 2.495 V.
                    Console.WriteLine("DAQ_ReadADC succeeded, voltage of ADC channel {0} is {1} Volts.", chnNo + 1, AdcCalbGain[chnNo] * pdVolt + AdcCalbOfst[chnNo]);
                }

                pDgt = 0;
                chnNo = 0;
                result = DAQModule.DAQ_ReadDgt(DAQ_Handle, chnNo, ref pDgt);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_ReadDgt failed.");
                }
                else
                {
                    // Any non-zero state is printed as high.
                    Console.WriteLine("DAQ_ReadDgt success, status of digit input channel {0} is {1}.", chnNo + 1, 0 != pDgt ? "high" : "low");
                }

                // pDgtChnNo follows the count-then-channels layout, so its one extra element over
                // pDgts leaves room for the count.
                pDgtChnNo = new uint[7];
                pDgts = new uint[6];
                result = DAQModule.DAQ_ReadDgts(DAQ_Handle, pDgtChnNo, pDgts);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_ReadDgts failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_ReadDgts succeeded.");
                    // The count check is needed because pDgtChnNo[0] - 1 on an unsigned zero would
                    // wrap to uint.MaxValue and the loop would run off the arrays.
                    if (pDgtChnNo[0] > 0)
                    {
                        for (uint j = 0; j <= pDgtChnNo[0] - 1; j++)
                        {
                            // Entry j of pDgts belongs to channel pDgtChnNo[j + 1]; with pDgtChnNo
                            // = {2, 0, 3} and pDgts = {1, 0}, channel 1 prints high and channel 4
                            // prints low.
                            Console.WriteLine("status of digit input channel {0} is {1} ", (pDgtChnNo[j + 1] + 1), 0 != pDgts[j] ? "high" : "low");
                        }
                    }
                }

                chnNo = 0;
                chnOnOff = 1;
                // Counters 0 and 1 are both switched on here before DAQ_ReadCnter and
                // DAQ_ReadCnters read them.
                result = DAQModule.DAQ_SetCnterConf(DAQ_Handle, chnNo, chnOnOff);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_SetCnterConf failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_SetCnterConf succeeded, now counter {0} is on.", chnNo + 1);
                }

                chnNo = 1;
                result = DAQModule.DAQ_SetCnterConf(DAQ_Handle, chnNo, chnOnOff);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_SetCnterConf failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_SetCnterConf succeeded, now counter {0} is on.", chnNo + 1);
                }

                chnNo = 0;
                pCnter = 0;
                result = DAQModule.DAQ_ReadCnter(DAQ_Handle, chnNo, ref pCnter);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_ReadCnter failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_ReadCnter succeeded, counter {0} counted {1} failing edges.", chnNo + 1, pCnter);
                }

                // Same layout as the digital buffers: pCntChnNo[0] is the count, and cnt[k] pairs
                // with counter pCntChnNo[k + 1].
                pCntChnNo = new uint[4];
                cnt = new uint[3];
                result = DAQModule.DAQ_ReadCnters(DAQ_Handle, pCntChnNo, cnt);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_ReadCnters failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_ReadCnters succeeded.");
                    // Guarded for the same reason as the digital loop, since a zero count would
                    // make pCntChnNo[0] - 1 wrap.
                    if (pCntChnNo[0] > 0)
                    {
                        for (uint k = 0; k <= pCntChnNo[0] - 1; k++)
                        {
                            Console.WriteLine("number of failing edges counted by counter {0} is {1}.", (pCntChnNo[k + 1] + 1), cnt[k]);
                        }
                    }
                }

                // DAQ_ReadAll fills the analog, digital and counter buffers in one call,
                // overwriting what the earlier batch reads left in pDgtChnNo, pDgts, pCntChnNo and
                // cnt.
                result = DAQModule.DAQ_ReadAll(DAQ_Handle, pADCChl, pVolts, pDgtChnNo, pDgts, pCntChnNo, cnt);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_ReadAll failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_ReadAll succeeded.");
                    if (pADCChl[0] > 0)
                    {
                        for (uint k = 0; k <= pADCChl[0] - 1; k++)
                        {
                            // The calibration coefficients are chosen by the reported channel
                            // number rather than the loop position k, since the listed channels
                            // need not be 0, 1, 2 in order.
                            chnNo = pADCChl[k + 1];
                            Console.WriteLine("voltage of ADC channel {0} is {1} volts.", 1 + chnNo, AdcCalbGain[chnNo] * pVolts[k] + AdcCalbOfst[chnNo]);
                        }
                    }

                    if (pDgtChnNo[0] > 0)
                    {
                        for (uint k = 0; k <= pDgtChnNo[0] - 1; k++)
                        {
                            Console.WriteLine("status of digit input channel {0} is {1}.", (pDgtChnNo[k + 1] + 1), 0 != pDgts[k] ? "high" : "low");
                        }
                    }

                    if (pCntChnNo[0] > 0)
                    {
                        for (uint k = 0; k <= pCntChnNo[0] - 1; k++)
                        {
                            Console.WriteLine("number of failing edges counted by counter {0} is {1}.", (pCntChnNo[k + 1] + 1), cnt[k]);
                        }
                    }
                }

                // Refills pADCChl and pVolts with analog readings only, using the same layout as
                // DAQ_ReadAll.
                result = DAQModule.DAQ_ReadADCs(DAQ_Handle, pADCChl, pVolts);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_ReadADCs failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_ReadADCs succeeded.");
                    if (pADCChl[0] > 0)
                    {
                        for (uint k = 0; k <= pADCChl[0] - 1; k++)
                        {
                            chnNo = pADCChl[k + 1];
                            Console.WriteLine("voltage of ADC channel {0} is {1} volts.", 1 + chnNo, AdcCalbGain[chnNo] * pVolts[k] + AdcCalbOfst[chnNo]);
                        }
                    }
                }

                chnNo = 0;
                // The third argument is a raw DAC code, not volts; the message treats 65535 as the
                // top of the range.
                result = DAQModule.DAQ_WriteDACVolt(DAQ_Handle, chnNo, 65535);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_WriteDACVolt failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_WriteDACVolt succeeded, DAC channel {0} outputs max voltage", chnNo + 1);
                }

                chnNo = 1;
                rate = 1000;
                // rate is passed as the signal period, which the message reports in microseconds,
                // and the waveform code 4 is printed as a sine.
                result = DAQModule.DAQ_WriteDACWave(DAQ_Handle, chnNo, rate, 4);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_WriteDACWave failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_WriteDACWave succeeded, DAC channel {0} outputs sine waveform, period {1} micro second(s).", chnNo + 1, rate);
                }

                chnNo = 1;
                pDgt = 0;
                // Writes the low state, since pDgt is 0.
                result = DAQModule.DAQ_WriteDgtStatus(DAQ_Handle, chnNo, pDgt);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_WriteDgtStatus failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_WriteDgtStatus succeeded, digit output channel {0} is {1}.", chnNo + 1, 0 != pDgt ? "high" : "low");
                }

                chnNo = 0;
                SquareSignalPeriod = 1;
                uDuty = 50;
                // Period 1 and duty 50 are printed as microseconds and percent.
                result = DAQModule.DAQ_WriteDgtPWM(DAQ_Handle, chnNo, SquareSignalPeriod, uDuty);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_WriteDgtPWM failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_WriteDgtPWM succeeded, digit output channel {0} PWM waveform, period {1} micro second(s), duty ratio {2}%.", chnNo + 1, SquareSignalPeriod, uDuty);
                }

                // Channel 7 is still on from the configuration above, and its coefficients correct
                // every sample below.
                chnNo = 7;
                rate = 1000;
                // The fourth argument is the number of samples to read (inCnt), and rate goes in as
                // the sampling interval in microseconds. pLen reports how many samples were
                // written to pdBlockVolts.
                result = DAQModule.DAQ_ReadADCEx(DAQ_Handle, chnNo, 0, 1000, rate, ref pLen, pdBlockVolts);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_ReadADCEx failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_ReadADCEx succeeded, {0} data points read from ADC channel {1} with sampling interval {2} micro seconds.", pLen, chnNo + 1, rate);
                    // Skipped when no samples came back, since pLen - 1 on an unsigned zero would
                    // wrap.
                    if (pLen > 0)
                    {
                        for (uint k = 0; k <= pLen - 1; k++)
                        {
                            // Only the first pLen entries were written, and only those are
                            // printed.
                            Console.WriteLine("arrBlockVolts[{0}]: {1}", k, AdcCalbGain[chnNo] * pdBlockVolts[k] + AdcCalbOfst[chnNo]);
                        }
                    }
                }

                result = DAQModule.DAQ_Close(DAQ_Handle);
                if (0 != result)
                {
                    Console.WriteLine("DAQ_Close failed.");
                }
                else
                {
                    Console.WriteLine("DAQ_Close succeeded, now device is disconnected.");
                }
                // Clearing the handle after the explicit close keeps the finally block from
                // closing it a second time, whether or not that close succeeded.
                DAQ_Handle = IntPtr.Zero;
            }
            finally
            {
                // The handle is non-zero here only when the explicit close above was not reached,
                // as when an exception is thrown between open and close; the close result is
                // ignored here.
                if (DAQ_Handle != IntPtr.Zero)
                {
                    DAQModule.DAQ_Close(DAQ_Handle);
                    DAQ_Handle = IntPtr.Zero;
                }
            }
        }
    }
}
