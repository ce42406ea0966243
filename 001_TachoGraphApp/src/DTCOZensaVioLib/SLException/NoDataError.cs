using System;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// No Data error Exception	<br>
	/// Thrown when the buffer is being read although there' no data in it
	/// </summary>
	[Preserve(AllMembers = true)]
    public class NoDataError : ZensaVioError
	{
		private const long serialVersionUID = -963084712031141545L;

		public NoDataError(int id) : base(id)
		{
		}

		
		public override string ToString()
		{
			return "NoData";
		}


		/// <summary>
		/// Code -3 matches ERROR_NO_DATA, meaning a read found nothing in the device buffer.
		/// </summary>
		public override int Code => -3;
    }
}
