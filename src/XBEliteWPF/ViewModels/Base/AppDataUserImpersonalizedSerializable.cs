using System;
using System.IO;
using System.Runtime.Serialization;
using JalraLia.NET.Common.Utils;
using Newtonsoft.Json;

namespace XBEliteWPF.ViewModels.Base
{
    /// <summary>
    /// Settings kept per user as a JSON file under the user's AppData folder
    /// (%APPDATA%\JalraLia\reWASD\&lt;type name&gt;.json). Json.NET writes ISerializable objects
    /// through their ISerializable form, so their deserialization constructors run on load.
    /// </summary>
    [Serializable]
    public abstract class AppDataUserImpersonalizedSerializable<T> : BaseSerializable
        where T : AppDataUserImpersonalizedSerializable<T>, new()
    {
        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "JalraLia", "reWASD", typeof(T).Name + ".json");

        protected AppDataUserImpersonalizedSerializable()
        {
        }

        protected AppDataUserImpersonalizedSerializable(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Runs on every loaded or newly generated instance before Load returns it.
        /// </summary>
        public virtual void OnAfterLoaded()
        {
        }

        protected abstract T GenerateDefaultInstance();

        /// <summary>
        /// The saved settings, or the default instance when there is no file or it cannot be read.
        /// </summary>
        public static T Load()
        {
            T result = null;
            try
            {
                if (File.Exists(FilePath))
                {
                    result = JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath));
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, $"{typeof(T).Name}.Load");
            }

            result ??= new T().GenerateDefaultInstance();
            result.OnAfterLoaded();
            return result;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
