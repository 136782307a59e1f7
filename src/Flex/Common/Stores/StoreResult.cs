/*
 * Status objects returned by store operations: a StoreOperationResult with an optional message and
 * exception, plus a returned value in the generic form. Operators compare a result directly with a
 * status and cast it to its message, status or value. Equality and hashing use the status, the
 * message and, in the generic form, the value, but never the exception. BaseHub.CreateResult reads
 * the generic form to pick a JSend response.
 */
using System;
using System.Collections.Generic;

namespace Flex.Common.Stores;

public class StoreResult : IStoreResult
{
    public StoreResult()
    {
    }

    public StoreResult(StoreOperationResult result) : this()
    {
        Result = result;
    }

    public StoreResult(StoreOperationResult result, Exception ex) : this(result)
    {
        Exception = ex.Demystify();
    }

    public StoreResult(StoreOperationResult result, string message) : this(result)
    {
        Message = message;
    }

    public StoreResult(StoreOperationResult result, string message, Exception ex) : this(result, message)
    {
        Exception = ex.Demystify();
    }

    public StoreOperationResult Result { get; set; }

    public string Message { get; set; }

    /// <summary>
    /// Exception is get-only, so it can be set only by the constructors that take an exception.
    /// </summary>
    public Exception Exception { get; }

    /// <summary>
    /// A null result makes both == and != return false, so null is neither equal nor unequal to any
    /// status.
    /// </summary>
    public static bool operator ==(StoreResult p1, StoreOperationResult p2)
    {
        return p1 != null && p1.Result == p2;
    }

    public static bool operator !=(StoreResult p1, StoreOperationResult p2)
    {
        return p1 != null && p1.Result != p2;
    }

    /// <summary>
    /// The string cast returns Message and throws on a null input, like the other casts.
    /// </summary>
    public static explicit operator string(StoreResult input)
    {
        return input.Message;
    }

    public static explicit operator StoreOperationResult(StoreResult input)
    {
        return input.Result;
    }

    /// <summary>
    /// Two results are equal when status and message match, even if their exceptions differ.
    /// </summary>
    private bool Equals(StoreResult other)
    {
        return Result == other.Result && string.Equals(Message, other.Message);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // The exact runtime type must match, so a StoreResult never equals a StoreResult<T> with
        // the same status and message.
        return obj.GetType() == GetType() && Equals((StoreResult) obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // The status is multiplied by 397 and XOR-ed with the message hash, the same fields
            // Equals compares. The unchecked block lets the multiplication wrap instead of
            // throwing.
            return ((int) Result * 397) ^ (Message != null ? Message.GetHashCode() : 0);
        }
    }
}

public class StoreResult<TReturn> : StoreResult, IStoreResult<TReturn>
{
    public StoreResult(StoreOperationResult result) : base(result)
    {
    }

    public StoreResult(StoreOperationResult result, string message) : base(result, message)
    {
    }

    public StoreResult(StoreOperationResult result, string message, Exception ex) : base(result, message, ex)
    {
    }

    public StoreResult(StoreOperationResult result, TReturn value) : base(result)
    {
        ReturnValue = value;
    }

    public StoreResult(StoreOperationResult result, TReturn value, string message) : base(result, message)
    {
        ReturnValue = value;
    }

    public StoreResult(StoreOperationResult result, TReturn value, string message, Exception ex) : base(result, message, ex)
    {
        ReturnValue = value;
    }

    public TReturn ReturnValue { get; set; }

    /// <summary>
    /// These operators apply the same null rule as the base operators, for the generic type.
    /// </summary>
    public static bool operator ==(StoreResult<TReturn> p1, StoreOperationResult p2)
    {
        return p1 != null && p1.Result == p2;
    }

    public static bool operator !=(StoreResult<TReturn> p1, StoreOperationResult p2)
    {
        return p1 != null && p1.Result != p2;
    }

    /// <summary>
    /// The TReturn cast returns ReturnValue, which is default(TReturn) for results built without a
    /// value.
    /// </summary>
    public static explicit operator TReturn(StoreResult<TReturn> input)
    {
        return input.ReturnValue;
    }

    public static explicit operator string(StoreResult<TReturn> input)
    {
        return input.Message;
    }

    public static explicit operator StoreOperationResult(StoreResult<TReturn> input)
    {
        return input.Result;
    }

    private bool Equals(StoreResult<TReturn> other)
    {
        // ReturnValue is compared with the default equality comparer for TReturn, so reference
        // types without an Equals override compare by reference.
        return Result == other.Result && EqualityComparer<TReturn>.Default.Equals(ReturnValue, other.ReturnValue) && string.Equals(Message, other.Message);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        return obj.GetType() == GetType() && Equals((StoreResult<TReturn>) obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = (int) Result;
            // The default comparer hashes a null ReturnValue as 0, so results without a value
            // still hash.
            hashCode = (hashCode * 397) ^ EqualityComparer<TReturn>.Default.GetHashCode(ReturnValue);
            hashCode = (hashCode * 397) ^ (Message?.GetHashCode() ?? 0);
            return hashCode;
        }
    }
}
