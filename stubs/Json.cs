// Stand-in for the Unity engine (UnityEngine.JsonUtility), handing on to Newtonsoft.Json: public and
// [SerializeField] fields only, no properties, and no constructor run when reading.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);

        /// <summary>
        /// Refuses engine objects, which cannot be made this way.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (typeof(Object).IsAssignableFrom(typeof(T)))
            {
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{typeof(T).Name}.'");
            }
            object result = FormatterServices.GetUninitializedObject(typeof(T));
            JsonConvert.PopulateObject(json, result, settings);
            return (T)result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        sealed class FieldResolver : DefaultContractResolver
        {
            /// <summary>
            /// Fields are taken whatever their type, and dictionaries go through Newtonsoft's own
            /// contracts; Unity skips dictionaries and fields whose types are not marked
            /// [Serializable].
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    .Cast<MemberInfo>()
                    .ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}
