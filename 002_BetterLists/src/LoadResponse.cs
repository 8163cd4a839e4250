using System;
using System.IO;

namespace BetterLists
{
    /// <summary>
    /// An object encapsulating a list load-event.
    /// </summary>
    public class LoadResponse
    {

        /// <summary>
        /// An indicator of the nature of the response.
        /// </summary>
        public enum LoadResponseType
        {
            /// <summary>
            /// Loaded XML and nothing else.
            /// </summary>
            loaded_xml,
            /// <summary>
            /// The file path didn't point to an existing file.
            /// </summary>
            doesnt_exist,
            /// <summary>
            /// The file couldn't be accessed, possibly due 
            /// to authorization.
            /// </summary>
            couldnt_access,
            /// <summary>
            /// Partially loaded the XML, but failed to thoroughly decrypt it.
            /// </summary>
            failed_to_decrypt,
            /// <summary>
            /// Partially loaded the XML, but failed to parse it.
            /// </summary>
            failed_to_parse,
            /// <summary>
            /// Successfully loaded the list.
            /// </summary>
            loaded_full,
            /// <summary>
            /// Successfully created a new list.
            /// </summary>
            created_new,
            /// <summary>
            /// The list is already loaded.
            /// </summary>
            already_loaded
        }

        /// <summary>
        /// If the challenge was re-encrypted, this is the old one.
        /// </summary>
        public string InitialChallenge { get; set; }

        /// <summary>
        /// The nature of the response.
        /// </summary>
        public LoadResponseType Response { get; set; }
        /// <summary>
        /// File path that led to this event.
        /// </summary>
        public string File { get; set; }
        /// <summary>
        /// File name of file path.
        /// </summary>
        public string FileName => Path.GetFileName(File);
        /// <summary>
        /// The exception ('if any') that led to this event.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// The loaded archive.
        /// </summary>
        public LoadItem Item { get; set; }

        /// <summary>
        /// Indicates if the loading process was a success.
        /// </summary>
        public bool Success => Response == LoadResponseType.loaded_full || Response == LoadResponseType.created_new || Response == LoadResponseType.already_loaded;

        /// <summary>
        /// Creates a new LoadResponse object with the given information.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="file"></param>
        /// <param name="exception"></param>
        public LoadResponse(LoadResponseType response, string file, Exception exception = null)
        {
            // Item, InitialChallenge and Result are not set here and must be assigned after
            // construction.
            Response = response;
            File = file;
            Exception = exception;
        }

        /// <summary>
        /// Returns a generic (LoadResponse<T>) object, containing all the data of this object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public LoadResponse<T> ToGeneric<T>()
        {
            // Carries over Item and InitialChallenge, but Result stays at its default until the
            // caller sets it. Success is derived from Response, so it carries over too.
            return new LoadResponse<T>(Response, File, Exception) { Item = Item, InitialChallenge = InitialChallenge };
        }
    }

    /// <summary>
    /// An object encapsulating the results of a list read-ascii event.
    /// </summary>
    public class LoadResponse<T> : LoadResponse
    {
        /// <summary>
        /// The outcome of the event, of type T.
        /// </summary>
        public T Result;
        /// <summary>
        /// Creates a new LoadResponse object containing the given information.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="file"></param>
        /// <param name="ex"></param>
        public LoadResponse(LoadResponseType response, string file = null, Exception ex = null)
            : base(response, file, ex)
        {
            // Result is left at default(T); only code that produces the typed outcome assigns it.
        }
    }
}
