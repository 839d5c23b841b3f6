/*
 * An attribute with a Type-taking constructor that stores nothing, used only as a marker on
 * methods.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute {
		public MonoPInvokeCallbackAttribute(Type type) {}
}
