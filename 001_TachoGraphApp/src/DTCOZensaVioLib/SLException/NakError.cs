using System;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// A Negative Acknowledged Exception.
	/// <br> NAK (Negative Acknowledged) Occurs when the receiver has noticed an error after 20 ms and sends a NAK to the LP
	/// <br> The received message will not be saved and the expected message does not take count of the received NAK
	/// </summary>
	[Preserve(AllMembers = true)]
    public class NakError : ZensaVioError
	{
		private const long serialVersionUID = -8874035195316093689L;

		public NakError(int id) : base(id)
		{
		}

		
		public override string ToString()
		{
			return "Nak";
		}


		/// <summary>
		/// Code -11 matches ERROR_NAK. The device did not acknowledge the message, and the message
		/// it rejected is not kept.
		/// </summary>
		public override int Code => -11;
    }
}
