/*
 * Passes error reports and yes/no questions to optional delegate fields. Each method wraps its
 * arguments in a message object, calls the handler with this dispatcher as sender, and returns the
 * flag the handler left on that object. With no handler assigned, both error methods return false
 * and both question methods return true.
 */
using System;

internal sealed class RequestDispatcher
{
    public bool NotifyError(string message, Exception exception)
    {
        bool result = false;
        if (this.ErrorCallback != null)
        {
            ErrorInfo errorInfo = new ErrorInfo(message, exception);
            this.ErrorCallback(this, errorInfo);
            // The handler answers by changing the ErrorInfo it received, and IsEnabled reads that
            // answer back once the call returns.
            result = errorInfo.IsEnabled();
        }
        return result;
    }

    public bool NotifyFallbackError(string message, Exception exception)
    {
        bool result = false;
        if (this.FallbackCallback != null)
        {
            ErrorInfo errorInfo = new ErrorInfo(message, exception);
            this.FallbackCallback(this, errorInfo);
            result = errorInfo.IsEnabled();
        }
        return result;
    }

    public bool Ask(string text)
    {
        bool result = true;
        if (this.TextResponder != null)
        {
            MessageBase message = new MessageBase(text);
            this.TextResponder(this, message);
            result = message.IsApproved();
        }
        return result;
    }

    public bool AskWithFlag(string text, bool flag)
    {
        bool result = true;
        if (this.BoolResponder != null)
        {
            FlaggedMessage message = new FlaggedMessage(text, flag);
            this.BoolResponder(this, message);
            result = message.IsApproved();
        }
        return result;
    }

    /// <summary>
    /// These are public fields that start as null, so callers assign or replace handlers directly.
    /// </summary>
    public BoolRequestHandler BoolResponder;

    public TextRequestHandler TextResponder;

    public ExceptionHandler ErrorCallback;

    public FallbackExceptionHandler FallbackCallback;
}
