/*
 * Holder of four strings whose equality and hash both treat null, empty and whitespace-only text
 * alike, so equal instances also hash equally in dictionaries and sets.
 */
using System;

namespace TachoGraphApp.Models
{
	public class TTLData
	{
		public string BlockId
		{
			get;
			set;
		}

		public string TtlStatus
		{
			get;
			set;
		}

		public virtual string TtlId
		{
			get;
			set;
		}

		public virtual string TtlNumber
		{
			get;
			set;
		}

		public override int GetHashCode()
		{
			int prime = 1;
			// Multiplies by 31 and adds each string's hash in a fixed order, with blank strings
			// counting as 0; when all four are blank the running value goes 31, 961, 29791, then
			// 923521.
			prime = (31 * prime) + (string.IsNullOrWhiteSpace(BlockId) ? 0 : BlockId.GetHashCode());
			prime = (31 * prime) + (string.IsNullOrWhiteSpace(TtlStatus) ? 0 : TtlStatus.GetHashCode());
			prime = (31 * prime) + (string.IsNullOrWhiteSpace(TtlId) ? 0 : TtlId.GetHashCode());
			prime = (31 * prime) + (string.IsNullOrWhiteSpace(TtlNumber) ? 0 : TtlNumber.GetHashCode());

			return prime;
		}

		public override bool Equals(object obj)
		{
			bool response = false;
			// Reference comparison, since obj is typed object; a self-comparison returns true at
			// once.
			if (this == obj)
			{
				return true;
			}

			if (obj == null)
			{
				return response;
			}

			// The exact runtime type must match, so a subclass instance never equals a base
			// instance.
			if (this.GetType() != obj.GetType())
			{
				return response;
			}

			TTLData other = (TTLData)obj;
			// For each field, blank here requires blank there, and non-blank requires an ordinal,
			// case-sensitive match: " " equals null, but "A" does not equal "a".
			if (string.IsNullOrWhiteSpace(BlockId) && !string.IsNullOrWhiteSpace(other.BlockId))
			{
				return response;
			}

			if (!string.IsNullOrWhiteSpace(BlockId) && !BlockId.Equals(other.BlockId))
			{
				return response;
			}

			if (string.IsNullOrWhiteSpace(TtlId) && !string.IsNullOrWhiteSpace(other.TtlId))
			{
				return response;
			}

			if (!string.IsNullOrWhiteSpace(TtlId) && !TtlId.Equals(other.TtlId))
			{
				return response;
			}

			if (string.IsNullOrWhiteSpace(TtlNumber) && !string.IsNullOrWhiteSpace(other.TtlNumber))
			{
				return response;
			}

			if (!string.IsNullOrWhiteSpace(TtlNumber) && !TtlNumber.Equals(other.TtlNumber))
			{
				return response;
			}

			if (string.IsNullOrWhiteSpace(TtlStatus) && !string.IsNullOrWhiteSpace(other.TtlStatus))
			{
				return response;
			}

			if (!string.IsNullOrWhiteSpace(TtlStatus) && !TtlStatus.Equals(other.TtlStatus))
			{
				return response;
			}

			return true;
		}
	}
}
