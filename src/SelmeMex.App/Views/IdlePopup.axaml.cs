using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.ComponentModel;
using SelmeMex.ViewModel;
using Avalonia.Markup.Xaml.MarkupExtensions;

namespace SelmeMex.App.Views;

/// <summary>
/// Idle popup. A small borderless, topmost window that shows a circular countdown
/// ring around the time remaining. It only closes through <see cref="ForceClose"/>
/// or when the application or the system shuts down.
/// </summary>
public partial class IdlePopup : Window
{
    private const double RingSize = 160;
    private const double RingThickness = 10;

    private readonly DispatcherTimer _timer;
    private bool _allowClose;
    private IdlePopupViewModel? _vm;

    public IdlePopup()
    {
        InitializeComponent();

        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _timer.Tick += (_, _) =>
        {
            (DataContext as IdlePopupViewModel)?.Tick();
            WindowActivator.KeepOnTop(this);
        };
        _timer.Start();

        Closed += (_, _) => _timer.Stop();

        DataContextChanged += (_, _) => AttachViewModel();

        // Keep the popup in its normal window state; posting back resets
        // the state on the next dispatcher cycle.
        PropertyChanged += (_, e) =>
        {
            if (e.Property == WindowStateProperty && WindowState != WindowState.Normal)
            {
                Dispatcher.UIThread.Post(() => WindowState = WindowState.Normal);
            }
        };
    }

    private void AttachViewModel()
    {
        // Detach the previous view model so it no longer redraws this window.
        if (_vm != null)
        {
            _vm.PropertyChanged -= OnVmPropertyChanged;
        }

        _vm = DataContext as IdlePopupViewModel;
        if (_vm != null)
        {
            _vm.PropertyChanged += OnVmPropertyChanged;
            // Draw now; otherwise the ring stays empty until RemainingPercent next changes.
            RedrawRing();
        }
    }

    private void OnVmPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IdlePopupViewModel.RemainingPercent))
        {
            RedrawRing();
        }
    }

    /// <summary>
    /// Draws the countdown as a single arc path whose sweep corresponds to the
    /// remaining percentage. Starts at 12 o'clock and proceeds clockwise.
    /// </summary>
    private void RedrawRing()
    {
        if (_vm == null)
        {
            return;
        }

        // (160 - 10) / 2 = 75, so the 10-wide stroke spans 70 to 80 from the centre and fits the
        // 160 box.
        const double radius = (RingSize - RingThickness) / 2;
        var center = new Point(RingSize / 2, RingSize / 2);
        CountdownRing.Data = BuildArc(center, radius, _vm.RemainingPercent);
    }

    private static Geometry? BuildArc(Point center, double radius, double sweepPercent)
    {
        // At or below 0.05 percent, negatives included, returning null clears the ring.
        if (sweepPercent <= 0.05)
        {
            return null;
        }

        // A 100 percent sweep would end on its start point, and an arc with equal endpoints draws
        // nothing, so the sweep stops just short.
        var clamped = Math.Min(sweepPercent, 99.9);
        // Screen Y grows downward, so -90 degrees is 12 o'clock; 25 percent ends at 0 degrees, 3
        // o'clock.
        var startAngle = -90.0;
        var endAngle = startAngle + (clamped / 100.0) * 360.0;
        // Sweeps over 180 degrees need the large-arc flag, or ArcTo takes the shorter way round.
        var largeArc = clamped > 50;

        var figure = new StreamGeometry();
        using (var context = figure.Open())
        {
            context.BeginFigure(PointOnCircle(center, radius, startAngle), false);
            context.ArcTo(
                PointOnCircle(center, radius, endAngle),
                new Size(radius, radius),
                0,
                largeArc,
                SweepDirection.Clockwise);
            context.EndFigure(false);
        }

        return figure;
    }

    private static Point PointOnCircle(Point center, double radius, double angleDegrees)
    {
        var radians = angleDegrees * Math.PI / 180.0;
        return new Point(center.X + radius * Math.Cos(radians), center.Y + radius * Math.Sin(radians));
    }

    /// <summary>
    /// Closes the window even though it otherwise refuses to close.
    /// </summary>
    public void ForceClose()
    {
        _allowClose = true;
        Close();
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // Any other close request is cancelled unless ForceClose set the flag first.
        if (!_allowClose && e.CloseReason != WindowCloseReason.ApplicationShutdown
                         && e.CloseReason != WindowCloseReason.OSShutdown)
        {
            e.Cancel = true;
        }

        base.OnClosing(e);
    }
}
