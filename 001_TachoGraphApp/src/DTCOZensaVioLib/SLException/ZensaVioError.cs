using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// ZensaVio Error  <br>
	/// Super class of all ZensaVio exceptions.
	/// </summary>
	[Preserve(AllMembers = true)]
    public class ZensaVioError : System.Exception
	{
		private const long serialVersionUID = -5725956578708405447L;

		/// <summary>
		///Connection/Session ID This property holds the ZensaVio ID. The ID is
		///one of the parameters to check the integrity of the ZensaVio protocol during a session. <br>
		///This property will only be set when encountering a protocol error.
		///</summary>
		///<example>
		///For example assume a session has been started between identification
		///number 1 and 2 The device with ID 2 replies with the identification
		///number 5, upon which the session will be aborted by the requesting
		///device because of an identification error
		///</example>
		private int mId = 255;


		public ZensaVioError(int id)
		{
			mId = id;
		}

		public virtual int Id => mId;


		/// <summary>
		/// 0 marks an error that is not one of the device's error codes.
		/// </summary>
		public virtual int Code => 0;
    }
}
