// Replacement of the XDMessaging library: real cross-process messages, one named pipe per channel.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using XDMessaging.Entities;
using XDMessaging.Entities.Listeners;

namespace XDMessaging
{
    public enum XDTransportMode { WindowsMessaging }

    public interface IXDBroadcaster
    {
        void SendToChannel(string channel, string message);
    }

    public interface IXDListener : IDisposable
    {
        event EventHandler<XDMessageEventArgs> MessageReceived;
        void RegisterChannel(string channel);
        void UnRegisterChannel(string channel);
    }

    public class XDMessagingClient
    {
        public XDMessagingClient Broadcasters { get { return this; } }
        public XDMessagingClient Listeners { get { return this; } }

        public IXDBroadcaster GetBroadcasterForMode(XDTransportMode mode) { return new PipeBroadcaster(); }
        public IXDListener GetListenerForMode(XDTransportMode mode) { return new PipeListener(); }

        internal static string PipeName(string channel) { return "xdm_" + channel; }
    }

    /// <summary>
    /// Sends in order from a background thread, so a missing listener never blocks the caller;
    /// a message for a channel that nobody listens on is dropped after one second.
    /// </summary>
    internal class PipeBroadcaster : IXDBroadcaster
    {
        private readonly BlockingCollection<KeyValuePair<string, string>> queue = new BlockingCollection<KeyValuePair<string, string>>();

        public PipeBroadcaster()
        {
            new Thread(() =>
            {
                foreach (var item in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        using (var pipe = new NamedPipeClientStream(".", XDMessagingClient.PipeName(item.Key), PipeDirection.Out))
                        {
                            pipe.Connect(1000);
                            byte[] data = Encoding.UTF8.GetBytes(item.Value);
                            pipe.Write(data, 0, data.Length);
                        }
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true, Name = "XDMessaging sender" }.Start();
        }

        public void SendToChannel(string channel, string message)
        {
            queue.Add(new KeyValuePair<string, string>(channel, message));
        }
    }
}

namespace XDMessaging.Entities
{
    public class DataGram
    {
        public string Channel { get; set; }
        public string Message { get; set; }
    }

    public class XDMessageEventArgs : EventArgs
    {
        public DataGram DataGram { get; set; }
    }
}

namespace XDMessaging.Entities.Listeners
{
    /// <summary>
    /// One accepting thread per registered channel; each connection carries one message.
    /// </summary>
    internal class PipeListener : IXDListener
    {
        private readonly Dictionary<string, CancellationTokenSource> channels = new Dictionary<string, CancellationTokenSource>();

        public event EventHandler<XDMessageEventArgs> MessageReceived;

        public void RegisterChannel(string channel)
        {
            var cts = new CancellationTokenSource();
            lock (channels)
            {
                if (channels.ContainsKey(channel))
                    return;
                channels[channel] = cts;
            }
            new Thread(() => Listen(channel, cts.Token)) { IsBackground = true, Name = "XDMessaging listener" }.Start();
        }

        private static NamedPipeServerStream NewServer(string channel)
        {
            return new NamedPipeServerStream(XDMessagingClient.PipeName(channel), PipeDirection.In,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        /// <summary>
        /// The next pipe instance is opened before the connected one is read and closed, so a
        /// sender never finds the channel without a listening instance.
        /// </summary>
        private void Listen(string channel, CancellationToken token)
        {
            NamedPipeServerStream next = null;
            while (!token.IsCancellationRequested)
            {
                string message;
                try
                {
                    next = next ?? NewServer(channel);
                    using (var pipe = next)
                    {
                        pipe.WaitForConnectionAsync(token).GetAwaiter().GetResult();
                        next = NewServer(channel);
                        message = new StreamReader(pipe, Encoding.UTF8).ReadToEnd();
                    }
                }
                catch (Exception)
                {
                    next = null;
                    if (!token.IsCancellationRequested)
                        Thread.Sleep(100);
                    continue;
                }
                try
                {
                    MessageReceived?.Invoke(this, new XDMessageEventArgs { DataGram = new DataGram { Channel = channel, Message = message } });
                }
                catch (Exception) { }
            }
            next?.Dispose();
        }

        public void UnRegisterChannel(string channel)
        {
            lock (channels)
            {
                if (channels.TryGetValue(channel, out var cts))
                {
                    cts.Cancel();
                    channels.Remove(channel);
                }
            }
        }

        public void Dispose()
        {
            lock (channels)
            {
                foreach (var cts in channels.Values)
                    cts.Cancel();
                channels.Clear();
            }
        }
    }
}
