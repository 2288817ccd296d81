/*
 * Serializes objects that implement SerializeTool.ISerialize with JsonUtility and adds fields that
 * JsonUtility alone would not carry. Before writing, the tool collects every public field marked
 * SerializeOneField or SerializeListField into the object's serializeFieldInfo list as name, type
 * name and nested JSON. For ISerialize values it recurses, and a visited list stops repeats.
 * Deserializing reverses this: it rebuilds each entry's instance by type name, fills it from its
 * JSON, and sets or appends it on the field. Each direction calls the object's Serialize or
 * Deserialization hook first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Utility;
using System.Reflection;
using LitJson;
public class JsonTool : Singleton<JsonTool>
{
    /// <summary>
    /// 当前操作的目标
    /// SetRichText 设置富文本数据时调用
    /// GetRichText
    /// </summary>
    public object currOperateObject;
    /// <summary>
    /// 获得对象的序列化数据
    /// </summary>
    /// <param name="serObject"></param>
    /// <returns></returns>
    public string SerializeToJson(SerializeTool.ISerialize serObject)
    {
        currOperateObject = serObject;
        // The visited list is cleared only here, so it spans the whole recursive pass: an object
        // met a second time in one call, through a cycle or a shared reference, takes the early
        // ToJson path below.
        mSerializeObjctList.Clear();
       
        return SerializeFilde( serObject); 
       
    }

    private string SerializeFilde(SerializeTool.ISerialize serObject)
    {
        if (mSerializeObjctList.Contains(serObject))
        {
            Debug.LogError("存在一个类的循环，请不要使用循环嵌套，json我法解析"+ serObject.GetType());
            return JsonUtility.ToJson(serObject);
        }
        mSerializeObjctList.Add(serObject);

        // Without a field-info list the object is written by JsonUtility alone, and its marked
        // fields get no extra entries.
        if (serObject.serializeFieldInfo == null)
        {
            return JsonUtility.ToJson(serObject);
        }
        // Clearing before the Serialize hook means the hook sees an empty list and each call
        // rebuilds the entries from scratch.
        serObject.serializeFieldInfo.Clear();

        serObject.Serialize();

        var t = serObject.GetType();
        // GetFields without flags returns only public fields, so marked non-public fields are
        // never scanned.
        var fieldInfos = t.GetFields();
        for (int i = 0; i < fieldInfos.Length; i++)
        {
            var fieldInfo = fieldInfos[i];
            
            var attribute = fieldInfo.GetCustomAttributes(typeof(SerializeTool.SerializeOneField), false);
            if (attribute != null && attribute.Length > 0)
            {
                var fieldValue  = fieldInfos[i].GetValue( serObject);

                if (fieldValue != null)
                {
                    serObject.serializeFieldInfo.Add(GetSerializeFieldInfo(fieldValue, fieldInfo.Name));
                }
            }

            var attribute1 = fieldInfo.GetCustomAttributes(typeof(SerializeTool.SerializeListField), false);
            if (attribute1 != null && attribute1.Length > 0)
            {
                var fieldValue = fieldInfo.GetValue(serObject);
                // The list field is walked through its own GetEnumerator, found by reflection;
                // each non-null item becomes a separate entry under the same field name, in list
                // order.
                var method = fieldValue.GetType().GetMethod("GetEnumerator");
                var enumTor = (System.Collections.IEnumerator)method.Invoke(fieldValue, null);
                while (enumTor.MoveNext())
                {
                    if (enumTor.Current != null)
                    {
                        serObject.serializeFieldInfo.Add(GetSerializeFieldInfo(enumTor.Current, fieldInfo.Name));
                    }
                }
                
            }
        }

        return JsonUtility.ToJson(serObject);
    }

    private SerializeTool.SerializeFieldInfo GetSerializeFieldInfo(object fieldValue,string fieldName)
    {
        var im = fieldValue as SerializeTool.ISerialize;
        SerializeTool.SerializeFieldInfo gInfo = new SerializeTool.SerializeFieldInfo();
        if (im != null)
        {
            // An ISerialize value recurses, so its own marked fields are stored inside its nested
            // JSON.
            var json1 = SerializeFilde( im);
            gInfo.fieldName = fieldName;
            // The full type name from Type.ToString is what DeserializeFilde later hands to
            // Type.GetType to rebuild the instance.
            gInfo.typeName = im.GetType().ToString();
            gInfo.json = json1;
            return gInfo;
        }

        gInfo.fieldName = fieldName;
        gInfo.typeName = fieldValue.GetType().ToString();
        gInfo.json = UnityEngine.JsonUtility.ToJson(fieldValue);

        return gInfo;
    }

    /// <summary>
    /// 结构的反序列化
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="json"></param>
    /// <returns></returns>
    public T DeserializeToObject<T>(string json)
    {
        T p = JsonUtility.FromJson<T>(json);
        DeserializeFilde(p);
        return p;
    }
    /// <summary>
    /// 对象的反序列化
    /// </summary>
    /// <param name="serValueObj"></param>
    public void DeserializeToObject(SerializeTool.ISerialize serValueObj)
    {
        currOperateObject = serValueObj;
        DeserializeFilde(serValueObj);
    }
    /// <summary>
    /// 已经序列化的对象
    /// </summary>
    List<object> mSerializeObjctList = new List<object>();

    private void DeserializeFilde( object objectValue)
    {
        SerializeTool.ISerialize serValueObj = objectValue as SerializeTool.ISerialize;
        if (serValueObj == null || serValueObj.serializeFieldInfo == null)
        {
            return;
        }

        // The Deserialization hook runs before any entry is applied to a field.
        serValueObj.Deserialization();
        var UTserializeList = serValueObj.serializeFieldInfo;
        for (int i = 0; i < UTserializeList.Count; i++)
        {
            var value = UTserializeList[i];
            var fieldInfo = objectValue.GetType().GetField(value.fieldName);
            // Entries whose type Type.GetType cannot resolve are skipped, and so are
            // ScriptableObject types; other types need a public parameterless constructor for
            // Activator.CreateInstance.
            var objectType = Type.GetType(value.typeName);
            if (objectType == null) continue;
            object p = System.Activator.CreateInstance(objectType);
            if (p is ScriptableObject)
            {
                continue;
            }
            JsonUtility.FromJsonOverwrite(value.json, p);
            // Recursing restores the nested object's own marked fields before it is attached to
            // its parent.
            DeserializeFilde(p);

            // For a list field, each entry is appended through the list's own Add method to
            // whatever the field already holds, one call per entry, so the items come back in the
            // order they were written.
            var attribute = fieldInfo.GetCustomAttributes(typeof(SerializeTool.SerializeListField), false);
            if (attribute != null && attribute.Length > 0)
            {
                var fieldValue = fieldInfo.GetValue(objectValue);
                var method = fieldValue.GetType().GetMethod("Add");
                method.Invoke(fieldValue, new object[] { p });
            }
            else
            {
                // Any other field is replaced outright by the new instance.
                fieldInfo.SetValue(objectValue, p);
            }
        }

    }

}
