/*
 * Builds an activity-selection page in Xamarin.Forms. __InitComponentRuntime loads the page's XAML
 * and then looks up each named control into a field, so no field may be read before it runs. The
 * nested loader builds, in code, one tappable tile per item: a frame holding an image above a
 * label. The tile's background, image, text, text color and tap command all come from bindings on
 * the item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TachoGraphApp.CustomLayouts.TouchEffect;
using DLToolkit.Forms.Controls;

namespace TachoGraphApp.Views.RemoteControl
{
	public partial class AddActivityview : ContentPage
	{
		private Label bar_title;
		private Image bar_icon;
		private Grid grid;
		private Image country_icon;
		private Label lblCountry;
		private Button btncncl;
		private FlowListView activityCollectionView;
		private Grid pickerGrid;
		private DatePicker dtpStartDate;
		private TimePicker tpStartTime;
		private DatePicker dtpEndDate;
		private TimePicker tpToTime;
		private Grid gridbtn;

		/// <summary>
		/// The XAML must be loaded first. The FindByName lookups only search the element tree that
		/// LoadFromXaml creates.
		/// </summary>
		void __InitComponentRuntime() {
			this.LoadFromXaml (typeof(AddActivityview));
			bar_title = this.FindByName<Label> ("bar_title");
			bar_icon = this.FindByName<Image> ("bar_icon");
			grid = this.FindByName<Grid> ("grid");
			country_icon = this.FindByName<Image> ("country_icon");
			lblCountry = this.FindByName<Label> ("lblCountry");
			btncncl = this.FindByName<Button> ("btncncl");
			activityCollectionView = this.FindByName<FlowListView> ("activityCollectionView");
			pickerGrid = this.FindByName<Grid> ("pickerGrid");
			dtpStartDate = this.FindByName<DatePicker> ("dtpStartDate");
			tpStartTime = this.FindByName<TimePicker> ("tpStartTime");
			dtpEndDate = this.FindByName<DatePicker> ("dtpEndDate");
			tpToTime = this.FindByName<TimePicker> ("tpToTime");
			gridbtn = this.FindByName<Grid> ("gridbtn");
		}

		private sealed class ActivityTemplateLoader
		{
			internal object[] parentValues;
			internal object root;

			/// <summary>
			/// Each call builds a new frame tree, so no two items share controls. The binding paths
			/// resolve against whatever BindingContext each tile receives.
			/// </summary>
			internal object LoadDataTemplate ()
			{
				var frame = new TouchEffectFrame ();
				// Indexing the application resources throws if the key is missing, and the cast
				// throws if the stored value is not a double.
				frame.Padding = (double)Application.Current.Resources["Padding_10"];
				frame.HorizontalOptions = (Xamarin.Forms.LayoutOptions)new Xamarin.Forms.LayoutOptionsConverter().ConvertFromInvariantString("Fill");
				frame.SetBinding (Xamarin.Forms.Layout.BackgroundColorProperty, new Binding () { Path = "frameColor" });
				// Tapping anywhere on the frame runs the item's ActivityCommand. No
				// CommandParameter is set, so the command receives null.
				var tapRecognizer = new TapGestureRecognizer ();
				tapRecognizer.SetBinding (TapGestureRecognizer.CommandProperty, new Binding () { Path = "ActivityCommand" });
				frame.GestureRecognizers.Add (tapRecognizer);
				var contentGrid = new Grid ();
				contentGrid.HorizontalOptions = (Xamarin.Forms.LayoutOptions)new Xamarin.Forms.LayoutOptionsConverter().ConvertFromInvariantString("CenterAndExpand");
				// The grid has two Auto rows, each sized to its content. The image goes in row 0
				// and the label in row 1.
				var imageRow = new RowDefinition ();
				imageRow.Height = (GridLength)new Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto");
				contentGrid.RowDefinitions.Add (imageRow);
				var labelRow = new RowDefinition ();
				labelRow.Height = (GridLength)new Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto");
				contentGrid.RowDefinitions.Add (labelRow);
				var activityImage = new Image ();
				activityImage.SetValue (Grid.RowProperty, 0);
				activityImage.SetBinding (Image.SourceProperty, new Binding () { Path = "activityImageSource" });
				activityImage.VerticalOptions = (Xamarin.Forms.LayoutOptions)new Xamarin.Forms.LayoutOptionsConverter().ConvertFromInvariantString("Start");
				activityImage.HorizontalOptions = (Xamarin.Forms.LayoutOptions)new Xamarin.Forms.LayoutOptionsConverter().ConvertFromInvariantString("Center");
				contentGrid.Children.Add (activityImage);
				var activityLabel = new Label ();
				activityLabel.SetValue (Grid.RowProperty, 1);
				activityLabel.SetBinding (Label.TextProperty, new Binding () { Path = "activityLabel" });
				// The label's text color is bound per item, like the frame's background. Two items
				// can therefore look different only through their labelColor and frameColor
				// values.
				activityLabel.SetBinding (Label.TextColorProperty, new Binding() { Path = "labelColor" });
				activityLabel.VerticalOptions = (Xamarin.Forms.LayoutOptions)new Xamarin.Forms.LayoutOptionsConverter().ConvertFromInvariantString("CenterAndExpand");
				activityLabel.HorizontalOptions = (Xamarin.Forms.LayoutOptions)new Xamarin.Forms.LayoutOptionsConverter().ConvertFromInvariantString("Center");
				// This resource lookup follows the same rule as the padding above: the key must
				// exist and must hold a Thickness.
				activityLabel.Margin = (Thickness)Application.Current.Resources["Margin_Bottom_5"];
				contentGrid.Children.Add (activityLabel);
				frame.Content = contentGrid;
				return frame;
			}
		}
	}
}
