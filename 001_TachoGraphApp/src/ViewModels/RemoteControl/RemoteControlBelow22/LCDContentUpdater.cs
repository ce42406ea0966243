/*
 * Polls a device on a background timer by sending one fixed command through a KLineCommandHandler,
 * with this object as the listener. The success, error and LCD-data callbacks it receives are
 * forwarded to the listener given at construction, and are dropped if that is null. The timer
 * field is static, so every instance shares one timer: StartExecution does nothing while a timer
 * exists, and StopExecution on any instance disposes it. A separate counter lets callers count
 * failed commands and reset the count.
 */
using System;
using System.Reactive;
using System.Runtime.CompilerServices;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Interfaces;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.RemoteControl.RemoteControlBelow22
{
	public class LCDContentUpdater : IDTCOCommandSatus
	{
		public const int LCD_REFRESH_ERROR_COUNTER_LIMIT = 3;
		private IDTCOCommandSatus mDataListener;
		private KLineCommandHandler mCmdHandler;
		private static IBackgroundTimer l_timer;
		private int m_cmdErrCounter;

		static LCDContentUpdater()
		{
		}

		public LCDContentUpdater(IDTCOCommandSatus listener,
						   KLineCommandHandler  cmdHandler)
		{
			mDataListener = listener;
			mCmdHandler = cmdHandler;

		}
		public int ErrorCmdCounter
		{
			get
			{
				return m_cmdErrCounter;
			}
		}
		/// <summary>
		/// Returns the new count, so after three failures it returns 3, matching
		/// LCD_REFRESH_ERROR_COUNTER_LIMIT.
		/// </summary>
		public int IncreaseErrorCmdCounter()
        {
			m_cmdErrCounter += 1;
			return m_cmdErrCounter;
		
		}
		public void ResetErrrorCmdCounter()
        {
			m_cmdErrCounter = 0;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void StopExecution()
		{

			if (l_timer != null)
			{
				l_timer.Dispose();
				l_timer = null;
			}
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void StartExecution()
		{
			if (l_timer == null)
			{
				var timeService = DependencyService.Get<IBackgroundTimerService>();
				if (timeService != null)
				{
					// If no timer service is registered, no timer is created and a later
					// StartExecution tries again.
					l_timer = timeService.SetTimer(this.LCDTimerCallback, null, 500, 500);
				}
			}
		}
		private void LCDTimerCallback(Object state)
		{
			// Passing this as the listener routes the reply back into OnCommandSuccess,
			// OnCommandError or OnLcdDataReady below.
			mCmdHandler.ExecuteCommand(this, "22FD02", null);
		}
		public void OnCommandSuccess(string command, string data)
		{
			if (mDataListener != null)
			{
				mDataListener.OnCommandSuccess(command, data);
			}
		}

		public void OnCommandError(string command, string error)
		{
			if (mDataListener != null)
			{
				mDataListener.OnCommandError(command, error);
			}
		}
		public void OnLcdDataReady(string lcdData)
        {
			if (mDataListener != null)
			{
				mDataListener.OnLcdDataReady(lcdData);
			}


		}

		~LCDContentUpdater()
		{
		}

	}
}
