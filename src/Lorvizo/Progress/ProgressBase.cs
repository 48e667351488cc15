// Base of the saved progress (ProgressCokies): one instance of T, kept as JSON in PlayerPrefs under the type's name.
using UnityEngine;

namespace Lorvizo.Progress
{
    public class ProgressBase<T> where T : ProgressBase<T>, new()
    {
        public static T instance;

        public static void Load()
        {
            string json = PlayerPrefs.GetString(typeof(T).Name, string.Empty);
            instance = string.IsNullOrEmpty(json) ? new T() : JsonUtility.FromJson<T>(json);
            instance.Initialize();
        }

        public static void Save()
        {
            if (instance == null)
                return;
            PlayerPrefs.SetString(typeof(T).Name, JsonUtility.ToJson(instance));
            PlayerPrefs.Save();
        }

        public virtual void Initialize()
        {
        }
    }
}
