/*
 * Unmasks two metadata tokens, resolves a delegate type and a method from this assembly's manifest
 * module, and stores a delegate to that method in the type's first static field.
 */
using System;
using System.Reflection;

internal class DelegateBinder
{
	private static Module module;

	static DelegateBinder()
	{
		module = typeof(DelegateBinder).Assembly.ManifestModule;
	}

	public static void Bind(int typeToken, int methodToken)
	{
		typeToken += 1;
		int num = methodToken & 0xFF;
		methodToken ^= num;
		num += 15;
		// The +1 and -1 cancel, as do both XORs with num, so this is just typeToken ^ 1540048336.
		typeToken = (typeToken - 1) ^ num ^ 1540048336 ^ num;
		Type type = module.ResolveType(typeToken);
		// Restoring the low byte cleared above leaves methodToken ^ 696185906.
		methodToken = (methodToken | (num - 15)) ^ 696185906;
		MethodInfo methodInfo = (MethodInfo)module.ResolveMethod(methodToken);
		FieldInfo fieldInfo = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)[0];
		fieldInfo.SetValue(null, Delegate.CreateDelegate(type, methodInfo));
	}
}
