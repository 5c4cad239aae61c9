// REPLACEMENT: stands in for the terminal maker's C-TEP .NET library (not in any registry).
// Only the members that WWService calls. The terminal talks to it over TCP in a plain text line
// protocol of this replacement's own: one message a line, fields separated by tabs, each field
// URI-escaped (see Line). A terminal opens with "HELLO id model serial software emv".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CTEPDotNetLib
{
    public interface IServiceListener
    {
        void OnServiceError();
        void OnServiceStart();
        void OnServiceStop();
        void OnTerminalConnect(Terminal terminal);
        void OnTerminalDisconnect(Terminal terminal);
    }

    public interface IServiceNotificationsListener
    {
        void OnTerminalEvent(TerminalEvent terminalEvent);
    }

    public static class Version
    {
        public static string getLibraryVersion()
        {
            return typeof(Version).Assembly.GetName().Version.ToString();
        }
    }

    public class TerminalEvent
    {
        private readonly string text;
        internal TerminalEvent(string pText) { text = pText; }
        public string description() { return text; }
    }

    public class CTEPError
    {
        private readonly int errorCode;
        private readonly string text;
        private readonly string incident;

        internal CTEPError(int pCode, string pDescription, string pIncidentCode)
        {
            errorCode = pCode;
            text = pDescription;
            incident = pIncidentCode;
        }

        /// <summary>0 means success.</summary>
        public int code() { return errorCode; }
        public string description() { return text; }
        public string incidentCode() { return incident; }
    }

    /// <summary>Encodes and decodes one protocol line.</summary>
    internal static class Line
    {
        internal static string Join(params string[] fields)
        {
            return string.Join("\t", Array.ConvertAll(fields, f => Uri.EscapeDataString(f ?? "")));
        }

        internal static string[] Split(string line)
        {
            return Array.ConvertAll(line.Split('\t'), Uri.UnescapeDataString);
        }
    }

    /// <summary>
    /// Listens on one TCP port for one payment terminal at a time.
    /// </summary>
    public class Service
    {
        private readonly int port;
        private readonly IServiceListener listener;
        private readonly IServiceNotificationsListener notifications;
        private TcpListener tcpListener;
        private Terminal terminal;
        internal string CurrencyCode = "EUR";
        internal string CertificationFile;
        internal int CardRecognitionTimeout;
        internal int CardInfoTrailingRequestTimeout;

        public Service(int pPort, IServiceListener pListener, IServiceNotificationsListener pNotifications)
        {
            port = pPort;
            listener = pListener;
            notifications = pNotifications;
        }

        public void enableCertificationMode(string pDirectory, string pFile) { CertificationFile = Path.Combine(pDirectory, pFile); }
        public void setCurrencyCode(string pCode) { CurrencyCode = pCode; }
        public void setCardRecognitionTimeout(int pSeconds) { CardRecognitionTimeout = pSeconds; }
        public void setCardInfoTrailingRequestTimeout(int pSeconds) { CardInfoTrailingRequestTimeout = pSeconds; }

        /// <summary>
        /// Starts listening on a thread of its own; a call while listening changes nothing.
        /// </summary>
        public void startService()
        {
            lock (this)
            {
                if (tcpListener != null)
                    return;
                tcpListener = new TcpListener(IPAddress.Any, port);
            }
            new Thread(Listen) { IsBackground = true }.Start(tcpListener);
        }

        public void stopService()
        {
            TcpListener stopped;
            Terminal connected;
            lock (this)
            {
                stopped = tcpListener;
                connected = terminal;
                tcpListener = null;
                terminal = null;
            }
            if (stopped != null)
                stopped.Stop();
            if (connected != null)
            {
                connected.Close();
                listener.OnTerminalDisconnect(connected);
            }
            listener.OnServiceStop();
        }

        private void Listen(object pListener)
        {
            TcpListener tcp = (TcpListener)pListener;
            try
            {
                tcp.Start();
            }
            catch (SocketException)
            {
                lock (this)
                {
                    if (tcpListener == tcp)
                        tcpListener = null;
                }
                listener.OnServiceError();
                return;
            }
            listener.OnServiceStart();
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcp.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopService
                }
                Serve(client);
            }
        }

        /// <summary>
        /// Reads the terminal's lines until the connection closes.
        /// </summary>
        private void Serve(TcpClient pClient)
        {
            Terminal connected = null;
            try
            {
                StreamReader reader = new StreamReader(pClient.GetStream(), Encoding.UTF8);
                string[] hello = Line.Split(reader.ReadLine() ?? "");
                if (hello.Length < 6 || hello[0] != "HELLO")
                {
                    pClient.Close();
                    return;
                }
                connected = new Terminal(this, pClient, hello);
                lock (this)
                    terminal = connected;
                listener.OnTerminalConnect(connected);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = Line.Split(line);
                    if (fields[0] == "EVENT")
                    {
                        if (connected.NotificationsEnabled)
                            notifications.OnTerminalEvent(new TerminalEvent(fields[1]));
                    }
                    else
                        connected.Answer(fields);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            pClient.Close();
            bool wasCurrent;
            lock (this)
            {
                wasCurrent = connected != null && terminal == connected;
                if (wasCurrent)
                    terminal = null;
            }
            if (wasCurrent)
                listener.OnTerminalDisconnect(connected);
        }
    }

    /// <summary>
    /// A connected payment terminal, as it identified itself.
    /// </summary>
    public class Terminal
    {
        private readonly TcpClient client;
        private readonly StreamWriter writer;
        private readonly string[] hello;
        private readonly Dictionary<string, Action<string[]>> waiting = new Dictionary<string, Action<string[]>>();
        internal readonly Service Service;
        internal bool NotificationsEnabled;

        internal Terminal(Service pService, TcpClient pClient, string[] pHello)
        {
            Service = pService;
            client = pClient;
            hello = pHello;
            writer = new StreamWriter(pClient.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        }

        public string identifier() { return hello[1]; }
        public string model() { return hello[2]; }
        public string serialNumber() { return hello[3]; }
        public string softwareVersion() { return hello[4]; }
        public string EMVKernelVersion() { return hello[5]; }

        public void enableNotifications(bool pEnable)
        {
            NotificationsEnabled = pEnable;
            Send(null, null, "NOTIFY", pEnable ? "1" : "0");
        }

        public void resetTransaction()
        {
            Send(null, null, "RESET");
        }

        /// <summary>
        /// Writes a request; the terminal's answer line, named by pAnswer, goes to pOnAnswer.
        /// </summary>
        internal void Send(string pAnswer, Action<string[]> pOnAnswer, params string[] pFields)
        {
            lock (waiting)
            {
                if (pAnswer != null)
                    waiting[pAnswer] = pOnAnswer;
                writer.WriteLine(Line.Join(pFields));
            }
        }

        internal void Answer(string[] pFields)
        {
            Action<string[]> onAnswer;
            lock (waiting)
            {
                if (!waiting.TryGetValue(pFields[0], out onAnswer))
                    return;
                waiting.Remove(pFields[0]);
            }
            if (onAnswer != null)
                onAnswer(pFields);
        }

        internal void Close()
        {
            client.Close();
        }
    }
}
