using UnityEngine;
using System;

/// <summary>
/// 序列化一个字体数据
/// 通过对应类文件的 Type， 再通过字段名找到对应字段
/// 再通过反射 EditorGUILayout.PropertyField，生成类字段编辑 plane
/// 用于编辑器ScriptableObject 的可视化编辑。
///    主要是为了快速查看数据，
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false)]
public class SerializedPropertyAtt : System.Attribute
{
    /// <summary>
    /// 字段的类型
    /// </summary>
    public Type type;
    /// <summary>
    /// 字段的名称，
    /// 子字段可以用.来分割
    /// </summary>
    public string fieldName;

    /// <summary>
    /// type is the class the field is looked up in; fieldName may be a dotted path to a sub-field.
    /// </summary>
    public SerializedPropertyAtt(Type type, string fieldName)
    {
        this.type = type;
        this.fieldName = fieldName;
    }
}
