using Microsoft.AspNetCore.SignalR.Client;

namespace SelmeMex.Common.Notify
{
    /// <summary>
    /// SignalR client of the scheduler's notification hub. The constructor starts connecting in the
    /// background and keeps retrying until the hub answers; a dropped connection reconnects by
    /// itself. The events are raised on a SignalR thread, not the UI thread.
    /// </summary>
    public sealed class NotifyHubClient : IAsyncDisposable, IDisposable
    {
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(10);

        private readonly HubConnection _connection;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        /// <summary>A reminder text with an optional image (sent as base64, decoded here).</summary>
        public event Action<string, byte[]?>? ReminderReceived;

        /// <summary>The server asks for the timesheet to be filled.</summary>
        public event Action? TimeSheetRequested;

        /// <summary>The server asks for a URL to be opened.</summary>
        public event Action<OpenUrlPushDto>? OpenUrlRequested;

        public NotifyHubClient(string schedulerUrl)
        {
            _connection = new HubConnectionBuilder()
                .WithUrl(schedulerUrl)
                .WithAutomaticReconnect()
                .Build();

            _connection.On<string, string?>("ReminderReceived",
                (message, imageBase64) => ReminderReceived?.Invoke(message, DecodeImage(imageBase64)));
            _connection.On("TimeSheetRequested", () => TimeSheetRequested?.Invoke());
            _connection.On<OpenUrlPushDto>("OpenUrlRequested", push => OpenUrlRequested?.Invoke(push));

            // Closed is raised once automatic reconnecting gives up (or on dispose, which cancels
            // the loop first).
            _connection.Closed += error =>
            {
                _ = ConnectLoopAsync();
                return Task.CompletedTask;
            };

            _ = ConnectLoopAsync();
        }

        private async Task ConnectLoopAsync()
        {
            while (!_cts.IsCancellationRequested)
            {
                try
                {
                    await _connection.StartAsync(_cts.Token).ConfigureAwait(false);
                    return;
                }
                catch (Exception) when (!_cts.IsCancellationRequested)
                {
                    // Hub not reachable yet: try again after the delay.
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    await Task.Delay(RetryDelay, _cts.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        private static byte[]? DecodeImage(string? imageBase64)
        {
            if (string.IsNullOrWhiteSpace(imageBase64))
            {
                return null;
            }

            try
            {
                return Convert.FromBase64String(imageBase64);
            }
            catch (FormatException)
            {
                // A malformed image is dropped; the reminder text is still shown.
                return null;
            }
        }

        public async ValueTask DisposeAsync()
        {
            _cts.Cancel();
            await _connection.DisposeAsync().ConfigureAwait(false);
        }

        public void Dispose()
        {
            _cts.Cancel();
            // Bounded so a hanging transport cannot hold up shutdown.
            _connection.DisposeAsync().AsTask().Wait(TimeSpan.FromSeconds(2));
        }
    }
}
