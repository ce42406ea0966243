/*
 * Builds the add-activity page's whole visual tree in code: a scroll view wrapping a four-row grid
 * that holds a country section, a two-column activity list, start and end date/time pickers, and
 * save/cancel buttons. Almost every shown value is a binding to a path on the page's
 * BindingContext, such as BeginCountry, StartDate, EndTime or SaveCommand, so the page's state
 * lives in that context rather than in fields. Styles, colors and sizes come from StaticResource
 * by key, and fixed text comes from Translate. InitializeComponent creates the named fields, so it
 * must run before they are touched. The only event wired here is DateSelected on the end-date
 * picker.
 */
using System.Collections.Generic;
using DLToolkit.Forms.Controls;
using TachoGraphApp.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.RemoteControl
{
public partial class AddActivityview : ContentPage
{
/// <summary>
/// Runs in three phases: it creates every named control, then registers the names, then configures
/// and nests the controls. Assigning the scroll view to Content comes last, so the finished tree is
/// attached in one step.
/// </summary>
private void InitializeComponent () {
	// The new dictionary is empty and nothing is added to it here, so every StaticResource call in
	// this method falls through to the application's resources.
	this.Resources = new global::Xamarin.Forms.ResourceDictionary();

	bar_title = new Label();
	bar_icon = new Image();
	grid = new Grid();
	country_icon = new Image();
	lblCountry = new Label();
	btncncl = new Button();
	activityCollectionView = new FlowListView();
	pickerGrid = new Grid();
	dtpStartDate = new DatePicker();
	tpStartTime = new TimePicker();
	dtpEndDate = new DatePicker();
	tpToTime = new TimePicker();
	gridbtn = new Grid();
	// Kept local rather than stored in a field. It is still handed to the activity template loader
	// and ends up as the page content.
	var scrollView = new ScrollView();

	global::Xamarin.Forms.Internals.INameScope nameScope0;
	// Reuses the page's existing name scope if it has one, otherwise creates a new one. The
	// registrations that follow let FindByName on the page resolve these controls. StyleId is
	// given the same name only when it is still null, so a StyleId set earlier is kept.
	global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope0 = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new global::Xamarin.Forms.Internals.NameScope());
	nameScope0.RegisterName("bar_title", bar_title);
	if (bar_title.StyleId == null)
	  bar_title.StyleId = "bar_title";
	nameScope0.RegisterName("bar_icon", bar_icon);
	if (bar_icon.StyleId == null)
	  bar_icon.StyleId = "bar_icon";
	nameScope0.RegisterName("grid", grid);
	if (grid.StyleId == null)
	  grid.StyleId = "grid";
	nameScope0.RegisterName("country_icon", country_icon);
	if (country_icon.StyleId == null)
	  country_icon.StyleId = "country_icon";
	nameScope0.RegisterName("lblCountry", lblCountry);
	if (lblCountry.StyleId == null)
	  lblCountry.StyleId = "lblCountry";
	nameScope0.RegisterName("btncncl", btncncl);
	if (btncncl.StyleId == null)
	  btncncl.StyleId = "btncncl";
	nameScope0.RegisterName("activityCollectionView", activityCollectionView);
	if (activityCollectionView.StyleId == null)
	  activityCollectionView.StyleId = "activityCollectionView";
	nameScope0.RegisterName("pickerGrid", pickerGrid);
	if (pickerGrid.StyleId == null)
	  pickerGrid.StyleId = "pickerGrid";
	nameScope0.RegisterName("dtpStartDate", dtpStartDate);
	if (dtpStartDate.StyleId == null)
	  dtpStartDate.StyleId = "dtpStartDate";
	nameScope0.RegisterName("tpStartTime", tpStartTime);
	if (tpStartTime.StyleId == null)
	  tpStartTime.StyleId = "tpStartTime";
	nameScope0.RegisterName("dtpEndDate", dtpEndDate);
	if (dtpEndDate.StyleId == null)
	  dtpEndDate.StyleId = "dtpEndDate";
	nameScope0.RegisterName("tpToTime", tpToTime);
	if (tpToTime.StyleId == null)
	  tpToTime.StyleId = "tpToTime";
	nameScope0.RegisterName("gridbtn", gridbtn);
	if (gridbtn.StyleId == null)
	  gridbtn.StyleId = "gridbtn";

	// Like every StaticResource call, this throws KeyNotFoundException if the key is missing from
	// both the page and the application resources.
	this.BackgroundColor = StaticResource<Color>("AddActivityBackGroundColor");

	// Navigation bar title view
	var titleGrid = new Grid();
	bar_title.Style = StaticResource<Style>("NavBarTitleLabel");
	titleGrid.Children.Add(bar_title);
	bar_icon.SetBinding(Image.SourceProperty, new Binding { Path = "ZensaVioIconSource" });
	bar_icon.HorizontalOptions = LayoutOptions.End;
	bar_icon.VerticalOptions = LayoutOptions.Center;
	titleGrid.Children.Add(bar_icon);
	// The label and the icon share the single cell of titleGrid. End alignment pushes the icon to
	// the far side, over the title label.
	NavigationPage.SetTitleView(this, titleGrid);

	// Three auto-height rows hold the country section, the list and the pickers. The fourth row is
	// star-sized and holds the buttons.
	grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

	// Country section
	var countryGrid = new Grid {
		HorizontalOptions = LayoutOptions.FillAndExpand,
		VerticalOptions = LayoutOptions.Fill
	};
	Grid.SetRow(countryGrid, 0);
	// The columns are a fixed 60 units for the flag, a star column for the country name and an
	// auto column for the change button. Of the rows, the first (star) holds the content, the
	// second holds the separator and the third holds the "select activity" label.
	countryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
	countryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
	countryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
	countryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
	countryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	countryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

	country_icon.Style = StaticResource<Style>("AddActivityCountryImage");
	country_icon.SetBinding(Image.SourceProperty, new Binding { Path = "BeginCountryFlag" });
	// No row or column is set, so the flag sits in cell 0,0.
	countryGrid.Children.Add(country_icon);

	var countryNameGrid = new Grid {
		Style = StaticResource<Style>("AddActivityGrid")
	};
	Grid.SetColumn(countryNameGrid, 1);
	var beginCountryLabel = new Label {
		Style = StaticResource<Style>("AddActivityLabel"),
		Text = Translate("begin_country"),
		VerticalOptions = LayoutOptions.End
	};
	countryNameGrid.Children.Add(beginCountryLabel);
	lblCountry.Style = StaticResource<Style>("AddActivityCountryNameLabel");
	lblCountry.SetBinding(Label.TextProperty, new Binding { Path = "BeginCountry" });
	lblCountry.VerticalOptions = LayoutOptions.Start;
	Grid.SetRow(lblCountry, 1);
	// The caption stays in the default row 0 and the bound country name goes in row 1 beneath it.
	countryNameGrid.Children.Add(lblCountry);
	countryGrid.Children.Add(countryNameGrid);

	btncncl.Style = StaticResource<Style>("AddActivityCancelButton");
	btncncl.Text = Translate("change_button");
	btncncl.HorizontalOptions = LayoutOptions.EndAndExpand;
	btncncl.VerticalOptions = LayoutOptions.CenterAndExpand;
	// It shares the cancel-button style, but tapping it invokes ChangeCountryCommand.
	btncncl.SetBinding(Button.CommandProperty, new Binding { Path = "ChangeCountryCommand" });
	Grid.SetColumn(btncncl, 2);
	countryGrid.Children.Add(btncncl);

	var separator = new BoxView {
		Style = StaticResource<Style>("AddActivityBoxView")
	};
	Grid.SetRow(separator, 1);
	// Spanning all three columns draws the separator under the flag, the name and the button
	// together.
	Grid.SetColumnSpan(separator, 3);
	countryGrid.Children.Add(separator);

	var selectActivityLabel = new Label {
		Style = StaticResource<Style>("AddActivityLabel"),
		Text = Translate("select_activity"),
		VerticalOptions = LayoutOptions.Start,
		HorizontalOptions = LayoutOptions.Center,
		Margin = new Thickness(0, 27, 0, 13)
	};
	Grid.SetRow(selectActivityLabel, 2);
	Grid.SetColumnSpan(selectActivityLabel, 3);
	countryGrid.Children.Add(selectActivityLabel);
	grid.Children.Add(countryGrid);

	// Activity list
	Grid.SetRow(activityCollectionView, 1);
	activityCollectionView.HorizontalOptions = LayoutOptions.FillAndExpand;
	activityCollectionView.HasUnevenRows = true;
	activityCollectionView.BackgroundColor = StaticResource<Color>("TransparentColor");
	// Items come from ActivityCollectionList. With FlowColumnCount set to 2, they are laid out two
	// per row, for example five activities make three rows with the last one half filled.
	activityCollectionView.SetBinding(FlowListView.FlowItemsSourceProperty, new Binding { Path = "ActivityCollectionList" });
	activityCollectionView.SetBinding(ListView.SelectedItemProperty, new Binding { Path = "SelectedActivity" });
	activityCollectionView.SelectionMode = ListViewSelectionMode.Single;
	activityCollectionView.FlowColumnCount = 2;
	// The list height is fixed per device type: 270 on phones and 150 on tablets. The list does
	// not grow to fit its items.
	activityCollectionView.HeightRequest = new OnIdiom<double> { Phone = 270, Tablet = 150 };
	var activityTemplate = new DataTemplate();
	// The loader receives the chain of enclosing objects (template, list, grid, scroll view, page)
	// and the page as root. Assigning LoadDataTemplate to LoadTemplate makes every cell built from
	// activityTemplate go through that loader.
	var activityTemplateLoader = new ActivityTemplateLoader {
		parentValues = new object[] { activityTemplate, activityCollectionView, grid, scrollView, this },
		root = this
	};
	((global::Xamarin.Forms.Internals.IDataTemplate)activityTemplate).LoadTemplate = activityTemplateLoader.LoadDataTemplate;
	activityCollectionView.FlowColumnTemplate = activityTemplate;
	grid.Children.Add(activityCollectionView);

	// Date and time pickers
	Grid.SetRow(pickerGrid, 2);
	pickerGrid.Margin = StaticResource<Thickness>("Margin_Bottom_20");
	// Six auto rows, in order: the start header, the start date/time captions, the start pickers,
	// the "to" header, the end captions and the end pickers. Dates use column 0 and times use
	// column 1.
	pickerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	pickerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	pickerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	pickerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	pickerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
	pickerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

	var activityStartLabel = new Label {
		Style = StaticResource<Style>("AddActivityLabel"),
		Text = Translate("activity_start")
	};
	Grid.SetRow(activityStartLabel, 0);
	pickerGrid.Children.Add(activityStartLabel);

	var startDateLabel = new Label {
		Style = StaticResource<Style>("AddActivityLabel"),
		Text = Translate("date_")
	};
	Grid.SetRow(startDateLabel, 1);
	pickerGrid.Children.Add(startDateLabel);

	var startTimeLabel = new Label {
		Style = StaticResource<Style>("AddActivityLabel"),
		Text = Translate("calendardetailtime")
	};
	Grid.SetRow(startTimeLabel, 1);
	Grid.SetColumn(startTimeLabel, 1);
	pickerGrid.Children.Add(startTimeLabel);

	Grid.SetRow(dtpStartDate, 2);
	dtpStartDate.Style = StaticResource<Style>("DatePickerLocal");
	dtpStartDate.SetBinding(DatePicker.DateProperty, new Binding { Path = "StartDate" });
	// The display format is bound rather than fixed, so the view model decides how dates are
	// shown. The end-date picker uses the same path.
	dtpStartDate.SetBinding(DatePicker.FormatProperty, new Binding { Path = "DisplayDeviceShortDateFromat" });
	pickerGrid.Children.Add(dtpStartDate);

	Grid.SetRow(tpStartTime, 2);
	Grid.SetColumn(tpStartTime, 1);
	tpStartTime.Style = StaticResource<Style>("TimePickerLocal");
	tpStartTime.SetBinding(TimePicker.TimeProperty, new Binding { Path = "StartTime" });
	tpStartTime.SetBinding(TimePicker.FormatProperty, new Binding { Path = "DisplayDeviceShortTimeFromatWithAMPM" });
	pickerGrid.Children.Add(tpStartTime);

	var toLabel = new Label {
		Style = StaticResource<Style>("AddActivityLabel"),
		Text = Translate("to_")
	};
	Grid.SetRow(toLabel, 3);
	Grid.SetColumn(toLabel, 0);
	pickerGrid.Children.Add(toLabel);

	var endDateLabel = new Label {
		Style = StaticResource<Style>("AddActivityLabel"),
		Text = Translate("date_")
	};
	Grid.SetRow(endDateLabel, 4);
	Grid.SetColumn(endDateLabel, 0);
	pickerGrid.Children.Add(endDateLabel);

	var endTimeLabel = new Label {
		Style = StaticResource<Style>("AddActivityLabel"),
		Text = Translate("calendardetailtime")
	};
	Grid.SetRow(endTimeLabel, 4);
	Grid.SetColumn(endTimeLabel, 1);
	pickerGrid.Children.Add(endTimeLabel);

	Grid.SetRow(dtpEndDate, 5);
	Grid.SetColumn(dtpEndDate, 0);
	dtpEndDate.Style = StaticResource<Style>("DatePickerLocal");
	dtpEndDate.SetBinding(DatePicker.DateProperty, new Binding { Path = "EndDate" });
	dtpEndDate.SetBinding(DatePicker.FormatProperty, new Binding { Path = "DisplayDeviceShortDateFromat" });
	// Besides updating EndDate through the binding, picking an end date also calls the page's
	// DtpEndDateDateSelected handler.
	dtpEndDate.DateSelected += this.DtpEndDateDateSelected;
	pickerGrid.Children.Add(dtpEndDate);

	Grid.SetRow(tpToTime, 5);
	Grid.SetColumn(tpToTime, 1);
	tpToTime.Style = StaticResource<Style>("TimePickerLocal");
	tpToTime.SetBinding(TimePicker.TimeProperty, new Binding { Path = "EndTime" });
	tpToTime.SetBinding(TimePicker.FormatProperty, new Binding { Path = "DisplayDeviceShortTimeFromatWithAMPM" });
	pickerGrid.Children.Add(tpToTime);
	grid.Children.Add(pickerGrid);

	// Save and cancel buttons
	Grid.SetRow(gridbtn, 3);
	// The resource must be stored as a double, or the cast inside StaticResource fails.
	gridbtn.ColumnSpacing = StaticResource<double>("Padding_10");
	gridbtn.VerticalOptions = LayoutOptions.EndAndExpand;

	var saveButton = new Button {
		Text = Translate("save_activities"),
		VerticalOptions = LayoutOptions.End
	};
	Grid.SetColumn(saveButton, 0);
	// Style, enabled state and command are all bound, so the view model alone decides how the save
	// button looks and whether it can be tapped.
	saveButton.SetBinding(VisualElement.StyleProperty, new Binding { Path = "SaveButtonStyle" });
	saveButton.SetBinding(VisualElement.IsEnabledProperty, new Binding { Path = "SaveButtonEnableDisable" });
	saveButton.SetBinding(Button.CommandProperty, new Binding { Path = "SaveCommand" });
	gridbtn.Children.Add(saveButton);

	var cancelButton = new Button {
		Style = StaticResource<Style>("AddActivityCancelButton"),
		Text = Translate("cancel"),
		VerticalOptions = LayoutOptions.End
	};
	Grid.SetColumn(cancelButton, 1);
	cancelButton.SetBinding(Button.CommandProperty, new Binding { Path = "CancelCommand" });
	gridbtn.Children.Add(cancelButton);
	grid.Children.Add(gridbtn);

	// Putting the grid inside the scroll view lets the whole form scroll when it is taller than
	// the screen.
	scrollView.Content = grid;
	this.Content = scrollView;
}

/// <summary>
/// Looks the key up in the page's own Resources first and only then in
/// Application.Current.Resources. For example, "Padding_10" is not in the empty page dictionary, so
/// it resolves from the application. If both lookups miss, it throws KeyNotFoundException naming
/// the key. The (T) cast throws InvalidCastException when the stored value is of another type, for
/// example an int requested as a double.
/// </summary>
private T StaticResource<T>(string key)
{
	if (Resources.TryGetValue(key, out object value) || Application.Current.Resources.TryGetValue(key, out value))
		return (T)value;
	throw new KeyNotFoundException($"StaticResource not found for key {key}");
}

/// <summary>
/// Builds a TranslateExtension for the key and takes its ProvideValue result with a null service
/// provider, cast to string. The text is resolved once, when the page is built, and stored as a
/// plain string, so the labels here do not update on their own afterwards.
/// </summary>
private static string Translate(string key)
{
	return (string)((IMarkupExtension)new TranslateExtension { Key = key }).ProvideValue(null);
}
}
}
