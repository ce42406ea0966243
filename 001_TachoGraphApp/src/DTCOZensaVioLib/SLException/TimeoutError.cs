using Xamarin.Forms.Internals;

namespace TachoGraphApp.DTCOZensaVioLib.SLException
{
	/// <summary>
	/// A Timeout exception, the amount of time for transferring the expected array has been elapsed
	///  but expected array has not been received completely.
	/// </summary>
	[Preserve(AllMembers = true)]
    public class TimeoutError : ZensaVioError
	{
		private const long serialVersionUID = 6364733081645291507L;

		public TimeoutError(int id) : base(id)
		{
		}

		
		public override string ToString()
		{
			return "Timeout";
		}


		/// <summary>
		/// Code -1 matches ERROR_TIMEOUT. The expected data did not arrive in time.
		/// </summary>
		public override int Code => -1;
    }
}
