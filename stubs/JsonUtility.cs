// Plain stand-in for the Unity engine (not the real one): JsonUtility, on Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine;

public static class JsonUtility
{
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new FieldResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
    };

    public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);
    /// <summary>
    /// Any T is read here, even a top-level array or list or a class derived from Object, while
    /// Unity's FromJson takes only plain classes and structs and rejects the others.
    /// </summary>
    public static T FromJson<T>(string json) => string.IsNullOrWhiteSpace(json) ? default : JsonConvert.DeserializeObject<T>(json, settings);

    public static void FromJsonOverwrite(string json, object objectToOverwrite)
    {
        if (!string.IsNullOrWhiteSpace(json))
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }

    // Unity's serialized fields, less those holding engine objects; no constructor runs where there is no parameterless one.
    sealed class FieldResolver : DefaultContractResolver
    {
        public FieldResolver()
        {
            IgnoreSerializableInterface = true;
        }

        protected override List<MemberInfo> GetSerializableMembers(Type t)
        {
            return Ser.Fields(t).Where(f => !typeof(Object).IsAssignableFrom(Ser.ElementType(f.FieldType) ?? f.FieldType)).ToList<MemberInfo>();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type t)
        {
            JsonObjectContract c = base.CreateObjectContract(t);
            if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) == null)
            {
                c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(t);
                c.DefaultCreatorNonPublic = false;
            }
            return c;
        }
    }
}
