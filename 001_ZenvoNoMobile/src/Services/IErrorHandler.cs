namespace ZenvoNo.Mobile.Services;

// Shows or records an error that a page or page model caught (ModalErrorHandler shows it in an alert).
public interface IErrorHandler
{
    /// <summary>
    /// ModalErrorHandler returns before the alert appears, and callers do not wait for it.
    /// </summary>
    void HandleError(Exception ex);
}
