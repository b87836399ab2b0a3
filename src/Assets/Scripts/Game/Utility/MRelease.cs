/*
 * An extension method that sets every reference-type instance field of an object to null, walking
 * up its base types for as long as they are in the same assembly as MRelease.
 */
using System;
using System.Reflection;

/// <summary>
/// 销毁时释放引用: 把对象 (及其在游戏代码中的父类) 的引用类型成员设为 null
/// </summary>
public static class MRelease
{
    /// <summary>
    /// DeclaredOnly gives each type only its own fields, so walking BaseType visits every field
    /// once, including private fields of base classes.
    /// </summary>
    const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static void ClearAllObjectPoint<T>(this T obj)
    {
        if (null == obj)
        {
            return;
        }

        // 只清游戏自己的类, 引擎 (MonoBehaviour 等) 的成员不动
        Assembly gameAssembly = typeof(MRelease).Assembly;
        for (Type type = obj.GetType(); null != type && type.Assembly == gameAssembly; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(InstanceFields))
            {
                // Value-type fields are left alone, and const fields are skipped because they
                // cannot be set.
                if (field.FieldType.IsValueType || field.IsLiteral)
                {
                    continue;
                }
                field.SetValue(obj, null);
            }
        }
    }
}
