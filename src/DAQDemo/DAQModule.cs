/*
 * Declares P/Invoke bindings for the native DAQDriver.dll, so managed code can open a device
 * handle, configure ADC, counter, DAC and digital channels, read and write them, and close the
 * handle. Every function except DAQ_Open takes the IntPtr handle that DAQ_Open fills. Each returns
 * a UInt32 status, which the demo treats as success only when it is 0. The class holds no state,
 * so the caller owns the handle and must pass it to DAQ_Close.
 */
using System;
using System.Runtime.InteropServices;

namespace DAQDemo {
    //for convenience we declare all DAQ functions here.
    //actually they are declared in DAQDriver.h
    public static class DAQModule {

        /// <summary>
        /// The handle is passed by reference so the driver can write it. Program starts it at
        /// IntPtr.Zero and treats a nonzero value afterwards as a handle that still needs
        /// DAQ_Close.
        /// </summary>
        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_Open")]
        public extern static UInt32 DAQ_Open(ref IntPtr hdl);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_SetADCMode")]
        public extern static UInt32 DAQ_SetADCMode(IntPtr hdl, UInt32 nADCMode);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_ReadCalibrator")]
        public extern static UInt32 DAQ_ReadCalibrator(IntPtr hdl, UInt32 nADCMode, UInt32 nIndex, ref double gain, ref double offset);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_SetADCConf")]
        public extern static UInt32 DAQ_SetADCConf(IntPtr hdl, UInt32 nIndex, UInt32 bOn, UInt32 nADCRange);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_SetADCRate")]
        public extern static UInt32 DAQ_SetADCRate(IntPtr hdl, UInt32 nADCRate);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_SetCnterConf")]
        public extern static UInt32 DAQ_SetCnterConf(IntPtr hdl, UInt32 nIndex, UInt32 bOn);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_ReadADC")]
        public extern static UInt32 DAQ_ReadADC(IntPtr hdl, UInt32 nIndex, ref double dVolt);

        /// <summary>
        /// inCnt is the number of samples requested, and outCnt returns how many were stored in
        /// arrVolts. Program sizes arrVolts to match inCnt (1000) and prints only the first outCnt
        /// entries.
        /// </summary>
        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_ReadADCEx")]
        public extern static UInt32 DAQ_ReadADCEx(IntPtr hdl, UInt32 nIndex, UInt32 bTrigger, UInt32 inCnt, UInt32 nItvl, ref UInt32 outCnt, [Out] double[] arrVolts);

        /// <summary>
        /// The [Out] arrays are filled by the driver and copied back, so the caller allocates them.
        /// Program reads element 0 of the index array as the number of entries and reads the
        /// channel indexes after it.
        /// </summary>
        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_ReadADCs")]
        public extern static UInt32 DAQ_ReadADCs(IntPtr hdl, [Out] UInt32[] arrIndexes, [Out] double[] arrVolts);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_ReadDgt")]
        public extern static UInt32 DAQ_ReadDgt(IntPtr hdl, UInt32 nIndex, ref UInt32 nStatus);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_ReadDgts")]
        public extern static UInt32 DAQ_ReadDgts(IntPtr hdl, [Out] UInt32[] arrIndexes, [Out] UInt32[] arrStatuses);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_ReadCnter")]
        public extern static UInt32 DAQ_ReadCnter(IntPtr hdl, UInt32 nIndex, ref UInt32 nCounted);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_ReadCnters")]
        public extern static UInt32 DAQ_ReadCnters(IntPtr hdl, [Out] UInt32[] arrIndexes, [Out] UInt32[] arrCounteds);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_ReadAll")]
        public extern static UInt32 DAQ_ReadAll(IntPtr hdl, [Out] UInt32[] arrADCIndexes, [Out] double[] arrVolts, [Out] UInt32[] arrDgtIndexes, [Out] UInt32[] arrStatuses, [Out] UInt32[] arrCtrIndexes, [Out] UInt32[] arrCounteds);


        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_WriteDACVolt")]
        public extern static UInt32 DAQ_WriteDACVolt(IntPtr hdl, UInt32 nIndex, UInt32 nDACValue);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_WriteDACWave")]
        public extern static UInt32 DAQ_WriteDACWave(IntPtr hdl, UInt32 nIndex, UInt32 nItvl, UInt32 nDACWave);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_WriteDgtStatus")]
        public extern static UInt32 DAQ_WriteDgtStatus(IntPtr hdl, UInt32 nIndex, UInt32 nStatus);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_WriteDgtPWM")]
        public extern static UInt32 DAQ_WriteDgtPWM(IntPtr hdl, UInt32 nIndex, UInt32 nItvl, UInt32 nDutyRatio);

        [DllImport("DAQDriver.dll", EntryPoint = "DAQ_Close")]
        public extern static UInt32 DAQ_Close(IntPtr hdl);
    }
}
