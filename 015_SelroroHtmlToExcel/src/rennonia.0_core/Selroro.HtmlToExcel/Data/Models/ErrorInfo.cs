/*
 * Holds a message and an exception that are fixed at construction, plus an enabled switch that
 * starts true and can be changed afterwards through SetEnabled.
 */
using System;

internal sealed class ErrorInfo
{
    private string message;
    private System.Exception exception;
    private bool enabled;

    public ErrorInfo(string message, System.Exception exception)
    {
        this.message = message;
        this.exception = exception;
        this.enabled = true;
    }

    public string GetMessage()
    {
        return message;
    }

    public System.Exception GetException()
    {
        return exception;
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;
    }
}
