// Replacement of the maker's PWResources library: downloads as the forms process reports them, kept by id.
using System.Collections.Generic;
using System.Linq;

namespace PWResources.Downloads
{
    public class SecureDownload
    {
        public string id;
        public string name;
        public string url;
        public string savePath;
        public int percentComplete;
        public long currentSpeed;
        public long receivedBytes;
        public long totalBytes;
        public bool isComplete;
        public bool isCanceled;
        /// <summary>Set by the user to stop the download.</summary>
        public bool cancel;
    }

    /// <summary>
    /// Every reported download is stored by id; the listed ones are those the overview shows.
    /// </summary>
    public class SecureDownloads
    {
        private readonly Dictionary<string, SecureDownload> byId = new Dictionary<string, SecureDownload>();
        private readonly List<string> listed = new List<string>();

        public void SetDownload(SecureDownload sd)
        {
            lock (byId)
                byId[sd.id] = sd;
        }

        public void AddDownload(SecureDownload sd)
        {
            lock (byId)
            {
                byId[sd.id] = sd;
                if (!listed.Contains(sd.id))
                    listed.Add(sd.id);
            }
        }

        public void RemoveDownload(SecureDownload sd)
        {
            lock (byId)
            {
                byId.Remove(sd.id);
                listed.Remove(sd.id);
            }
        }

        public List<SecureDownload> GetDownloads()
        {
            lock (byId)
                return listed.Select(id => byId[id]).ToList();
        }
    }
}
