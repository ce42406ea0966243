using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLUtil
{
	using ZensaVioListener = TachoGraphApp.DTCOZensaVioLib.Listener.ZensaVioListener;
	using IZensaVioManager = TachoGraphApp.DTCOZensaVioLib.SLInterface.IZensaVioManager;
	using ZensaVioError = TachoGraphApp.DTCOZensaVioLib.SLException.ZensaVioError;
	


	/// <summary>
	/// Processing of the ZensaVio messages, providing access to all functionality
	/// <p>
	/// This is the main class providing access to the DTCO Smart Link infrastructure.
	/// Usually only one instance is needed to access all ZensaVio devices.
	/// <p>
	/// Messages to and from the ZensaVio devices are all modelled by instances of
	/// the class <seealso cref="ZensaVioMessage"/>. There are convenience methods in <seealso cref="ZensaVioClient"/> and
	/// <seealso cref="ZensaVioMessage"/> to create the corresponding instances.
	/// <p>
	/// Sending a message to a ZensaVio device is done in an asynchronous manner.
	/// An instance of the class <seealso cref="ZensaVioMessage"/> is created and filled, then
	/// <seealso cref="Send(ZensaVioMessage)"/> is used to send it to the device. After some time, the
	/// asynchronous receive part will receive an answer (if any expected!) and
	/// forward it to the registered <seealso cref="ZensaVioListener"/>. <br>
	/// If receiving any additional messages from some ZensaVio device is
	/// needed, the procedure is the same, but the <seealso cref="OpenSession"/> method has to be
	/// executed before anything else.
	/// <p>
	/// The service is started with <seealso cref="OpenSession()"/> and terminated with
	/// <seealso cref="CloseSession()"/>.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class ZensaVioClient
	{
		/// <summary>
		/// Shared by every client instance because it is static. Once created it holds exactly two
		/// slots: index 0 for the foreground listener and index 1 for the background listener.
		/// </summary>
		public static List<ZensaVioListener> mListener;
		

		/// <summary>
		/// The main Manager </summary>
		public IZensaVioManager mManager;

		private bool bgListner;
		
		/// <summary>
		/// This flag selects error processing by the library itself (default) or by
		/// the registered listener.
		/// <p>
		/// If processing is reserved for the client, then the
		/// <seealso cref="ZensaVioListener.Error(ZensaVioClient, ZensaVioError)"/> method is
		/// called. The processing of errors from a DTCO ZensaVio device can then
		/// be limited to a single method.
		/// <p>
		/// If not, all errors appear as part of the received message.
		/// </summary>
		/// <param name="man">
		///            implementing the interface to a ZensaVio device or a
		///            simulator </param>
		/// <param name="processErrors">
		///            selects error processing by the client applications listener
		///            </param>
		/// <seealso cref= ZensaVioClient#ProcessErrors </seealso>
		public ZensaVioClient(IZensaVioManager man, bool processErrors)
		{
			// The manager may be null. Every call that forwards to it checks for null and then
			// does nothing or returns null.
			mManager = man;
			mProcessErrors = processErrors;
		}

		private bool mProcessErrors = true;

		/// <summary>
		/// Releasing the current client
		/// </summary>
		public virtual void Release()
		{
            // This only clears the application's reference to the client. The static listener list
            // and the manager stay untouched.
            App.SlClient = null;
        }

		/// <summary>
		/// Sending a <seealso cref="ZensaVioMessage"/> to the attached ZensaVio device
		/// </summary>
		/// <param name="msg"> the message to send </param>
		public virtual void Send(ZensaVioMessage msg)
		{
			if (mManager != null)
			{
				mManager.Send(msg);
			}
		}

		/// <summary>
		/// Initialize and obtain the session, start the communication
		/// </summary>
		public virtual void OpenSession()
		{
			if (mManager != null)
			{
				mManager.OpenSession();
			}
		}

		/// <summary>
		/// Finish the session, the mData exchange on the specified interfaces is
		/// stopped
		/// </summary>
		public virtual void CloseSession()
		{
			if (mManager != null)
			{
				mManager.CloseSession();
			}
		}

		/// <summary>
		/// Finish the session thus preventing listener to access {@link
		/// #SessionClosed()}. <br>
		/// Use only when session is not in use.
		/// </summary>
		public virtual void ForceCloseSession()
		{
			if (mManager != null)
			{
				mManager.ForceCloseSession();
			}
		}

		~ZensaVioClient()
		{
		}

		/// <param name="msg"> </param>
		/// <param name="priority"> </param>
		public virtual void Send(ZensaVioMessage msg, int priority)
		{
			if (mManager != null)
			{
				mManager.Send(msg,priority);
			}
		}

		/// <summary>
		/// This client accepts multiple listeners to send responses to different
		/// activities.
		/// </summary>
		/// <param name="lst"> </param>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void AddZensaVioListener(ZensaVioListener lst)
		{
			// Both slots are filled with null so that indexes 0 and 1 can be assigned directly.
			// Otherwise the list would be empty and indexing it would throw.
			if (mListener == null)
			{
				mListener = new List<ZensaVioListener>(2);
			
				for (int i = 0; i < 2; i++)
				{
					mListener.Add(null);
				}
			}
			// In background mode the first listener added after the background start takes slot 1.
			// Later listeners go to slot 0, unless they are the same object as the one already in
			// slot 1.
			if (App.IsBglistner)
			{
				if (App.OnStartBglistner)
				{
					ConsoleManager.WriteLine("Add Listner via background service");
					mListener[1] = lst;
					App.OnStartBglistner = false;
					// A listener that registers late is told about the current state straight
					// away. Here state 2 or 3 counts as connected, and state 3 as also having an
					// open session. This block and the one in the foreground branch do nothing
					// when there is no manager.
					if (mManager != null && (mManager.State == (int)States.Connecting || mManager.State == (int)States.Connected))
					{
						mListener[1].ConnectionEstablished(this);
					}
					if (mManager != null && mManager.State == (int)States.Connected)
					{
						mListener[1].SessionOpened(this, mManager.SessionId);
					}
				}
				else
				{
					ConsoleManager.WriteLine("(Background listener) Add Listner via ViewModel" + lst);
					// This stops the background listener from also being placed in the foreground
					// slot.
					if (!ReferenceEquals(lst, mListener[1]))
					{
						mListener[0] = lst;
					}
				}
			}
			else
			{
				ConsoleManager.WriteLine("Add Listner in via ViewModel");
				mListener[0] = lst;
				if (mManager != null && (mManager.State == (int)States.Connecting || mManager.State == (int)States.Connected))
				{
					mListener[0].ConnectionEstablished(this);
				}
				if (mManager != null && mManager.State == (int)States.Connected)
				{
					mListener[0].SessionOpened(this, mManager.SessionId);
				}
			}

			if (mListener.Count > 0)
			{
				ConsoleManager.WriteLine("Listner 1" + mListener[0]);
			}

			if (mListener.Count > 1)
			{
				ConsoleManager.WriteLine("Listner 2" + mListener[1]);
			}

		}

		/// <summary>
		/// Remove a specified listener from the list of all listeners.
		/// </summary>
		/// <param name="lst"> </param>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void RemoveZensaVioListener(ZensaVioListener lst)
		{

			try
			{
				if (mListener != null)
				{
					// The list is never empty after AddZensaVioListener has run, because it
					// always holds two slots. So a removal normally clears a slot and keeps the
					// list.
					if (mListener.Count == 0)
					{
						mListener = null;
						return;
					}
					else
					{
						if (lst != null)
						{
							// Slot 1 is checked first. If the same listener is in both slots, only
							// the background slot is cleared.
							if (ReferenceEquals(mListener[1], lst))
							{
								mListener[1] = null;
							}
							else if (ReferenceEquals(mListener[0], lst))
							{
								mListener[0] = null;
							}
						}

						if (mListener.Count > 0)
						{
							ConsoleManager.WriteLine("Listner 1" + mListener[0]);
						}

						if (mListener.Count > 1)
						{
							ConsoleManager.WriteLine("Listner 2" + mListener[1]);
						}
					}
				}

			}
			catch (Exception e)
			{
				Console.WriteLine(e.ToString());
				Console.Write(e.StackTrace);
			}
		}

		//*****************************************************************
		// Method for Sending ZensaVioMessages from the Client
		//*****************************************************************

		private ZensaVioMessage SetupClient(ZensaVioMessage msg)
		{
			msg.Client = this;
			return msg;
		}

		/// <summary>
		/// Request configuration mData from the attached ZensaVio device
		/// </summary>
		/// <param name="type"> the configuration type </param>
		/// <returns> a data object, otherwise <code>null</code> if something went
		/// wrong </returns>
		public virtual ZensaVioMessage ConfigRequest(int type)
        {
            // Each request builder records its interface number and payload in the shared resend
            // state before building the message. This happens even when there is no manager and
            // null is returned.
            Resends.CommandResend.iface = 2;
            Resends.CommandResend.configRequestType = type;

            if (mManager != null)
			{
				return SetupClient(ZensaVioMessage.ConfigRequest(mManager.SessionId, type));
			}

			return null;
		}

		/// <summary>
		/// Prepares a KLine request for the attached ZensaVio device
		/// </summary>
		/// <param name="length"> the length of the response </param>
		/// <returns> a data object, otherwise <code>null</code> if something went
		/// wrong </returns>
		public virtual ZensaVioMessage KlineRequest(int length)
		{
			if (mManager != null)
			{
				return SetupClient(ZensaVioMessage.KlineRequest(mManager.SessionId, length));
			}
			return null;
		}

		/// <summary>
		/// Prepares a KLine request for the attached ZensaVio device
		/// </summary>
		/// <param name="data"> the request </param>
		/// <returns> a data object, otherwise <code>null</code> if something went
		/// wrong </returns>
		public virtual ZensaVioMessage KlineRequest(sbyte[] data)
        {
            Resends.CommandResend.command = data;
            Resends.CommandResend.iface = 0;

            if (mManager != null)
			{
				// The header's length field is taken from the payload length, so the payload fills
				// the data area exactly. The trailing checksum byte is still unset until Finish is
				// called.
				ZensaVioMessage msg = ZensaVioMessage.KlineRequest(mManager.SessionId, data.Length);
				msg.PutData(0, data);
				return SetupClient(msg);
			}
			return null;
		}

		/// <summary>
		/// Prepares a download request for the attached ZensaVio device
		/// </summary>
		/// <param name="length"> the length of the response </param>
		/// <returns> a data object, otherwise <code>null</code> if something went
		/// wrong </returns>
		public virtual ZensaVioMessage DownloadRequest(int length)
		{
			if (mManager != null)
			{
				return SetupClient(ZensaVioMessage.DownloadRequest(mManager.SessionId, length));
			}
			return null;
		}

		/// <summary>
		/// Prepares a download request for the attached ZensaVio device
		/// </summary>
		/// <param name="data"> the request </param>
		/// <returns> a data object, otherwise <code>null</code> if something went
		/// wrong </returns>
		public virtual ZensaVioMessage DownloadRequest(sbyte[] data)
        {
            Resends.CommandResend.command = data;
            Resends.CommandResend.iface = 1;

            if (mManager != null)
			{
				ZensaVioMessage msg = ZensaVioMessage.DownloadRequest(mManager.SessionId, data.Length);
				msg.PutData(0, data);
				return SetupClient(msg);
			}
			return null;
		}

		/// <summary>
		/// Prepares an upgrade request to the attached ZensaVio device
		/// </summary>
		/// <param name="length"> the length of the upgrade file </param>
		/// <returns> a data object, otherwise <code>null</code> if something went
		/// wrong </returns>
		public virtual ZensaVioMessage UpgradeRequest(int length)
		{
			if (mManager != null)
			{
				return SetupClient(ZensaVioMessage.UpgradeRequest(mManager.SessionId, length));
			}
			return null;
		}

		/// <summary>
		/// Prepares an upgrade request to the attached ZensaVio device
		/// </summary>
		/// <param name="data"> a part of the upgrade mData </param>
		/// <returns> a data object, otherwise <code>null</code> if something went
		/// wrong </returns>
		public virtual ZensaVioMessage UpgradeRequest(sbyte[] data)
        {
            Resends.CommandResend.command = data;
            Resends.CommandResend.iface = 3;

            if (mManager != null)
			{
				// The data overload of ZensaVioMessage.UpgradeRequest already copies the payload.
				// Putting it again at offset 0 writes the same bytes a second time.
				ZensaVioMessage msg = ZensaVioMessage.UpgradeRequest(mManager.SessionId, data);
				msg.PutData(0, data);
				return SetupClient(msg);
			}
			return null;
		}

		//*****************************************************************
		// Some additional methods for Listener
		//*****************************************************************

		/// <summary>
		/// Call the <seealso cref="ZensaVioListener.ConnectionFailed(ZensaVioClient)"/> method of the
		/// listener
		/// </summary>
		public virtual void ConnectionFailed()
		{
			try
			{
				if (mListener != null)
				{
					// Events go only to the listener for the current mode: slot 1 in background
					// mode, slot 0 otherwise. If that slot is null, the event is dropped: here the
					// NullReferenceException is swallowed, and the other forwarders skip the call.
					if (App.IsBglistner)
					{
						mListener[1].ConnectionFailed(this);
					}
					else
					{
						mListener[0].ConnectionFailed(this);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Call the <seealso cref="ZensaVioListener.ConnectionEstablished(ZensaVioClient)"/>
		/// method of the listener
		/// </summary>
		public virtual void ConnectionEstablished()
		{
			if (mListener != null)
			{
				if (App.IsBglistner)
				{
					mListener[1]?.ConnectionEstablished(this);
				}
				else
				{
					mListener[0]?.ConnectionEstablished(this);
				}
			}
		}

		/// <summary>
		/// Call the <seealso cref="ZensaVioListener.ConnectionLost(ZensaVioClient)"/>
		/// method of the listener
		/// </summary>
		public virtual void ConnectionLost()
		{
			if (mListener != null)
			{
				if (App.IsBglistner)
				{
					mListener[1]?.ConnectionLost(this);
				}
				else
				{
					mListener[0]?.ConnectionLost(this);
				}
			}
		}

		/// <summary>
		/// Call the <seealso cref="ZensaVioListener.SessionOpened(ZensaVioClient, int)"/>
		/// </summary>
		public virtual void SessionOpened(int id)
		{
			if (mListener != null)
			{
				if (App.IsBglistner)
				{
					mListener[1]?.SessionOpened(this, id);
				}
				else
				{
					mListener[0]?.SessionOpened(this, id);
				}
			}
		}

		/// <summary>
		/// Call the <seealso cref="ZensaVioListener.SessionClosed(ZensaVioClient)"/>
		/// method of the listener
		/// </summary>
		public virtual void SessionClosed()
		{
			if (mListener != null)
			{
				if (App.IsBglistner)
				{
					mListener[1]?.SessionClosed(this);
				}
				else
				{
					mListener[0]?.SessionClosed(this);
				}
			}
		}

		/// <summary>
		/// Call the <seealso cref="ZensaVioListener.Receive(ZensaVioClient, ZensaVioMessage)"/>
		/// method of the listener
		/// </summary>
		public virtual void Receive(ZensaVioMessage msg)
		{
			if (mListener != null)
            {
				if (App.IsBglistner)
				{
					mListener[1]?.Receive(this, msg);
				}
				else
				{
					mListener[0]?.Receive(this, msg);
				}
            }
		}

		/// <summary>
		/// This method is called when an error was received from the device. If
		/// processing is reserved for the client, then the
		/// <seealso cref="ZensaVioListener.Error(ZensaVioClient, ZensaVioError)"/> method
		/// is called. The processing of errors from a DTCO ZensaVio device can
		/// then be limited to a single method.
		/// </summary>
		/// <seealso cref= ZensaVioClient#ProcessErrors </seealso>
		public virtual void Error(ZensaVioError ex)
		{
			if (mListener != null)
			{
				if (App.IsBglistner)
				{
					// When errors are not handled by the client, they are turned into an
					// error-interface message and passed to Receive. That message carries the
					// error's Id and Code.
					if (mProcessErrors)
					{
						mListener[1]?.Error(this, ex);
					}
					else
					{
						mListener[1]?.Receive(this, ZensaVioMessage.Error(ex.Id, ex.Code));
					}
				}
				else
				{
					if (mProcessErrors)
					{
						mListener[0]?.Error(this, ex);
					}
					else
					{
						mListener[0]?.Receive(this, ZensaVioMessage.Error(ex.Id, ex.Code));
					}
				}
			}
		}

		//*****************************************************************
		// Accessor methods
		//*****************************************************************

		public virtual bool ProcessErrors
		{
			get
			{
				return mProcessErrors;
			}
			set
			{
				mProcessErrors = value;
			}
		}


		public virtual bool DownloadExclusive
		{
			get
			{
				// Without a manager this reads as false, and setting it does nothing.
				return mManager != null && mManager.ExclusiveDownload;
			}
			set
			{
				if (mManager != null)
				{
					mManager.ExclusiveDownload = value;
				}
			}
		}


	}
}
