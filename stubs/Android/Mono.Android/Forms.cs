// Stand-in for the Android part of Xamarin.Forms (Xamarin.Forms.Platform.Android): Forms.Init installs
// the platform services (main looper dispatch, timers, ticker, named and native sizes, storage) and
// registers the [assembly: Dependency], ExportRenderer and ExportEffect types as Forms does;
// FormsAppCompatActivity loads the Application and passes the activity's lifecycle, back and up to it.
// The platform sends Appearing/Disappearing as pages come and go on screen, shows alerts, action sheets,
// prompts and the picker dialogs as Android dialogs, and lays pages out on a 360 x 640 screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AAlertDialog = Android.App.AlertDialog;
using AContentRes = Android.Content.Res.UiMode;
using AEditText = Android.Widget.EditText;
using AIMenuItem = Android.Views.IMenuItem;
using AndroidResource = Android.Resource;
using XApplication = Xamarin.Forms.Application;

[assembly: Xamarin.Forms.Dependency(typeof(ResourcesProvider))]
[assembly: Xamarin.Forms.Dependency(typeof(Deserializer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable 618
            Context = activity;
#pragma warning restore 618
            if (IsInitialized) return;
            foreach (var name in activity.GetType().Assembly.GetReferencedAssemblies())
                try { Assembly.Load(name); } catch (Exception) { }
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone in this stub, whereas Forms on Android chooses Tablet or
            // Phone from the device configuration, such as its smallest screen width.
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
            IsInitialized = true;
        }
    }

    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        XApplication application;
        bool started, asleep;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(XApplication application)
        {
            if (!Forms.IsInitialized) throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before LoadApplication.");
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            XApplication.SetCurrentApplication(application);
            FormsPlatform.Attach();
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (application == null) return;
            if (!started)
            {
                started = true;
                application.SendStart();
            }
            else if (asleep)
            {
                asleep = false;
                application.SendResume();
            }
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            if (application == null || !started || asleep) return;
            asleep = true;
            application.SendSleep();
        }

        /// <summary>Back goes to the top modal page or the main page (which pops navigation or closes the flyout); else the activity finishes.</summary>
        public override void OnBackPressed()
        {
            var root = FormsPlatform.RootPage(XApplication.Current);
            if (root != null && root.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }

        /// <summary>The toolbar's Home button: up in a navigation stack, else the flyout's menu button.</summary>
        public override bool OnOptionsItemSelected(AIMenuItem item)
        {
            if (item.ItemId != AndroidResource.Id.Home) return base.OnOptionsItemSelected(item);
            var pages = FormsPlatform.VisiblePages(XApplication.Current).ToList();
            var navigation = pages.OfType<NavigationPage>().LastOrDefault(n => n.StackDepth > 1);
            if (navigation != null)
            {
                navigation.PopAsync();
                return true;
            }
            var flyout = pages.OfType<FlyoutPage>().LastOrDefault();
            if (flyout == null) return false;
            flyout.IsPresented = !flyout.IsPresented;
            return true;
        }
    }

    /// <summary>What the Android renderers of Forms do for the text screen: page appearance, dialogs, focus, layout.</summary>
    static class FormsPlatform
    {
        public const double ScreenWidth = 360, ScreenHeight = 640;

        static readonly object subscriber = new object();
        static readonly ConditionalWeakTable<VisualElement, object> hooked = new ConditionalWeakTable<VisualElement, object>();
        static readonly ConditionalWeakTable<FlyoutPage, object> flyouts = new ConditionalWeakTable<FlyoutPage, object>();
        static bool attached;

        public static void Attach()
        {
            if (attached) return;
            attached = true;
            Looper.MainLooper?.Queue.AddIdleHandler(new AppearingTracker());
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                var dialog = new AAlertDialog { Title = args.Title, Message = args.Message, Canceled = () => args.SetResult(false) };
                if (args.Accept != null) dialog.Buttons.Add((args.Accept, () => args.SetResult(true)));
                if (args.Cancel != null) dialog.Buttons.Add((args.Cancel, () => args.SetResult(false)));
                dialog.Show();
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var dialog = new AAlertDialog { Title = args.Title, Canceled = () => args.SetResult(args.Cancel) };
                var texts = new List<string> { args.Destruction };
                texts.AddRange(args.Buttons ?? Enumerable.Empty<string>());
                texts.Add(args.Cancel);
                foreach (var text in texts.Where(t => t != null))
                    dialog.Buttons.Add((text, () => args.SetResult(text)));
                dialog.Show();
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) =>
            {
                var input = new AEditText(global::Android.App.Application.Context) { Text = args.InitialValue };
                var dialog = new AAlertDialog { Title = args.Title, Message = args.Message, Input = input, Canceled = () => args.SetResult(null) };
                dialog.Buttons.Add((args.Accept, () => args.SetResult(input.Text)));
                dialog.Buttons.Add((args.Cancel, () => args.SetResult(null)));
                dialog.Show();
            });
        }

        public static Page RootPage(Application app)
        {
            var main = app?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        /// <summary>The pages on screen: the top modal (or main) page and, inside it, the current pages of its containers.</summary>
        public static IEnumerable<Page> VisiblePages(Application app)
        {
            var pages = new List<Page>();
            void Visit(Page page)
            {
                if (page == null) return;
                pages.Add(page);
                if (page is FlyoutPage flyout) { Visit(flyout.Flyout); Visit(flyout.Detail); }
                else if (page is IPageContainer<Page> container) Visit(container.CurrentPage);
            }
            Visit(RootPage(app));
            return pages;
        }

        sealed class AppearingTracker : Java.Lang.Object, MessageQueue.IIdleHandler
        {
            List<Page> shown = new List<Page>();

            public bool QueueIdle()
            {
                var now = VisiblePages(Application.Current).ToList();
                foreach (var page in shown.Where(p => !now.Contains(p)).Reverse().ToList())
                    page.SendDisappearing();
                foreach (var page in now)
                {
                    if (!page.IsPlatformEnabled) page.IsPlatformEnabled = true;
                    if (shown.Contains(page)) continue;
                    if (page is FlyoutPage flyout && !flyouts.TryGetValue(flyout, out _))
                    {
                        flyouts.Add(flyout, null);
                        ((IFlyoutPageController)flyout).BackButtonPressed += (s, e) =>
                        {
                            if (!flyout.IsPresented || !flyout.CanChangeIsPresented) return;
                            e.Handled = true;
                            flyout.IsPresented = false;
                        };
                    }
                    page.SendAppearing();
                }
                shown = now;
                return true;
            }
        }

        /// <summary>
        /// Readies a page on screen as its renderers would: every element platform-enabled, focus requests
        /// answered (pickers open their dialogs), animated pops timed, and the page laid out on the
        /// screen.
        /// </summary>
        public static void Prepare(Page page)
        {
            void Walk(Element element)
            {
                if (element is VisualElement visual)
                {
                    if (!visual.IsPlatformEnabled) visual.IsPlatformEnabled = true;
                    if (!hooked.TryGetValue(visual, out _))
                    {
                        hooked.Add(visual, null);
                        ((IVisualElementController)visual).FocusChangeRequested += OnFocusChangeRequested;
                        // An animated pop ends when the phone's page transition has run.
                        if (visual is NavigationPage navigation)
                            ((INavigationPageController)navigation).PopRequested += (s, e) => { if (e.Animated) e.Task = Task.Delay(300).ContinueWith(t => true); };
                    }
                }
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Walk(child);
            }
            Walk(page);
            if (page is FlyoutPage flyout)
            {
                var controller = (IFlyoutPageController)flyout;
                controller.FlyoutBounds = new Rectangle(0, 0, ScreenWidth * 0.8, ScreenHeight);
                controller.DetailBounds = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
            }
            if (page.Bounds != new Rectangle(0, 0, ScreenWidth, ScreenHeight))
                page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
        }

        static void SetFocused(VisualElement element, bool focused) => element.SetValue(VisualElement.IsFocusedPropertyKey, focused);

        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var element = (VisualElement)sender;
            e.Result = true;
            SetFocused(element, e.Focus);
            if (!e.Focus) return;
            switch (element)
            {
                case TimePicker time:
                    ShowPicker("time", time.Time.ToString(@"hh\:mm"), text =>
                    {
                        if (TimeSpan.TryParse(text, out var t)) time.Time = new TimeSpan(t.Hours, t.Minutes, 0);
                    }, element);
                    break;
                case DatePicker date:
                    ShowPicker("date", date.Date.ToString("yyyy-MM-dd"), text =>
                    {
                        if (DateTime.TryParse(text, out var d)) date.Date = d.Date;
                    }, element);
                    break;
                case Picker picker:
                    var dialog = new AAlertDialog { Title = picker.Title, Canceled = () => SetFocused(picker, false) };
                    for (int i = 0; i < picker.Items.Count; i++)
                    {
                        int index = i;
                        dialog.Buttons.Add((picker.Items[i], () => { picker.SelectedIndex = index; SetFocused(picker, false); }));
                    }
                    dialog.Show();
                    break;
            }
        }

        static void ShowPicker(string kind, string value, Action<string> set, VisualElement element)
        {
            var input = new AEditText(global::Android.App.Application.Context) { Text = value };
            var dialog = new AAlertDialog { Title = kind + " picker", Input = input, Canceled = () => SetFocused(element, false) };
            dialog.Buttons.Add(("OK", () => { set(input.Text); SetFocused(element, false); }));
            dialog.Buttons.Add(("Cancel", () => SetFocused(element, false)));
            dialog.Show();
        }

        /// <summary>The size a native control would take: text by 0.55 em a glyph, controls at Android's usual sizes.</summary>
        public static SizeRequest NativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double font = view.GetType().GetProperty("FontSize")?.GetValue(view) is double f && f > 0 ? f : 14;
            double TextWidth(string s) => (s ?? "").Length * font * 0.55;
            double w = double.IsInfinity(widthConstraint) ? ScreenWidth : widthConstraint;
            Size size;
            switch (view)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    double width = TextWidth(text);
                    int lines = Math.Max(1, (int)Math.Ceiling(width / Math.Max(1, w)));
                    size = new Size(Math.Min(width, w), lines * font * 1.3);
                    break;
                case Button button: size = new Size(TextWidth(button.Text) + 32, 48); break;
                case Switch _: size = new Size(52, 32); break;
                case ProgressBar _: size = new Size(Math.Min(w, 200), 8); break;
                case Slider _: size = new Size(Math.Min(w, 200), 40); break;
                case InputView _:
                case Picker _:
                case DatePicker _:
                case TimePicker _: size = new Size(Math.Min(w, 200), 48); break;
                case ItemsView _:
                case ListView _: size = new Size(w, double.IsInfinity(heightConstraint) ? 400 : heightConstraint); break;
                default: size = new Size(48, 48); break;
            }
            return new SizeRequest(size, new Size(Math.Min(size.Width, 48), Math.Min(size.Height, 48)));
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        readonly Handler main = new Handler(Looper.MainLooper);

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme =>
            (global::Android.App.Application.Context.Resources.Configuration.UiMode & AContentRes.NightMask) == AContentRes.NightYes ? OSAppTheme.Dark : OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => main.Post(action);
        public Ticker CreateTicker() => new LooperTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Any name gives Color.Default in this stub, unlike Forms on Android, which looks the name
        /// up among the system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var request = WebRequest.Create(uri);
            using (cancellationToken.Register(request.Abort))
                return (await request.GetResponseAsync().ConfigureAwait(false)).GetResponseStream();
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri) =>
            global::Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            long ms = (long)interval.TotalMilliseconds;
            Action tick = null;
            tick = () => { if (callback()) main.PostDelayed(tick, ms); };
            main.PostDelayed(tick, ms);
        }

        public void QuitApplication() => global::Android.App.ActivityThread.Top?.Finish();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            FormsPlatform.NativeSize(view, widthConstraint, heightConstraint);
    }

    /// <summary>Animation frames every 16 ms on the main looper while Forms animates.</summary>
    sealed class LooperTicker : Ticker
    {
        readonly Handler main = new Handler(Looper.MainLooper);
        int generation;

        protected override void EnableTimer()
        {
            int current = ++generation;
            Action frame = null;
            frame = () =>
            {
                if (current != generation) return;
                SendSignals();
                main.PostDelayed(frame, 16);
            };
            main.PostDelayed(frame, 16);
        }

        protected override void DisableTimer() => generation++;
    }

    sealed class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(FormsPlatform.ScreenWidth, FormsPlatform.ScreenHeight);
        public override double ScalingFactor => 3;
    }

    /// <summary>The app's isolated storage: a folder under LocalApplicationData.</summary>
    sealed class AppStorage : IIsolatedStorageFile
    {
        static string Root => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ".isolated-storage");
        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>The system styles of Device.Styles.</summary>
    sealed class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            Style LabelStyle(double size) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(24),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                [Device.Styles.BodyStyleKey] = LabelStyle(16),
                [Device.Styles.CaptionStyleKey] = LabelStyle(12),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
            };
        }
    }

    /// <summary>Application.Properties, saved in a file of the app's storage.</summary>
    sealed class Deserializer : IDeserializer
    {
        const string File = "PropertyStore.forms";

        public async Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            var store = new AppStorage();
            if (!await store.GetFileExistsAsync(File)) return null;
            using (var stream = await store.OpenFileAsync(File, FileMode.Open, FileAccess.Read))
            {
                if (stream.Length == 0) return null;
                try { return (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream); }
                catch (SerializationException) { return null; }
            }
        }

        public async Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = await new AppStorage().OpenFileAsync(File, FileMode.Create, FileAccess.Write))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
        }
    }
}
