/*
 * Runs a fixed console walkthrough of the DAQ driver. ExeDemo opens a device handle, sets the ADC
 * mode, reads per-channel calibration, configures and reads ADC, digital and counter channels,
 * drives DAC and digital outputs, captures a block of ADC samples and closes the handle. Each
 * driver status is checked against 0 and reported, and any failed step except DAQ_Open only prints
 * a message before the walkthrough continues. The calibration arrays filled early are used to
 * correct every later raw ADC reading. Main catches any exception, prints its message and waits
 * for input before exiting.
 */
using System;

namespace DAQDemo
{
    internal class Program {
        /// <summary>
        /// Any exception from ExeDemo is printed here instead of ending the process unhandled. This
        /// includes a failure to load DAQDriver.dll or to find an entry point at the first native
        /// call.
        /// </summary>
        private static void Main(string[] args) {
            try {
                ExeDemo();
            } catch (Exception e) {
                Console.WriteLine(e.Message);
            }

            Console.Write("Please enter any key to exit.");
            // ReadLine returns only once a line is entered, which keeps the console open so the
            // output can be read.
            Console.ReadLine();
        }

        //demo how to call functions implemented in DAQ library
        private static void ExeDemo() {
            // Starts at IntPtr.Zero so the finally block can tell whether a handle was obtained
            // and is still open.
            IntPtr hdl = IntPtr.Zero;

            try {
                UInt32 nRet;

                //Connect to X-DAQ

                nRet = DAQModule.DAQ_Open( ref hdl);
                // Only a failed open returns early. Every later step reports its failure and
                // carries on with the same handle.
                if (0 != nRet) {
                    Console.WriteLine("DAQ_Open failed.");
                    return;
                }
                Console.WriteLine("DAQ_Open succeeded, now device is connected.");


                //set mode for block all ADC channels

                //connect ADC channel 1~8 with voltage reference Ref->, Ref<- and canlibrator
                /**
                6 7 8 9 10 11 12 13	14
                ADC Ch1	ADC Ch2	ADC Ch3	ADC Ch4	ADC Ch5	ADC Ch6	ADC Ch7	ADC Ch8	ADC Internal Calibration
		        out Ref->			in Ref<-																												
                ADC mode = 1, RefV->, RefV<-
                ADC mode = 2, single end

                */

                nRet = DAQModule.DAQ_SetADCMode( hdl, 2);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_SetADCMode failed.");
                }
                else {
                    Console.WriteLine("DAQ_SetADCMode succeeded, now all ADC channels are in single ended mode.");
                }


                // There are fourteen slots, one for each index the calibration loop reads (0 to
                // 13). Later reads index these arrays by the zero-based channel number the driver
                // reports.
                double[] dGains = new double[8 + 6];
                double[] dOffsets = new double[8 + 6];
                for (uint nIndex = 0; nIndex < 8 + 6; ++nIndex) {
                    // Preset to gain 1 and offset 0 so that gain*raw+offset leaves a reading
                    // unchanged unless the driver writes other values, e.g. a raw 2.5 V stays 2.5
                    // V.
                    dGains[nIndex] = 1.0;
                    dOffsets[nIndex] = 0.0;

                    // Mode 2 matches the DAQ_SetADCMode call above, so the coefficients read
                    // belong to the single-ended mode selected. The printout uses nIndex + 1, so
                    // index 0 is shown as channel 1.
                    nRet = DAQModule.DAQ_ReadCalibrator( hdl, 2, nIndex, ref dGains[nIndex], ref dOffsets[nIndex]);
                    if (0 != nRet) {
                        Console.WriteLine("DAQ_ReadCalibrator failed.");
                    }
                    else {
                        Console.WriteLine("DAQ_ReadCalibrator succeeded, ADC channel {0}, gain: {1}, offset: {2}", nIndex + 1, dGains[nIndex], dOffsets[nIndex]);
                    }
                }///for


                //set conf of ADC Ch5 (hdl, 5, TURE(1), ADC_RANGE_N10_P10)
                UInt32 nCh_5 = 5;
                UInt32 nOn_5 = 1;
                UInt32 nADCRange = 1;
                // Channel numbers passed to the driver are zero-based, so index 5 is reported as
                // channel 6. nADCRange 1 is the value the message reports as -10 to +10 V.
                nRet = DAQModule.DAQ_SetADCConf( hdl, nCh_5, nOn_5, nADCRange);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_SetADCConf failed.");
                }
                else {
                    Console.WriteLine("DAQ_SetADCConf succeeded, now ADC channel {0} is on and its range is -10~+10V.", nCh_5 + 1);
                }

                //set conf of ADC Ch7 (hdl, 7, TURE(1), ADC_RANGE_N10_P10)
                UInt32 nCh_7 = 7;
                UInt32 nOn_7 = 1;
                nRet = DAQModule.DAQ_SetADCConf( hdl, nCh_7, nOn_7, nADCRange);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_SetADCConf failed.");
                } else {
                    Console.WriteLine("DAQ_SetADCConf succeeded, now ADC channel {0} is on and its range is -10~+10V.", nCh_7 + 1);
                }


                //set block ADC conversion as 100Hz
                UInt32 nADCRate = 100;
                nRet = DAQModule.DAQ_SetADCRate( hdl, nADCRate);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_SetADCRate failed.");
                } else {
                    Console.WriteLine("DAQ_SetADCRate succeeded, now ADC sampling rate is {0} Hz.", nADCRate);
                }

                //read ADC Ch7 voltage with (hdl, 7, &dVolt)
                double dVolt = 0;
                // The raw reading is corrected as dGains[7]*dVolt+dOffsets[7] before printing,
                // e.g. gain 1.01, offset -0.02 and raw 3.00 give 3.01 V.
                nRet = DAQModule.DAQ_ReadADC( hdl, nCh_7, ref dVolt);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_ReadADC failed.");
                }
                else {
                    Console.WriteLine("DAQ_ReadADC succeeded, voltage of ADC channel {0} is {1} Volts.", nCh_7 + 1, dGains[nCh_7] * dVolt + dOffsets[nCh_7]);
                }


                //read DGT Ch1 staus with (hdl, 0, &nStatus)
                UInt32 nStatus = 0;
                UInt32 nDgtCh1 = 0;
                nRet = DAQModule.DAQ_ReadDgt( hdl, nDgtCh1, ref nStatus);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_ReadDgt failed.");
                }
                else {
                    Console.WriteLine("DAQ_ReadDgt success, status of digit input channel {0} is {1}.", nDgtCh1 + 1, (0 == nStatus ? "low" : "high"));
                }


                //read all DGTs status with ( hdl, arrDgtIndexes, arrStatuses );

                /**
                  32 bits:
		          31 30 29 28 27 26 25 24
		          0 0 0 0 DGT 16 15 14 13
		          23 22 21 20 19 18 17 16
		  
		          11 10 9 8 7 6 5 4
		          3 2 1 0 DGT 12 11 10 9
		          7 6 5 4 3 2 1 0
		  
		          DGT 15~9 are inout pins
		          DGT 12~16 and DGT 8~1 are input pins,  
                */

                uint[] arrDgtIndexes = new uint[5 + 1];
                // The code reads arrDgtIndexes as a count in element 0 followed by that many
                // channel indexes, with one status in arrStatuses per listed channel. That leading
                // count is why there are six index slots for five status slots.
                uint[] arrStatuses = new uint[5];
                nRet = DAQModule.DAQ_ReadDgts( hdl, arrDgtIndexes, arrStatuses);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_ReadDgts failed.");
                }
                else {
                    Console.WriteLine("DAQ_ReadDgts succeeded.");
                    // arrStatuses[n] pairs with arrDgtIndexes[n + 1] because of the leading count,
                    // e.g. a count of 2 with indexes 3 and 8 prints channels 4 and 9.
                    for (uint nIndex = 0; nIndex < arrDgtIndexes[0]; ++nIndex) {
                        Console.WriteLine("status of digit input channel {0} is {1} ", 1 + arrDgtIndexes[nIndex + 1], (0 == arrStatuses[nIndex] ? "low" : "high"));
                    }
                }


                //enable counter1
                UInt32 nCnt1 = 0;
                UInt32 nOn = 1;
                nRet = DAQModule.DAQ_SetCnterConf( hdl, nCnt1, nOn);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_SetCnterConf failed.");
                }
                else {
                    Console.WriteLine("DAQ_SetCnterConf succeeded, now counter {0} is on.", nCnt1 + 1);
                }

                //enable counter2
                UInt32 nCnt2 = 1;
                nRet = DAQModule.DAQ_SetCnterConf( hdl, nCnt2, nOn);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_SetCnterConf failed.");
                }
                else {
                    Console.WriteLine("DAQ_SetCnterConf succeeded, now counter {0} is on.", nCnt2 + 1);
                }


                //read counter1 failing edge
                UInt32 nCounted = 0;
                nRet = DAQModule.DAQ_ReadCnter( hdl, nCnt1, ref nCounted);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_ReadCnter failed.");
                }
                else {
                    Console.WriteLine("DAQ_ReadCnter succeeded, counter {0} counted {1} failing edges.", nCnt1 + 1, nCounted);
                }

                //read all counter failing edges 
                uint[] arrCounteds = new uint[2 + 1];
                // arrCounteds (three slots) is passed in the index position and arrCtrIndexes (two
                // slots) in the count position. The loop below therefore reads arrCounteds[0] as
                // the number of counters, arrCounteds[n + 1] as a counter index and
                // arrCtrIndexes[n] as that counter's edge count.
                uint[] arrCtrIndexes = new uint[2];
                nRet = DAQModule.DAQ_ReadCnters( hdl, arrCounteds, arrCtrIndexes);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_ReadCnters failed.");
                }
                else {
                    Console.WriteLine("DAQ_ReadCnters succeeded.");
                    for (uint nIndex = 0; nIndex < arrCounteds[0]; ++nIndex) {
                        Console.WriteLine("number of failing edges counted by counter {0} is {1}.", 1 + arrCounteds[nIndex + 1], arrCtrIndexes[nIndex]);
                    }
                }



                //read all ADC voltage, all DGT staus and all counter failing edges

                uint[] arrADCIndexes = new uint[8 + 6 + 1];
                double[] arrVolts = new double[8 + 6];
                // Refills the digital and counter arrays from the earlier calls, passed in the
                // same positions. arrADCIndexes has 15 slots: a count plus up to 14 channel
                // indexes, matching the 14 voltage slots.
                nRet = DAQModule.DAQ_ReadAll( hdl, arrADCIndexes, arrVolts, arrDgtIndexes, arrStatuses, arrCounteds, arrCtrIndexes);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_ReadAll failed.");
                }
                else {
                    Console.WriteLine("DAQ_ReadAll succeeded.");
                    for (uint nIndex = 0; nIndex < arrADCIndexes[0]; ++nIndex) {
                        UInt32 nADCIndex = arrADCIndexes[nIndex + 1];
                        // Calibration is looked up by the channel index the driver reports, not by
                        // loop position, because arrVolts[n] belongs to arrADCIndexes[n + 1]. For
                        // example, with a count of 2 and indexes 5 and 7, arrVolts[1] is corrected
                        // with dGains[7] and dOffsets[7].
                        Console.WriteLine("voltage of ADC channel {0} is {1} volts.", 1 + nADCIndex, dGains[nADCIndex] * arrVolts[nIndex] + dOffsets[nADCIndex]);
                    }

                    for (uint nIndex = 0; nIndex < arrDgtIndexes[0]; ++nIndex) {
                        Console.WriteLine("status of digit input channel {0} is {1}.", 1 + arrDgtIndexes[nIndex + 1], (0 == arrStatuses[nIndex] ? "low" : "high"));
                    }

                    for (uint nIndex = 0; nIndex < arrCounteds[0]; ++nIndex) {
                        Console.WriteLine("number of failing edges counted by counter {0} is {1}.", 1 + arrCounteds[nIndex + 1], arrCtrIndexes[nIndex]);
                    }
                }


                //only read ADCs
                nRet = DAQModule.DAQ_ReadADCs( hdl, arrADCIndexes, arrVolts);
                // DAQ_ReadADCs reuses the same two arrays, so the DAQ_ReadAll results are
                // overwritten with the same count-then-indexes layout.
                if (0 != nRet) {
                    Console.WriteLine("DAQ_ReadADCs failed.");
                }
                else {
                    Console.WriteLine("DAQ_ReadADCs succeeded.");
                    for (uint nIndex = 0; nIndex < arrADCIndexes[0]; ++nIndex) {
                        uint nADCIndex = arrADCIndexes[nIndex + 1];
                        Console.WriteLine("voltage of ADC channel {0} is {1} volts.", 1 + nADCIndex, dGains[nADCIndex] * arrVolts[nIndex] + dOffsets[nADCIndex]);
                    }
                }

                //DAC CH1 max voltage
                UInt32 nDacVal = 0xffff;
                // 0xffff is 65535, the largest 16-bit value, which the message reports as the
                // channel's maximum output.
                UInt32 nDacCh1 = 0;
                nRet = DAQModule.DAQ_WriteDACVolt( hdl, nDacCh1, nDacVal);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_WriteDACVolt failed.");
                } else {
                    Console.WriteLine("DAQ_WriteDACVolt succeeded, DAC channel {0} outputs max voltage", nDacCh1 + 1);
                }

                //DAC CH2 sine wave
                UInt32 nDacCh2 = 1;
                // nItvl is reused below: 1000 here, 1 for the PWM call and 1000 again as the ADC
                // block sampling interval. Each message reports it in microseconds.
                UInt32 nItvl = 1000;
                // Wave code 4 is the one the message reports as a sine waveform.
                UInt32 nDacWave = 4;
                nRet = DAQModule.DAQ_WriteDACWave( hdl, nDacCh2, nItvl, nDacWave);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_WriteDACWave failed.");
                }
                else {
                    Console.WriteLine("DAQ_WriteDACWave succeeded, DAC channel {0} outputs sine waveform, period {1} micro second(s).", nDacCh2 + 1, nItvl);
                }

                //DGT Ch2 is low
                UInt32 nDgtCh2 = 1;
                UInt32 nStatusToWrite = 0;
                nRet = DAQModule.DAQ_WriteDgtStatus( hdl, nDgtCh2, nStatusToWrite);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_WriteDgtStatus failed.");
                }
                else {
                    Console.WriteLine("DAQ_WriteDgtStatus succeeded, digit output channel {0} is {1}.", nDgtCh2 + 1, (0 == nStatusToWrite ? "low" : "high"));
                }

                //DGT Ch1 50% PWM wave
                nItvl = 1;
                // nDgtCh1 (index 0), which was read as an input earlier, is now driven with PWM,
                // and 50 is printed as a 50% duty ratio.
                UInt32 nDutyRatio = 50;
                nRet = DAQModule.DAQ_WriteDgtPWM( hdl, nDgtCh1, nItvl, nDutyRatio);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_WriteDgtPWM failed.");
                } else {
                    Console.WriteLine("DAQ_WriteDgtPWM succeeded, digit output channel {0} PWM waveform, period {1} micro second(s), duty ratio {2}%.", nDgtCh1 + 1, nItvl, nDutyRatio);
                }

                //read 1000 points from ADC CH7
                UInt32 nCh = 7;
                UInt32 nTrigger = 0;
                UInt32 nInCnt = 1000;
                nItvl = 1000;
                // Sized to nInCnt so the driver has room for every requested sample. Only the
                // first nOutCnt entries are printed, each corrected with channel 7's gain and
                // offset.
                double[] arrBlockVolts = new double[1000];
                UInt32 nOutCnt = 0;
                nRet = DAQModule.DAQ_ReadADCEx( hdl, nCh, nTrigger, nInCnt, nItvl, ref nOutCnt, arrBlockVolts);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_ReadADCEx failed.");
                }
                else {
                    Console.WriteLine("DAQ_ReadADCEx succeeded, {0} data points read from ADC channel {1} with sampling interval {2} micro seconds.", nOutCnt, nCh + 1, nItvl);
                    for (uint nIndex = 0; nIndex < nOutCnt; ++nIndex) {
                        Console.WriteLine("arrBlockVolts[{0}]: {1}", nIndex, dGains[nCh] * arrBlockVolts[nIndex] + dOffsets[nCh]);
                    }
                }

                //Close device
                nRet = DAQModule.DAQ_Close( hdl);
                if (0 != nRet) {
                    Console.WriteLine("DAQ_Close failed.");
                }
                else {
                    Console.WriteLine("DAQ_Close succeeded, now device is disconnected.");
                }
                // Cleared after the explicit close, whether or not that close succeeded, so the
                // finally block does not call DAQ_Close a second time.
                hdl = IntPtr.Zero;
            } finally {
                // Reached when an exception is thrown after DAQ_Open set the handle, or on the
                // early return if DAQ_Open failed yet left hdl nonzero. The status of this close
                // is ignored.
                if (hdl != IntPtr.Zero) {
                    //close device if nessesary.
                    DAQModule.DAQ_Close( hdl);
                    hdl = IntPtr.Zero;
                }
            }
        }///ExeDemo
    }
}
