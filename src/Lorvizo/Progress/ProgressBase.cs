// Base of the saved progress (ProgressCokies): one instance of T, kept as JSON in PlayerPrefs under the type's name.
// Every instance field is kept, private ones and auto-property backing fields included, so gold and dates survive.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Lorvizo.Progress
{
    /// <summary>
    /// The constraint lets Load build a fresh T when nothing is saved and lets the static members
    /// hand back the subclass type.
    /// </summary>
    public class ProgressBase<T> where T : ProgressBase<T>, new()
    {
        public static T instance;

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        public static void Load()
        {
            string json = PlayerPrefs.GetString(typeof(T).Name, string.Empty);
            // A missing or empty key gives a new T with its field defaults; otherwise the stored
            // JSON is read through FieldsResolver.
            instance = string.IsNullOrEmpty(json) ? new T() : JsonConvert.DeserializeObject<T>(json, Settings);
            // Initialize runs on both paths, so a subclass can fill values that a new or an older
            // save lacks.
            instance.Initialize();
        }

        public static void Save()
        {
            // Calling Save before Load writes nothing.
            if (instance == null)
                return;
            PlayerPrefs.SetString(typeof(T).Name, JsonConvert.SerializeObject(instance, Settings));
            // PlayerPrefs.Save writes the change to disk now instead of at application quit.
            PlayerPrefs.Save();
        }

        public virtual void Initialize()
        {
        }

        class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Fields marked NonSerialized and fields of delegate type, such as events and
                // callbacks, are left out; properties are not listed at all.
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Forced on so that private fields are written and read back, not only public
                // ones.
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }
}
