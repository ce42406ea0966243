/*
 * SQLite row type for a single text message that can also act as a bindable list item. Only
 * IsSelected raises PropertyChanged, and only on a real change. Every other property, including
 * MessageDateTime, changes silently. IsSelected has no Ignore attribute, so it is mapped as a
 * column like the other properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TachoGraphApp.OfflineDatabase
{
	[SQLite.Table("TGMessage")]
	public class TGMessage : INotifyPropertyChanged
	{
		#region Properties
		[SQLite.PrimaryKey, SQLite.AutoIncrement]
		public long ID { get; set; }

		public string MessageText { get; set; }
		public string MessageTo { get; set; }
		public string MessageFrom { get; set; }
		public string AccountId { get; set; }

		public bool IsOutgoing { get; set; }
		/// <summary>
		/// A new instance is stamped with the local time at construction; assigning MessageDateTime
		/// replaces it.
		/// </summary>
		DateTime _messageDateTime = DateTime.Now;
		public DateTime MessageDateTime
		{
			get
			{
				return _messageDateTime;
			}
			set
			{
				_messageDateTime = value;
			}

		}

		bool isSelected;
		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{

				// The equality check means setting the same value raises no event, so it cannot
				// loop through a two-way binding.
				if (isSelected != value)
				{
					isSelected = value;
					OnPropertyChanged();
				}
			}
		}


		#endregion

		#region PropertyChanged       
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{

			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		}
		#endregion
	}
}
