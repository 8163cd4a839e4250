/*
 * Saves objects as serialized LoadItem wrappers, optionally password-encrypted, and loads them
 * back with a status per file instead of throwing. The batch TryLoad reads, deserializes and
 * decrypts each target into a LoadResponse. The generic TryLoad runs a single target through the
 * batch and then converts the item to T.
 */
using BetterLists;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BetterLists
{
    public static class EncryptedJson
    {
        public static void Save(object obj, string path, EncryptionIterationLevel iterations, string? password = null)
        {
            var obj_str = Serializer.SerializeObject(new LoadItem(obj, iterations, password), null);
            File.WriteAllText(path, obj_str);
        }

        public static string GetEncrypted(object obj, EncryptionIterationLevel iterations, string? password = null)
        {
            return Serializer.SerializeObject(new LoadItem(obj, iterations, password), null);
        }

        public static LoadResponse<T?> TryLoad<T>(string file, string? password = null)
        {
            // Wraps the one path and password as a single-element batch and converts its only
            // response to the generic form.
            var resp = TryLoad(new (string? Password, string Location)[] { (password, file) }).First().ToGeneric<T>();

            if (resp.Response == LoadResponse.LoadResponseType.loaded_xml)
            {
                try
                {

                    // Only a loaded_xml response carries an Item; if the conversion fails, the
                    // response becomes failed_to_parse and keeps the exception.
                    resp.Result = resp.Item.Get<T>();
                    resp.Response = LoadResponse.LoadResponseType.loaded_full;
                }
                catch (Exception ex) 
                {
                    resp.Response = LoadResponse.LoadResponseType.failed_to_parse;
                    resp.Exception = ex;
                }
            }

            if (resp.Response == LoadResponse.LoadResponseType.doesnt_exist)
            {
                resp.Exception = null;
            }

            return resp;
        }

        public static List<LoadResponse> TryLoad((string? Password, string Location)[] targets)
        {
            var resps = new List<LoadResponse>();

            foreach (var target in targets)
            {
                string location = target.Location;

                // A missing file is recorded and the loop moves on, so the remaining targets are
                // still tried.
                if (!File.Exists(location)) { resps.Add(new LoadResponse(LoadResponse.LoadResponseType.doesnt_exist, location, null)); continue; }

                string? challenge = null;
                LoadItem? data;
                try
                {
                    data = Serializer.DeserializeObject<LoadItem>(File.ReadAllText(location), null);
                    challenge = data.Challenge;
                }
                catch(Exception ex)
                {
                    // A read error and a deserialization error both land here as couldnt_access.
                    resps.Add(new LoadResponse(LoadResponse.LoadResponseType.couldnt_access, location, ex) { InitialChallenge = challenge }); continue;
                }
                // Unencrypted items pass through unchanged; for encrypted ones, a null from
                // Decrypted becomes failed_to_decrypt.
                var load_item = data.IsEncrypted ? data.Decrypted(target.Password) : data;
                if (load_item == null) { resps.Add(new LoadResponse(LoadResponse.LoadResponseType.failed_to_decrypt, location, null) { InitialChallenge = challenge }); continue; }

                resps.Add(new LoadResponse(LoadResponse.LoadResponseType.loaded_xml, location, null) { Item = load_item, InitialChallenge = challenge });
            }

            return resps;
        }
    }
}
