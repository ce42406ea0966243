/*
 * History entry whose Epochtime setter also recomputes UpdatedOn through DateTimeHelper; UpdatedOn
 * has its own public setter, so the two match only when Epochtime was set last.
 */
using System;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;

namespace TachoGraphApp.Models
{
	public class VehicleCheckHistoryData
	{
		private int epochtime;

		public int VehicleCheckID { get; set; }

		public int Epochtime
		{
			get
			{
				return this.epochtime;
			}
			set
			{
				this.epochtime = value;
				this.UpdatedOn = DateTimeHelper.GetDateFromUnixSecond(this.epochtime);
			}
		}

		public DateTime UpdatedOn
		{
			get;
			set;
		}

		public virtual VehicleCheckData VehicleCheckData { get; set; }

	}
}
