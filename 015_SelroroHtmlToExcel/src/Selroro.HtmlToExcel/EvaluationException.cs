/*
 * Exception type derived from DecoderException. Its four constructors pass their arguments
 * straight to the base, and the protected one serves serialization.
 */
using System;
using System.Runtime.Serialization;

[System.Serializable]
internal sealed class EvaluationException : DecoderException
{
    protected EvaluationException(System.Runtime.Serialization.SerializationInfo b, System.Runtime.Serialization.StreamingContext e) : base(b, e)
    {
    }

    public EvaluationException()
    {
    }

    public EvaluationException(string b) : base(b)
    {
    }

    public EvaluationException(string b, System.Exception e) : base(b, e)
    {
    }
}
