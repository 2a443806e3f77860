/*
 * Counts idle time toward `IdleConstants.WarningLeadTime` for a countdown popup. It exposes the
 * whole seconds left and the percentage left. `EscalationRequested` is raised once when the
 * threshold is reached. Each `Tick` adds exactly one second, so the caller must call it once per
 * second.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelmeMex.Common.Constants;

namespace SelmeMex.ViewModel
{
    public partial class IdlePopupViewModel : ViewModelBase
    {
        private static readonly TimeSpan EscalationThreshold = IdleConstants.WarningLeadTime;

        private TimeSpan _elapsed;
        private bool _escalated;

        [ObservableProperty]
        private int secondsRemaining;

        [ObservableProperty]
        private double remainingPercent;

        public event Action? EscalationRequested;

        public IdlePopupViewModel(TimeSpan startingElapsed = default)
        {
            _elapsed = startingElapsed;
            SecondsRemaining = ComputeSecondsRemaining();
            RemainingPercent = ComputeRemainingPercent();
        }

        public void Tick()
        {
            _elapsed = _elapsed.Add(TimeSpan.FromSeconds(1));

            SecondsRemaining = ComputeSecondsRemaining();
            RemainingPercent = ComputeRemainingPercent();

            // `_escalated` ensures the event fires only once, even as ticks continue past the
            // threshold.
            if (!_escalated && _elapsed >= EscalationThreshold)
            {
                _escalated = true;
                EscalationRequested?.Invoke();
            }
        }

        private int ComputeSecondsRemaining()
        {
            double seconds = (EscalationThreshold - _elapsed).TotalSeconds;
            // Rounds up, so 1.5 s left shows as 2. Once elapsed passes the threshold, the negative
            // value clamps to 0.
            return Math.Max(0, (int)Math.Ceiling(seconds));
        }

        private double ComputeRemainingPercent()
        {
            double fraction = _elapsed.TotalSeconds / EscalationThreshold.TotalSeconds;
            return Math.Clamp(100.0 - fraction * 100.0, 0.0, 100.0);
        }
    }
}
