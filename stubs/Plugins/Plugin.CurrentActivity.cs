// Stand-in for the Plugin.CurrentActivity package (not served here): holds the activity MainActivity sets.
namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Android.App.Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivity();

        class CurrentActivity : ICurrentActivity
        {
            public Android.App.Activity Activity { get; set; }
        }
    }
}
