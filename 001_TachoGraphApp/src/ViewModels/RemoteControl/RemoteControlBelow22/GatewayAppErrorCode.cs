/*
 * Holds gateway return codes as ints parsed from two-digit hex strings when the class is first
 * used. Success is 0, and the named error codes run downward without gaps from 0xFF (255) to 0xF3
 * (243).
 */
using System;
namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
	public static class GatewayAppErrorCode
	{
		//generic return values for gateway
		public static int GET_WAY_CODE_SUCCESS = Convert.ToInt32("00", 16);
		public static int GET_WAY_CODE_TIMEOUT = Convert.ToInt32("FF", 16);
		public static int GET_WAY_CODE_BUSY = Convert.ToInt32("FE", 16);
		public static int GET_WAY_CODE_NODATA = Convert.ToInt32("FD", 16);
		public static int GET_WAY_CODE_BUFFER_OVER_FLOW = Convert.ToInt32("FC", 16);
		public static int GET_WAY_CODE_TRANS_ERROR = Convert.ToInt32("FB", 16);
		public static int GET_WAY_CODE_INVALID_TOKEN_ID = Convert.ToInt32("FA", 16);
		public static int GET_WAY_CODE_TOKEN_ERROR = Convert.ToInt32("F9", 16);
		public static int GET_WAY_CODE_OTHER_SESSION_ACTIVE = Convert.ToInt32("F8", 16);
		public static int GET_WAY_CODE_RESEND_BLOCK = Convert.ToInt32("F7", 16);
		public static int GET_WAY_CODE_WRONG_ID = Convert.ToInt32("F6", 16);
		public static int GET_WAY_CODE_NAK = Convert.ToInt32("F5", 16);
		public static int GET_WAY_CODE_SL_UPDATE_MODE = Convert.ToInt32("F4", 16);
		public static int GET_WAY_CODE_WRONG_PIN = Convert.ToInt32("F3", 16);

	}
}
