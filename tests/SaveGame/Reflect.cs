using System;
using System.Reflection;

namespace Tests.SaveGame
{
    // Sets a private [SerializeField] (or static, when target is a Type) field as Unity's deserializer would.
    internal static class Reflect
    {
        public static void Set(object target, string field, object value)
        {
            object owner = target is Type ? null : target;
            for (Type type = target as Type ?? target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public
                    | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(owner, value);
                    return;
                }
            }
            throw new MissingFieldException(target.ToString(), field);
        }
    }
}
