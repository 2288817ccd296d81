using System.Collections.Generic;
using System;
using UnityEngine;
/// <summary>
/// 序列化工具
/// 这个类应尽量是独立的类，不要有其他语法上的依赖。
/// 可以整体移动到其他项目
/// 
/// 如果用于引擎，只要抽象基类提供静态的相应接口即可。
/// </summary>
public static class SerializeTool
{
    /// <summary>
    /// Implemented by types JsonTool saves in pieces. Serialize runs before fields are collected,
    /// Deserialization before children are restored. A null serializeFieldInfo means plain
    /// JsonUtility only.
    /// </summary>
    public interface ISerialize
    {
        /// <summary>
        /// 反序列化时调用
        /// </summary>
        void Deserialization();
        /// <summary>
        /// 序列化时调用
        /// </summary>
        void Serialize();

        List<SerializeFieldInfo> serializeFieldInfo { get; set; }
    }

    /// <summary>
    /// One saved child: fieldName picks the target field, typeName is resolved with Type.GetType,
    /// json is the child's own JSON.
    /// </summary>
    [Serializable]
    public struct SerializeFieldInfo
    {
        /// <summary>
        /// 序列化的字段名称
        /// </summary>
        public string typeName;

        public string json;

        public string fieldName;

    }

    /// <summary>
    /// 对象属性，子对象，序列化，需要添加此属性。
    /// 会把子对象当作一个整体序列化
    /// 每一个对象都会扫描，
    /// 这里的作用，会被其他类认别到
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeOneField : System.Attribute
    {

        public SerializeOneField()
        {

        }

    }

    /// <summary>
    /// 会完整序列化
    /// 并会收集成员中的数据
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeListField : System.Attribute
    {
        public SerializeListField()
        {

        }
    }
}
