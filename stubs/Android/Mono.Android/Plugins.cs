// Stand-in for Plugin.CurrentActivity: the activity on top.
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        Context AppContext { get; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            Activity activity;

            /// <summary>The activity set last, else the one on top of the activity stack.</summary>
            public Activity Activity
            {
                get => activity != null && !activity.IsFinishing ? activity : ActivityThread.Top;
                set => activity = value;
            }

            public Context AppContext => Application.Context;

            public void Init(Activity activity, Bundle bundle) => Activity = activity;
        }
    }
}
