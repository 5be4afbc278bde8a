/*
 * Declares the P/Invoke entry points into the native DAQUSBx64.dll used to drive the acquisition
 * device. Each function returns a uint status that the demo treats as success only when it is 0,
 * and every call after DAQ_Open takes the handle it produced. Channel numbers are zero-based, and
 * the array variants pass a channel-list buffer whose element 0 is the count alongside a data
 * array with one value per listed channel.
 */
using System;
using System.Runtime.InteropServices;

public static class DAQModule
{

	/// <summary>
	/// The handle is passed by ref so the native side can write the new device handle back into the
	/// caller's variable.
	/// </summary>
	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_Open")]
	public static extern uint DAQ_Open(ref IntPtr p_DAQ_Handle);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_Close")]
	public static extern uint DAQ_Close(IntPtr p_DAQ_Handle);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_SetADCMode")]
	public static extern uint DAQ_SetADCMode(IntPtr p_DAQ_Handle, uint ADCMode);

	/// <summary>
	/// Gain and offset are passed by ref and written for one channel under the given ADC mode; the
	/// demo corrects a reading as gain * raw + offset.
	/// </summary>
	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_ReadCalibrator")]
	public static extern uint DAQ_ReadCalibrator(IntPtr p_DAQ_Handle, uint ADCMode, uint chnno, ref double pAdcCalibGainItem, ref double pAdcCalibOfstItem);

	/// <summary>
	/// Takes the gain and offset by value, unlike DAQ_ReadCalibrator.
	/// </summary>
	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_WriteCalibrator")]
	public static extern uint DAQ_WriteCalibrator(IntPtr p_DAQ_Handle, uint ADCMode, uint chnno, double pAdcCalibGainItem, double pAdcCalibOfstItem);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_CalibrateADC")]
	public static extern uint DAQ_CalibrateADC(IntPtr p_DAQ_Handle, uint ADCMode, uint chnno, uint code0, uint code1, double volt0, double volt1);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_SetADCConf")]
	public static extern uint DAQ_SetADCConf(IntPtr p_DAQ_Handle, uint chnno, uint chnonoff, uint chnnorang);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_SetADCRate")]
	public static extern uint DAQ_SetADCRate(IntPtr p_DAQ_Handle, uint ADCSmpRate);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_ReadADC")]
	public static extern uint DAQ_ReadADC(IntPtr p_DAQ_Handle, uint chnno, ref double pdVolt);

	/// <summary>
	/// uint[] and double[] are blittable, so the marshaler pins them and the native side fills the
	/// caller's arrays in place.
	/// </summary>
	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_ReadADCs")]
	public static extern uint DAQ_ReadADCs(IntPtr p_DAQ_Handle, uint[] pChnNo, double[] pdVolts);

	/// <summary>
	/// pLen is passed by ref and holds the number of samples written into pdVolts on return.
	/// pdVolts must be large enough for the block requested.
	/// </summary>
	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_ReadADCEx")]
	public static extern uint DAQ_ReadADCEx(IntPtr p_DAQ_Handle, uint chnno, uint bTrigger, uint inCnt, uint smpinterval, ref uint pLen, double[] pdVolts);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_ReadDgts")]
	public static extern uint DAQ_ReadDgts(IntPtr p_DAQ_Handle, uint[] pChnNo, uint[] pDgts);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_ReadDgt")]
	public static extern uint DAQ_ReadDgt(IntPtr p_DAQ_Handle, uint chnno, ref uint pDgt);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_WriteDgtStatus")]
	public static extern uint DAQ_WriteDgtStatus(IntPtr p_DAQ_Handle, uint chnno, uint status);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_WriteDgtPWM")]
	public static extern uint DAQ_WriteDgtPWM(IntPtr p_DAQ_Handle, uint chnno, uint SquareSignalPeriod, uint uDutyRatio);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_SetCnterConf")]
	public static extern uint DAQ_SetCnterConf(IntPtr p_DAQ_Handle, uint chnno, uint chnnoonoff);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_ReadCnter")]
	public static extern uint DAQ_ReadCnter(IntPtr p_DAQ_Handle, uint chnno, ref uint pCnter);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_ReadCnters")]
	public static extern uint DAQ_ReadCnters(IntPtr p_DAQ_Handle, uint[] pChnNo, uint[] pCnters);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_WriteDACVolt")]
	public static extern uint DAQ_WriteDACVolt(IntPtr p_DAQ_Handle, uint chnno, uint uCodeAmp);

	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_WriteDACWave")]
	public static extern uint DAQ_WriteDACWave(IntPtr p_DAQ_Handle, uint chnno, uint SignalPeriod, uint WaveForm);

	/// <summary>
	/// Fills three channel-list and data array pairs in one call, each with the same layout as the
	/// separate analog, digital and counter batch reads.
	/// </summary>
	[DllImport("DAQUSBx64.dll", EntryPoint = "DAQ_ReadAll")]
	public static extern uint DAQ_ReadAll(IntPtr p_DAQ_Handle, uint[] pADCChnNo, double[] pADCVolts, uint[] pDgtChnNo, uint[] pDgts, uint[] pCntChnNo, uint[] pCnters);
}
