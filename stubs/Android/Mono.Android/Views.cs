// Stand-in for Android.Views and Android.Widget: a tree of views that holds what the app reads and
// sets (ids, text, click and long-click listeners), layouts inflated from the app's layout XML files,
// the window, and Toast (each toast shown prints one line "[toast] text").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, CenterHorizontal = 1, CenterVertical = 16, Center = 17, Fill = 119 }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0, LightStatusBar = 0x2000 }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 0x80, TranslucentStatus = 0x4000000, DrawsSystemBarBackgrounds = unchecked((int)0x80000000) }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    /// <summary>A menu item the host raises (the toolbar's Home/up button).</summary>
    sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id) { ItemId = id; }
        public int ItemId { get; }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; internal set; }
        public float RawX { get; internal set; }
        public float RawY { get; internal set; }
    }

    public class View : Java.Lang.Object
    {
        public class LongClickEventArgs : EventArgs { public bool Handled { get; set; } = true; }
        public class GenericMotionEventArgs : EventArgs { public MotionEvent Event { get; internal set; } public bool Handled { get; set; } }
        public class LayoutChangeEventArgs : EventArgs { }

        public View(Context context) { Context = context; }

        public Context Context { get; }
        /// <summary>
        /// Starts at 0, not Android's NO_ID (-1), so FindViewById(0) returns the first view without
        /// an id.
        /// </summary>
        public int Id { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public float ScaleY { get; set; } = 1;
        /// <summary>
        /// No layout pass runs here, so these stay 0 unless set from inside this assembly.
        /// </summary>
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int MeasuredHeight { get; internal set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<GenericMotionEventArgs> GenericMotion;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        internal bool HasClickListener => Click != null;
        internal bool HasLongClickListener => LongClick != null;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs();
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetBackground(Drawable background) => Background = background;
        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetForegroundGravity(GravityFlags gravity) { }
        public void Invalidate() { }
        public void PostInvalidate() { }

        /// <summary>
        /// Always false here; no touch reaches listeners or children.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => false;
        protected virtual void OnVisibilityChanged(View changedView, [Runtime.GeneratedEnum] ViewStates visibility) { }

        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            /// <summary>
            /// A null source gives wrap_content here; Android throws on null.
            /// </summary>
            public LayoutParams(LayoutParams source) : this(source?.Width ?? -2, source?.Height ?? -2) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child)
        {
            // A child that already has a parent is taken over without leaving the old one; Android
            // throws IllegalStateException.
            children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (children.Remove(child)) child.Parent = null;
        }

        public void SetClipChildren(bool clipChildren) { }
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }
        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime) => true;

        internal override View FindViewTraversal(int id) =>
            base.FindViewTraversal(id) ?? children.Select(c => c.FindViewTraversal(id)).FirstOrDefault(v => v != null);
    }

    public sealed class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public View DecorView { get; } = new FrameLayoutView();
        public Color StatusBarColor { get; private set; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetStatusBarColor(Color color) => StatusBarColor = color;

        sealed class FrameLayoutView : ViewGroup { public FrameLayoutView() : base(Android.App.Application.Context) { } }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>The screen: a portrait phone display that does not rotate.</summary>
    public sealed class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }

    sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public static WindowManager Instance { get; } = new WindowManager();
        public Display DefaultDisplay { get; } = new Display();
    }

    /// <summary>
    /// Builds views from the app's layout files (Resources/layout/name.xml beside the app assembly, name
    /// being the Resource.Layout field of the id in lower case, as Android names layout files), giving each element its Resource.Id and text.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        internal LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            var name = Package.ResourceName("Layout", resource);
            var file = name == null ? null : System.IO.Path.Combine(Package.Dir, "Resources", "layout", name.ToLowerInvariant() + ".xml");
            if (file == null || !File.Exists(file))
                throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + (name != null ? " (layout/" + name + ")" : ""));
            var view = Create(XDocument.Load(file).Root);
            // Returns the inflated view even when root is given; Android returns root then.
            root?.AddView(view);
            return view;
        }

        View Create(XElement element)
        {
            var tag = element.Name.LocalName;
            View view;
            // Unknown tags become a plain View or ViewGroup rather than failing as Android's
            // inflater does, and only the id and text attributes are read.
            if (tag.EndsWith("EditText")) view = new Widget.EditText(context);
            else if (tag.EndsWith("Button")) view = new Widget.Button(context);
            else if (tag.EndsWith("TextView")) view = new Widget.TextView(context);
            else if (tag.EndsWith("Toolbar")) view = new AndroidX.AppCompat.Widget.Toolbar(context);
            else if (tag.EndsWith("TabLayout")) view = new Google.Android.Material.Tabs.TabLayout(context);
            else if (tag.EndsWith("LinearLayout")) view = new Widget.LinearLayout(context);
            else if (element.HasElements || tag.EndsWith("Layout")) view = new ViewGroup(context);
            else view = new View(context);
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null) view.Id = Package.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            if (view is Widget.TextView text) text.Text = (string)element.Attribute(AndroidNs + "text");
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Create(child));
            return view;
        }
    }

    public class GestureDetector : Java.Lang.Object
    {
        public interface IOnGestureListener { }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener { }

        public GestureDetector(Context context, IOnGestureListener listener) { }

        public bool IsLongpressEnabled { get; set; }

        /// <summary>
        /// Detects nothing: the listener is ignored and every event reports unhandled.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e) => false;
    }

    /// <summary>The orientation sensor of a phone lying still: once enabled it reports nothing.</summary>
    public abstract class OrientationEventListener : Java.Lang.Object
    {
        protected OrientationEventListener(IntPtr javaReference, Runtime.JniHandleOwnership transfer) { }
        protected OrientationEventListener(Context context) { }
        protected OrientationEventListener(Context context, SensorDelay rate) { }

        public bool CanDetectOrientation() => true;
        public virtual void Enable() { }
        public virtual void Disable() { }
        public abstract void OnOrientationChanged(int orientation);
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
        public GravityFlags Gravity { get; set; }
        public ColorStateList BackgroundTintList { get; set; }
        public Text.TextPaint Paint { get; } = new Text.TextPaint();
        public Color TextColor { get; private set; }

        public void SetTextColor(Color color) => TextColor = color;
        /// <summary>
        /// The unit is ignored: the size is stored as given, where Android converts it to pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => Paint.TextSize = size;
        public void SetLines(int lines) { }
        public void SetMaxLines(int maxLines) { }
        public void SetAllCaps(bool allCaps) { }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }

    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class Switch : Button
    {
        public Switch(Context context) : base(context) { }
        public Drawable TrackDrawable { get; set; } = new ColorDrawable(Color.Transparent);
        public Drawable ThumbDrawable { get; set; } = new ColorDrawable(Color.Transparent);
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }

    /// <summary>Holds the child views of Android's search_view layout: search_bar > search_edit_frame > search_plate > search_src_text.</summary>
    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context)
        {
            var plate = new LinearLayout(context);
            plate.AddView(new EditText(context));
            var frame = new LinearLayout(context);
            frame.AddView(new View(context));
            frame.AddView(plate);
            var bar = new LinearLayout(context);
            bar.AddView(new TextView(context));
            bar.AddView(new View(context));
            bar.AddView(frame);
            AddView(bar);
        }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
        public Color CacheColorHint { get; set; }
        public void SetSelector(int resID) { }
    }

    /// <summary>A toast shown prints one line: "[toast] " and its text (or the text views of its custom view).</summary>
    public class Toast : Java.Lang.Object
    {
        string text;

        public Toast(Context context)
        {
            if (Android.OS.Looper.MyLooper() == null) throw new Java.Lang.RuntimeException("Can't toast on a thread that has not called Looper.prepare()");
        }

        public ToastLength Duration { get; set; }
        public View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { text = text, Duration = duration };

        public void Show()
        {
            var shown = View != null ? string.Join(" ", Texts(View).Where(t => !string.IsNullOrEmpty(t))) : text;
            Console.WriteLine("[toast] " + shown);
        }

        static IEnumerable<string> Texts(View view)
        {
            if (view is TextView t) yield return t.Text;
            if (view is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    foreach (var s in Texts(g.GetChildAt(i))) yield return s;
        }
    }
}
