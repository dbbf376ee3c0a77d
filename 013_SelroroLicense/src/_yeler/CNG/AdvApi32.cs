using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

[SuppressUnmanagedCodeSecurity]
internal static class NCryptNative
{
	#region Structs

	[StructLayout(LayoutKind.Sequential)]
	public struct KeyBlobHeader
	{
		public uint Size;

		public int Flags;

		public int Length;

		public int Offset;

		public int Capacity;

		public int Padding;
	}

	#endregion

	#region Dll Imports

	/// <summary>
	/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa376303(v=vs.85).aspx
	/// </summary>
	/// <param name="sa"></param>
	/// <returns></returns>
	[DllImport("ncrypt.dll")]
	public static extern uint NCryptFreeObject(nint sa);

	/// <summary>
	/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa376316(v=vs.85).aspx
	/// </summary>
	/// <param name="hKey"></param>
	/// <param name="pbInput"></param>
	/// <param name="cbInput"></param>
	/// <param name="pPaddingInfo"></param>
	/// <param name="pbOutput"></param>
	/// <param name="cbOutput"></param>
	/// <param name="pcbResult"></param>
	/// <param name="dwFlags"></param>
	/// <returns></returns>
	[DllImport("ncrypt.dll")]
	public static extern uint NCryptEncrypt(NCryptNative.NCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, nint pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

	/// <summary>
	/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa376321(v=vs.85).aspx
	/// </summary>
	/// <param name="hImportKey"></param>
	/// <param name="hDecryptKey"></param>
	/// <param name="pszBlobType"></param>
	/// <param name="pParameterList"></param>
	/// <param name="phKey"></param>
	/// <param name="pbData"></param>
	/// <param name="cbData"></param>
	/// <param name="dwFlags"></param>
	/// <returns></returns>
	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(NCryptNative.NCryptProviderHandle hImportKey, nint hDecryptKey, string pszBlobType, nint pParameterList, out NCryptNative.NCryptKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

	/// <summary>
	/// https://msdn.microsoft.com/en-us/library/windows/desktop/aa376333(v=vs.85).aspx
	/// </summary>
	/// <param name="phProvider"></param>
	/// <param name="pszProviderName"></param>
	/// <param name="dwFlags"></param>
	/// <returns></returns>
	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out NCryptNative.NCryptProviderHandle phProvider, string pszProviderName, uint dwFlags);

	#endregion

	/// <summary>
	/// Static helper function to throw an InvalidOperationException given the result ReturnCode of a PInvoke.
	/// </summary>
	/// <param name="returnCode">ReturnCode of the Native call.</param>
	public static void ThrowIfFailed(uint returnCode)
	{
		if (returnCode != 0)
		{
			throw new System.InvalidOperationException(returnCode.ToString());
		}
	}

	/// <summary>
	/// SafeHandle implementation for SafeKeyHandle
	/// http://stackoverflow.com/questions/3335008/why-does-safehandle-have-a-default-constructor-if-it-raises-thread-abort-except
	/// </summary>
	[SecurityCritical]
	public sealed class NCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public NCryptKeyHandle()
			: base(ownsHandle: true)
		{
		}

		public override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}

		[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.MayFail)]
		protected override bool ReleaseHandle()
		{
			return NCryptNative.NCryptFreeObject(this.handle) == 0;
		}
	}

	/// <summary>
	/// SafeHandle implementation for SafeProviderHandle
	/// http://stackoverflow.com/questions/3335008/why-does-safehandle-have-a-default-constructor-if-it-raises-thread-abort-except
	/// </summary>
	[SecurityCritical]
	public sealed class NCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public NCryptProviderHandle()
			: base(ownsHandle: true)
		{
		}

		public override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}

		[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.MayFail)]
		protected override bool ReleaseHandle()
		{
			return NCryptNative.NCryptFreeObject(this.handle) == 0;
		}
	}
}
