// Stand-in for the engine's web requests (Unity's UnityEngine.Networking namespace): a multipart
// POST done for real through System.Net.Http; and the scene manager (UnityEngine.SceneManagement),
// whose namespace is imported.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;

        public MultipartFormDataSection(string name, string data)
        {
            sectionName = name;
            sectionData = System.Text.Encoding.UTF8.GetBytes(data ?? "");
        }
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => "file.dat";

        public MultipartFormFileSection(string name, byte[] data)
        {
            sectionName = name;
            sectionData = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    /// <summary>Decides whether an https certificate is accepted.</summary>
    public class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;

        internal bool Validate(byte[] certificateData) => ValidateCertificate(certificateData);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;

        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        string url;
        List<IMultipartFormSection> sections;

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public CertificateHandler certificateHandler { get; set; }

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
            => new UnityWebRequest { url = uri, sections = multipartFormSections };

        /// <summary>
        /// Each call starts a new POST here, while Unity refuses to send the same request a second
        /// time.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
            => new UnityWebRequestAsyncOperation { task = Task.Run(Send) };

        async Task Send()
        {
            var handler = new HttpClientHandler();
            if (certificateHandler != null)
                handler.ServerCertificateCustomValidationCallback = (msg, cert, chain, errors) => certificateHandler.Validate(cert.RawData);
            // Requests give up after 30 seconds here and end as a ConnectionError; Unity's default
            // timeout of 0 sets no limit.
            using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
            var content = new MultipartFormDataContent();
            foreach (var s in sections)
            {
                var part = new ByteArrayContent(s.sectionData);
                if (s.fileName != null) content.Add(part, s.sectionName, s.fileName);
                else content.Add(part, s.sectionName);
            }
            try
            {
                using var response = await client.PostAsync(url, content);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        /// <summary>
        /// Releases nothing here; Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Nothing in the project calls it; the namespace is imported.</summary>
    public static class SceneManager { }
}
