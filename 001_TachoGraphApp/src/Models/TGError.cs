/*
 * Pairs an integer code with a message; the code-only constructor leaves the message empty, and
 * NO_ERROR reuses ErrorCode.SUCCESS as a constant.
 */
namespace TachoGraphApp.Models
{
	public class TGError
	{
		public const int NO_ERROR = ErrorCode.SUCCESS;

		public string message { get; set; } = "";


		public TGError(int _code)
		{
			this.code = _code;
			this.message = "";
		}

		public TGError(string _message, int _code)
		{
			this.message = _message;
			this.code = _code;
		}

		public int code { get; set; }
	}
}
