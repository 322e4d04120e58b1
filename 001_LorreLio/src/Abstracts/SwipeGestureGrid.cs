using System;
using Xamarin.Forms;

namespace LorreLio.Abstracts
{
    /// <summary>
    /// A Grid that reports a tap, and a horizontal pan longer than SwipeThreshold as a swipe left
    /// or right once the finger lifts.
    /// </summary>
    public class SwipeGestureGrid : Grid
    {
        const double SwipeThreshold = 50;
        double panX;

        public event EventHandler Tapped;
        public event EventHandler SwipeLeft;
        public event EventHandler SwipeRight;

        public SwipeGestureGrid()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Tapped?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    panX = 0;
                    break;
                // Some platforms report TotalX as 0 on completion, so the last running value is
                // kept.
                case GestureStatus.Running:
                    panX = e.TotalX;
                    break;
                case GestureStatus.Completed:
                    if (panX <= -SwipeThreshold)
                        SwipeLeft?.Invoke(this, EventArgs.Empty);
                    else if (panX >= SwipeThreshold)
                        SwipeRight?.Invoke(this, EventArgs.Empty);
                    panX = 0;
                    break;
                case GestureStatus.Canceled:
                    panX = 0;
                    break;
            }
        }
    }
}
