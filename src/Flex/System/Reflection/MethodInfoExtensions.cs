/*
 * Invokes a method by reflection and awaits whatever it returns through dynamic dispatch, so any
 * awaitable return type works. The generic overload then reads the result from the awaiter.
 */
using System.Runtime.CompilerServices;

namespace System.Reflection;

public static class MethodInfoExtensions
{
    public static async Task<T> InvokeAsync<T>(this MethodInfo methodInfo, object obj, params object[] parameters)
    {
        dynamic awaitable = methodInfo.Invoke(obj, parameters);
        await awaitable;
        return (T)awaitable.GetAwaiter().GetResult();
    }

    public static async Task InvokeAsync(this MethodInfo methodInfo, object obj, params object[] parameters)
    {
        dynamic awaitable = methodInfo.Invoke(obj, parameters);
        await awaitable;
    }
}
