/*
 * An attribute that takes a type argument and stores nothing.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute {

    public MonoPInvokeCallbackAttribute(Type type){ }

}
