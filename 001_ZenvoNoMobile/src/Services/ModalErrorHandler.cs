using System.Threading;

using ZenvoNo.Mobile.Utilities;

namespace ZenvoNo.Mobile.Services
{
    /// <summary>
    /// Shows an exception's message in a Shell alert on the main thread. The one-slot semaphore
    /// lets only one alert run at a time, so each later error waits until the earlier alert is
    /// dismissed. If no Shell is current, nothing is shown.
    /// </summary>
    public class ModalErrorHandler : IErrorHandler
    {
        public void HandleError(Exception ex)
        {
            // No handler is passed, so an exception thrown while showing the alert is caught and
            // dropped.
            DisplayAlert(ex).FireAndForgetSafeAsync();
        }

        SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        async Task DisplayAlert(Exception ex)
        {
            try
            {
                await _semaphore.WaitAsync();

                var shell = Shell.Current;

                if (shell is not null)
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await shell.DisplayAlert("Error", ex.Message, "OK");
                    });
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
