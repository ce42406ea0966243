/*
 * Row item for a bound list: the constructor sets image, title and row type, which raise no change
 * events, while Time notifies so that a bound label refreshes whenever it changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TachoGraphApp.Enum;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
	/// <summary>
	/// Preserve keeps the linker from stripping members that are reached only through data binding.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class QUARIREXCounterListModel : INotifyPropertyChanged
	{
		string _time;
		public QUARIREXCounterListModelRowTypeEnum RowType { get; set; }
		public string Title { get; set; }
		public string Time
		{
			get { return _time; }
			set
			{
				// Assigning an equal string raises nothing.
				if (_time != value)
				{
					_time = value;
					OnPropertyChanged();
				}
			}
		}
		public string ImageSource { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public QUARIREXCounterListModel(string imageSource, string title, QUARIREXCounterListModelRowTypeEnum rowType)
		{
			Title = title;
			ImageSource = imageSource;
			RowType = rowType;
		}
	}
}
