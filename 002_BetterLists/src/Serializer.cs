using System;
using Newtonsoft.Json;

namespace BetterLists
{
    /// <summary>
    /// A class that serializes and deserializes objects from and to JSON.
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Serializes the given object into a string.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static string SerializeObject(object obj, JsonSerializerSettings settings = null)
        {
            // Rethrowing with a bare throw keeps the original stack trace. A null settings
            // argument uses JsonConvert defaults.
            try
            {
                return JsonConvert.SerializeObject(obj, settings);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Deserializes the given object into an object of the specified type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static T DeserializeObject<T>(string json, JsonSerializerSettings settings = null)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (Exception)
            {
                throw;
            }
        }



    }
}
