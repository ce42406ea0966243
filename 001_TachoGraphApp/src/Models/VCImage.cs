/*
 * Bindable image slot whose setters raise PropertyChanged. Setting Source also recomputes
 * UpdateImageVisibility, which in turn picks the frame border colour from application resources,
 * so setting the text drives both visibility and border.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TachoGraphApp.Models
{
	public class VCImage : INotifyPropertyChanged
	{
		private string source;
		private ImageSource imgSource;
		private string fileName;
		private string filePath;
		private byte[] imageBytes;
		private Boolean updateImageVisibility;
		private Color frmBoderColor;

		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				// Compared by string value; Source's own event is raised before the visibility and
				// border updates it triggers.
				if (value != source)
				{
					source = value;
					OnPropertyChanged();
					this.UpdateImageVisibility = !String.IsNullOrWhiteSpace(value);
				}
			}
		}

		public ImageSource ImgSource
		{
			get
			{
				return imgSource;
			}
			set
			{
				if (value != imgSource)
				{
					imgSource = value;
					OnPropertyChanged();
				}
			}
		}

		public string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				if (value != fileName)
				{
					fileName = value;
					OnPropertyChanged();
				}
			}
		}

		public string FilePath
		{
			get
			{
				return filePath;
			}
			set
			{
				if (value != filePath)
				{
					filePath = value;
					OnPropertyChanged();
				}
			}
		}

		public byte[] ImageBytes
		{
			get
			{
				return imageBytes;
			}
			set
			{
				// Arrays compare by reference, so a different array holding the same bytes still
				// raises the event.
				if (value != imageBytes)
				{
					imageBytes = value;
					OnPropertyChanged();
				}
			}
		}

		public Boolean UpdateImageVisibility
		{
			get
			{
				return updateImageVisibility;
			}
			// No equality check here: every assignment raises the event and looks up a colour,
			// which needs Application.Current and both resource keys to exist.
			set
			{
				updateImageVisibility = value;
				OnPropertyChanged();

				if (value)
				{
					this.FrmBorderColor = (Color)Application.Current.Resources["ButtonBlueColor"];
				}
				else
				{
					this.FrmBorderColor = (Color)Application.Current.Resources["TransparentColor"];
				}
			}
		}

		public Color FrmBorderColor
		{
			get
			{
				return frmBoderColor;
			}
			set
			{
				frmBoderColor = value;
				OnPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public void Reset()
		{
			// The chained assignment gives all three the empty string; visibility drops to false
			// only if Source was not already empty.
			this.Source = this.FileName = this.FilePath = String.Empty;
			this.ImgSource = null;
			this.ImageBytes = null;
		}
	}
}
