/*
 * Runs a task without awaiting it and passes any exception to an optional error handler.
 */
using CommunityToolkit.Maui.Alerts;
using ZenvoNo.Mobile.Services;
using System;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile.Utilities
{
    public static class TaskUtilities
    {
        /// <summary>
        /// As an async void method it cannot be awaited by the caller. When the handler is null, an
        /// exception is caught and not reported.
        /// </summary>
        public static async void FireAndForgetSafeAsync(this Task task, IErrorHandler handler = null)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                handler?.HandleError(ex);
            }
        }
    }
}
