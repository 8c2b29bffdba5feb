// Stand-in for the engine's JsonUtility (Unity's UnityEngine namespace), handing on to
// Newtonsoft.Json with the engine's rules: public and [SerializeField] fields only, no properties,
// enums as numbers, nested serializable objects filled in place and lists replaced.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        class EngineContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Unity writes fields that reference engine objects as instance IDs. This stub leaves
            /// such fields out of the JSON altogether.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type t)
                => EngineHost.SerializedFields(t)
                    .Where(f => !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                    .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                var t = ((FieldInfo)member).FieldType;
                p.ObjectCreationHandling = t.IsArray || t.IsGenericType ? ObjectCreationHandling.Replace : ObjectCreationHandling.Reuse;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                c.MemberSerialization = MemberSerialization.Fields;
                c.DefaultCreator = () => EngineHost.CreateObject(t);
                c.DefaultCreatorNonPublic = false;
                return c;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new EngineContractResolver(),
        };

        public static string ToJson(object obj, bool prettyPrint = false)
            => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type) => JsonConvert.DeserializeObject(json, type, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }
}
